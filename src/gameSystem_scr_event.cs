/*
 * Runs the script-side helpers of the event system, all working through fields of the shared
 * GameLib object rather than return values. Script text is parsed into numbers, their end
 * character and the next read position, which callers read back from app. Byte-code records are
 * read with get_byte_code to create or remove characters and warp devices. char_make_ctrl rebuilds
 * ordinary characters first and then triggers the device, main-character and object passes. Other
 * helpers gate event starts, step through character movement codes, check message events, set
 * system flags and draw text while logging it to the message history.
 */
using UnityEngine;

public partial class gameSystem {
    public int[] flg_eve_sys_set_cancel_tbl;

    //---- Scr系処理 ----//

    // フラグ変数の値を指定された乱数の値にする
    private void flg_hen_rnd_set(GameLib app, int typ, int ridx, int rmax, int rnot) {
        // The flag table (typ 0) accepts indexes 0 to 1999 and the variable table (any other typ)
        // 0 to 3999; an index outside its range leaves everything unchanged.
        int val;
        int err = 0;

        if (typ == 0) {
            if (ridx < 0 || ridx >= 2000) {
                err = 1;
            }

        } else {
            if (ridx < 0 || ridx >= 4000) {
                err = 1;
            }
        }

        if (err == 0) {
            // A non-positive range is treated as 1, so the only value that can be drawn is 0.
            if (rmax <= 0) {
                rmax = 1;
            }
            // With a range of 1 the only result is 0, so excluding 0 (or the current value when it
            // is 0) would loop forever; rnot is moved to -1, which can never be drawn, to let the
            // loop end.
            if (rmax == 1 && (rnot == 0 || rnot == -2)) {
                rnot = -1;
            }
            // rnot -2 means "anything but the current value": the low 8 bits of the flag or the
            // low 16 bits of the variable become the excluded value.
            if (rnot == -2) {
                if (typ == 0) {
                    rnot = app.scr_flg[ridx] & 0xff;
                } else {
                    rnot = app.scr_hensu[ridx] & 0xffff;
                }
            }
            // Draws until the remainder differs from rnot; for example rmax 3 with a current value
            // of 1 and rnot -2 keeps drawing until 0 or 2 comes up.
            do {
                val = srnd(app) % rmax;
            } while (val == rnot);
            if (typ == 0) {
                app.scr_flg[ridx] = (sbyte) val;
            } else {
                app.scr_hensu[ridx] = (short) val;
            }
        }
    }

    //---- イベント ----//

    // サウンド要求
    private void scr_snd_req(GameLib app, int track, int num) {
        // Track 0 is background music, where 99 and 98 are control values rather than tune
        // numbers: 99 saves the playing tune into bk_bgm and stops it, and 98 requests the saved
        // tune again.
        if (track == 0) {
            if (num == 99) {
                app.bk_bgm = shared_data.bgm_no;
                bgm_stop(app);
            } else if (num == 98) {
                bgm_req(app, app.bk_bgm);
            } else {
                bgm_req(app, num);
                // When gamPha is 10, starting a tune also writes 99 into script variable 259.
                if (app.gamPha == 10) {
                    app.scr_hensu[259] = 99;
                }
            }
        } else {
            // Track 1 plays with mode 1; every other non-zero track plays with mode 3.
            if (track == 1) {
                snd_req_sub(app, num, 1);
            } else {
                snd_req_sub(app, num, 3);
            }
        }
    }

    private void hen_calc_chk(GameLib app, int idx) {
        int val = idx;
        switch (val) {
        // Only variable 289 has a calculation: when variable 257 holds a non-zero range, 289 gets
        // srnd modulo that range and 257 is cleared, so a second call does nothing until a script
        // sets 257 again; for example 257 = 6 gives 289 the remainder of srnd divided by 6.
        case 289:
            if (app.scr_hensu[257] != 0) {
                app.scr_hensu[289] = (short)(srnd(app) % app.scr_hensu[257]);
                app.scr_hensu[257] = 0;
            }
            break;
        }
    }
    /*** SCR_00.CSV変換処理 ***/
    private void msg_cmd_get(GameLib app, string str, int idx, string end) {
        int j;
        int pos;
        int num;
        int top_idx;
        int hex;
        char now_str, asc;
        bool msg_cmd_flg = false;
        int len;
        string msg_str;

        // Parses one script command from idx onward. Text before the first '=' becomes
        // msg_cmd_str, and each following token ended by a character of end is parsed into
        // msg_num. A token ended by ',' lets parsing continue, and any other end character stops
        // it. For "SE=3,12;" with end ",;" the result is msg_cmd_str "SE", msg_num {3, 12},
        // msg_num_cnt 2, str_end_cod ';' and str_num_idx 8.
        top_idx = idx;
        // Reset so that a caller can tell no terminator was found: str_end_cod stays '\0' and
        // msg_num_cnt stays 0.
        app.str_end_cod = '\0';
        app.msg_num_cnt = 0;

        len = str.Length;
        msg_str = str;

        for (; idx < len; idx++) {
            now_str = msg_str[idx];

            if (now_str == '=') {
                if (msg_cmd_flg == false) {
                    app.msg_cmd_str = str.Substring(top_idx, idx - top_idx);
                    top_idx = idx + 1;
                    msg_cmd_flg = true;
                } else {
                    return;
                }
            }

            uint endLen = (uint)end.Length;
            for (j = 0; j < endLen; j++) {
                if (now_str == end[j]) {
                    // A token shorter than two characters cannot hold the "0x" prefix, so an empty
                    // string is compared instead of calling Substring out of range.
                    string tmpString = (top_idx + 2 <= len) ? str.Substring(top_idx, 2) : string.Empty;
                    if (tmpString.CompareTo("0x") == 0) {
                        num = 0;
                        // The loop covers the whole token, including the prefix characters.
                        // Characters outside 0-9, A-F and a-f add a zero digit.
                        for (pos = top_idx; pos < idx; pos++) {
                            asc = msg_str[pos];
                            hex = 0;
                            if (asc >= '0' && asc <= '9') {
                                hex = (asc - KEY_DIR_SHARP);
                            } else if (asc >= 'A' && asc <= 'F') {
                                hex = (asc - 'A' + 10);
                            } else if (asc >= 'a' && asc <= 'f') {
                                hex = (asc - 'a' + 10);
                            }
                            num *= KEY_DIR_2;
                            num += hex;
                        }
                    } else {
                        // Decimal tokens that int.Parse rejects (empty, signs in the wrong place,
                        // overflow) are stored as 0 instead of throwing.
                        try {
                            num = int.Parse(str.Substring(top_idx, idx - top_idx));
                        } catch (System.Exception) {
                            num = 0;
                        }
                    }
                    // str_num_idx points one past the terminator, which is where a caller resumes
                    // reading.
                    app.str_num_idx = idx + 1;
                    app.str_end_cod = now_str;

                    app.msg_num[app.msg_num_cnt] = num;
                    app.msg_num_cnt++;
                    // Only ',' continues to the next number, so ',' has to be among the end
                    // characters for a list to be read. Text after the last terminator is never
                    // stored.
                    if (now_str == ',') {
                        top_idx = idx + 1;
                    } else {
                        return;
                    }
                }
            }
        }
    }

    private int str_num_get(GameLib app, string str, int idx, string end) {
        string tmpString;
        int j, num, hex;
        int scr_len, end_len;
        int top_idx;
        char now_str, asc;

        int val;
        string retString = string.Empty;

        scr_len = str.Length;
        end_len = end.Length;

        // A single leading '+' is skipped. A leading apostrophe selects the KEY_DIR_2 radix; it
        // stays inside the token but adds nothing, because val is still 0 when it is folded in.
        if (idx < scr_len && str[idx] == '+') {
            idx++;
        }

        top_idx = idx;

        app.str_end_cod = '\0';
        // Returns the integer part of a number ending at any character of end. str_num_dec and
        // str_num_car describe a fraction after a '.'. With end empty the inner loop never runs,
        // so even '.' is not seen and 0 is returned with str_end_cod '\0'.
        num = 0;
        app.str_num_dec = 0;
        app.str_num_car = 10;
        if (idx < scr_len && str[idx] == '\'') {
            app.str_num_car = KEY_DIR_2;
            idx++;
        }

        retString = str;
        for (; idx < scr_len; idx++) {
            now_str = retString[idx];
            for (j = 0; j < end_len; j++) {
                if (now_str == end[j] || now_str == '.') {
                    tmpString = (top_idx + 2 <= scr_len) ? str.Substring(top_idx, 2) : string.Empty;
                    // The prefix check or an earlier apostrophe selects the KEY_DIR_2 path.
                    // str_num_car is set here, so the fractional part after a '.' is read in the
                    // same radix as the integer part.
                    if (tmpString.CompareTo("0x") == 0 || app.str_num_car == KEY_DIR_2) {
                        app.str_num_car = KEY_DIR_2;
                        val = 0;
                        for (j = top_idx; j < idx; j++) {
                            asc = retString[j];
                            hex = 0;
                            if (asc >= '0' && asc <= '9') {
                                hex = (asc - KEY_DIR_SHARP);
                            } else if (asc >= 'A' && asc <= 'F') {
                                hex = (asc - 'A' + 10);
                            } else if (asc >= 'a' && asc <= 'f') {
                                hex = (asc - 'a' + 10);
                            }
                            val *= KEY_DIR_2;
                            val += hex;
                        }
                    } else {
                        try {
                            val = int.Parse(str.Substring(top_idx, idx - top_idx));
                        } catch (System.Exception) {
                            val = 0;
                        }
                    }
                    // On '.', the integer part is saved in num and str_num_dec becomes 1 as a
                    // marker. Scanning continues with the fraction as a new token.
                    if (now_str == '.') {
                        num = val;
                        top_idx = idx + 1;
                        app.str_num_dec = 1;
                        break;
                    } else {
                        // For a fraction, str_num_dec receives the fraction digits as an integer
                        // and str_num_car the radix raised to the digit count. For "12.50," in
                        // decimal the result is 12, str_num_dec 50 and str_num_car 100, so the
                        // caller can form 12 + 50/100. With no digits after the dot the loop does
                        // not run and str_num_car stays at one radix.
                        if (app.str_num_dec != 0) {
                            app.str_num_dec = val;
                            val = num;
                            num = app.str_num_car;
                            for (j = top_idx + 1; j < idx; j++) {
                                num *= app.str_num_car;
                            }
                            app.str_num_car = num;
                        }
                        app.str_num_idx = idx + 1;
                        app.str_end_cod = now_str;
                        return val;
                    }
                }
            }
        }
        // No terminator before the end of the string: 0 is returned and str_end_cod stays '\0'.
        return 0;
    }

    //============================================================
    //	コードを含む文字列処理
    //============================================================
    private void code_string_draw(GameLib app, string str, int x, int y, int col, int cen, int bold) {
        int shadowCol = 4;
        // A message-wait state of 4 suppresses both drawing and logging.
        if (app.scr_msg_wait == 4) {
            return;
        }
        // Logs the text into the current history line unless a shop message is shown or the skip
        // state (2) is active. The text is appended only when the line's character counter has
        // caught up with the stored length, but the counter always advances by str.Length.
        if (app.scr_msg_shop_msg_flg == 0 && app.scr_msg_wait != 2 && app.scr_keep_msg_idx2 < app.now_scr_msg.Length) {
            if (app.scr_keep_msg_line[app.scr_keep_msg_idx2] >= app.now_scr_msg[app.scr_keep_msg_idx2].Length) {
                app.now_scr_msg[app.scr_keep_msg_idx2] += str;
            }
            app.scr_keep_msg_line[app.scr_keep_msg_idx2] += str.Length;
        }

        // While a voice request is active, colour index 0 is replaced by KEY_DIR_1. This runs
        // before the white override below, so that check sees the replaced index.
        if (app.scr_voice_req_flg != 0 && col == 0) {
            col = KEY_DIR_1;
        }
        
        if (app.scr_msg_wait == 2 && col == 0) {
            __setColor(app, 0xFFFFFF);// スルー中は白を強制指定
        } else {
            __setColor(app, col_tbl[col]);
        }
        // bold 0 draws plainly. Every drawString_sub call below sets the low bit of its mode
        // exactly when cen is non-zero: 5 or 4, 9 or 8, 3 or 2.
        if (bold == 0) {
            if (cen != 0) {
                drawStringCenter(str, x, y);
            } else {
                _drawString(str, x, y);
            }
        } else {
            /* ふちどりのとき */
            if (bold == 2 || bold == 3 || bold == 4 || bold == 5 || bold == 6) {
                // Styles 2 and 5 switch the text to yellow, replacing the colour chosen above.
                // Style 2 also sets a black shadow and uses shadow mode 8 instead of 4.
                if (bold == 2) {
                    __setColor(app, 0xFFFF00);
                    setShadowColor(app, 0);
                    shadowCol = 8;
                } else if (bold == 5) {
                    __setColor(app, 0xFFFF00);
                }
                // Styles 3 to 6 use a black outline; only style 2 reaches the orange outline.
                if (bold == 3) {
                    setHutiColor(app, 0);
                } else if (bold == 4 || bold == 5 || bold == 6) {
                    setHutiColor(app, 0);
                } else {
                    setHutiColor(app, 0xFF6704);
                }
                if (cen != 0) {
                    drawString_sub(app, str, x, y, shadowCol|1);
                } else {
                    drawString_sub(app, str, x, y, shadowCol);
                }
            } else {
                if (cen != 0) {
                    drawString_sub(app, str, x, y, 3);
                } else {
                    drawString_sub(app, str, x, y, 2);
                }
            }
        }
    }


    /***************************************/
    /*          キャラクタ管理処理         */
    /***************************************/
    // キャラ作成
    private void char_make_ctrl(GameLib app) {
        // Each of the makFlgCnt slots has a byte-code offset in makFlgIdx, where 0 means the slot
        // should be empty. Slots are compared with their current visibility bit: visible with
        // offset 0 are removed, hidden with a non-zero offset are built, and all others are left
        // as they are.
        app.eveChrCnt = app.makFlgCnt;
        for (int j = 0; j < app.eveChrCnt; j++) {
            int idx = app.makFlgIdx[j];
            if ((app.gchr_flg[j] & 1) != 0) {
                /*************************************/
                /* 表示キャラを非表示にしたいとき    */
                /*************************************/
                if (idx == 0) {
                    app.gchr_flg[j] = 0;
                    // Removal clears the hit area at the old position and size so the map stops
                    // treating the cell as blocked. Type 12 characters also clear their mini-map
                    // mark with mode 1, and move type 5 releases its fixed floor.
                    set_hit_atr(app, app.gchr_old_x[j], app.gchr_old_y[j], app.gchr_atr_size_x[j], app.gchr_atr_size_y[j], false);
                    app.map_rewrite_flg = 1;	/* マップの書き換え */
                    if (app.gchr_char_type[j] == 12) {
                        mini_map_point_set(app, app.gchr_x[j], app.gchr_y[j], app.gchr_atr_size_x[j], app.gchr_atr_size_y[j], 1);
                    }
                    if (app.gchr_move_type[j] == 5) {
                        kotei_flo_free(app, (short)j);
                    }
                }
            } else {
                /***************************/
                /* 非表示になっている時*/
                /***************************/
                if (idx != 0) {
                    // The record holds fields at offsets 1 to 15. The byte at offset 3 is split
                    // into its high nibble and its low part, each masked with KEY_DIR_1, and these
                    // are passed as two separate arguments.
                    sbyte make_cod = (sbyte) get_byte_code(app, idx + 3);
                    gchr_Chara(app, j, (short)get_byte_code(app, idx + 4), (short)get_byte_code(app, idx + 5),
                            (sbyte)get_byte_code(app, idx + 1), (sbyte)get_byte_code(app, idx + 2),
                            (sbyte)((make_cod >> 4) & KEY_DIR_1), (sbyte)(make_cod & KEY_DIR_1),
                            (short)get_byte_code(app, idx + 6), (short)get_byte_code(app, idx + 7),
                            (short)get_byte_code(app, idx + 8), (short)get_byte_code(app, idx + 9),
                            (short)get_byte_code(app, idx + 10), (sbyte)get_byte_code(app, idx + 11),
                            (sbyte)get_byte_code(app, idx + KEY_DIR_SC_UP), (sbyte)get_byte_code(app, idx + 14),
                            (short)get_byte_code(app, idx + KEY_DIR_SC_DN), (sbyte)get_byte_code(app, idx + 15));
                }
            }
        }
        // The device, main-character and object passes run only when at least one character slot
        // exists.
        app.con_mst_flg = 0;
        if (app.eveChrCnt > 0) {
            worp_make_ctrl(app);
            sub_mst_make_ctrl(app);
            sub_obj_make_ctrl(app);
        }
    }
    // 装置作成
    private void worp_make_ctrl(GameLib app) {
        int j, idx;
        int vx, vy;
        // worp_chr_cnt is reset to the script device count on every call and grows again at the
        // end by the map device count, so the map devices always sit right after the script
        // devices.
        app.worp_chr_cnt = app.makWorpCnt;
        // スクリプトの装置作成
        for (j = 0; j < app.worp_chr_cnt; j++) {
            idx = app.makWorpIdx[j];
            if (app.worp_flg[j] != 0) {
                if (idx == 0) {
                    app.worp_flg[j] = 0;
                    mini_map_point_set(app, app.worp_x[j], app.worp_y[j], app.worp_atr_size_x[j], app.worp_atr_size_y[j], 1);
                    if (app.worp_image_num[j] != 0) {
                        app.map_rewrite_flg = 1;
                    }
                }
            } else {
                if (idx != 0) {
                    int celX = get_byte_code(app, idx + 4);
                    int celY = get_byte_code(app, idx + 5);

                    app.worp_flg[j] = 1;
                    // Cell coordinates and sizes from the record are converted to pixels at 60 per
                    // cell.
                    app.worp_x[j] = (short)(celX * 60);
                    app.worp_y[j] = (short)(celY * 60);
                    app.worp_image_num[j] = (sbyte) get_byte_code(app, idx + 1);
                    app.worp_muki[j] = (sbyte) get_byte_code(app, idx + 2);
                    app.worp_height[j] = (sbyte)(app.map_dat_height[celX][celY] & KEY_DIR_1);
                    // イベント範囲の大きさを設定
                    app.worp_atr_size_x[j] = (short)(get_byte_code(app, idx + 6) * 60);
                    app.worp_atr_size_y[j] = (short)(get_byte_code(app, idx + 7) * 60);

                    // The extra target offset from the KEY_DIR_SC_UP and KEY_DIR_SC_DN fields is
                    // rounded down to a multiple of KEY_DIR_1 and never allowed below 0.
                    vx = (get_byte_code(app, idx + KEY_DIR_SC_UP) / KEY_DIR_1) * KEY_DIR_1;
                    vy = (get_byte_code(app, idx + KEY_DIR_SC_DN) / KEY_DIR_1) * KEY_DIR_1;
                    if (vx < 0) {
                        vx = 0;
                    }
                    if (vy < 0) {
                        vy = 0;
                    }
                    
                    app.worp_para[j][0] = get_byte_code(app, idx + 8) * 60 + vx;
                    app.worp_para[j][1] = get_byte_code(app, idx + 9) * 60 + vy;

                    app.worp_para[j][2] = (sbyte) get_byte_code(app, idx + 10);
                    app.worp_para[j][3] = (sbyte) get_byte_code(app, idx + 11);
                    // A value of -49 in the fourth parameter means the device uses only three
                    // parameters; any other value uses all four.
                    if (app.worp_para[j][3] == -49) {
                        app.worp_para_cnt[j] = 3;
                    } else {
                        app.worp_para_cnt[j] = 4;
                    }

                    app.worp_map_name[j] = (sbyte) get_byte_code(app, idx + 14);
                    app.worp_bit_num[j] = (sbyte) get_byte_code(app, idx + 15);
                    // Only devices with a non-zero bit number get a mini-map mark (mode 2).
                    if (app.worp_bit_num[j] != 0) {
                        mini_map_point_set(app, app.worp_x[j], app.worp_y[j], app.worp_atr_size_x[j], app.worp_atr_size_y[j], 2);
                    }
                    app.worp_target_atr_size_x[j] = 60;
                    app.worp_target_atr_size_y[j] = 60;
                }
            }
        }
        //-----------------------------------------------------------
        // マップの装置作成
        //-----------------------------------------------------------
        if (app.map_worp_make_flg == 0) {
            // Map devices are copied in only once, after the script devices, with flag value 8.
            // map_worp_make_flg prevents a second copy on later calls.
            j = app.worp_chr_cnt;
            for (idx = 0; idx < app.map_worp_cnt; idx++) {
                app.worp_flg[j] = 8;
                app.worp_x[j] = (short)((app.map_worp[idx][0] & 0xff) * app.map_cel_size);
                app.worp_y[j] = (short)((app.map_worp[idx][1] & 0xff) * app.map_cel_size);
                app.worp_image_num[j] = 0;
                app.worp_muki[j] = app.map_worp[idx][2];
                app.worp_height[j] = app.map_worp[idx][5];
                app.worp_atr_size_x[j] = (short)(app.map_worp[idx][3] * 60);
                app.worp_atr_size_y[j] = (short)(app.map_worp[idx][4] * 60);

                // The target is shifted by half of the target area beyond one cell, and the size
                // stays in pixels. For example, a target width of 3 gives vx = (2*60)/2 = 60 and a
                // target area 180 wide.
                vx = ((app.map_worp[idx][9] - 1) * 60) / 2;
                vy = ((app.map_worp[idx][10] - 1) * 60) / 2;
                if (vx < 0) {
                    vx = 0;
                }
                if (vy < 0) {
                    vy = 0;
                }
                app.worp_para[j][0] = ((app.map_worp[idx][6] & 0xff) * app.map_cel_size) + vx;
                app.worp_para[j][1] = ((app.map_worp[idx][7] & 0xff) * app.map_cel_size) + vy;
                app.worp_para[j][2] = app.map_worp[idx][2];
                app.worp_para_cnt[j] = 3;
                app.worp_map_name[j] = 0;
                app.worp_bit_num[j] = 0;
                app.worp_target_atr_size_x[j] = (short)(app.map_worp[idx][9] * 60);
                app.worp_target_atr_size_y[j] = (short)(app.map_worp[idx][10] * 60);
                mini_map_point_set(app, app.worp_x[j], app.worp_y[j], app.worp_atr_size_x[j], app.worp_atr_size_y[j], 2);
                j++;
            }
            app.map_worp_make_flg = 1;
        }
        app.worp_chr_cnt += app.map_worp_cnt;
    }
    // 主キャラクタ作成
    private void sub_mst_make_ctrl(GameLib app) {
        // Slots here start at mst_chr_idx. A visible slot without flg2 bit 1 and with offset 0 is
        // taken out: it gets the KEY_DIR_3 flag, flg2 2 and type 2, and is not fully cleared.
        app.mst_chr_cnt = app.makMstCnt;
        for (int j = 0; j < app.mst_chr_cnt; j++) {
            int i = app.makMstIdx[j];
            int idx = j + app.mst_chr_idx;
            if ((app.gchr_flg[idx] & 1) != 0 && (app.gchr_flg2[idx] & 2) == 0) {
                if (i == 0) {
                    app.gchr_flg[idx] = KEY_DIR_3;
                    app.gchr_flg2[idx] = 2;
                    app.gchr_char_type[idx] = 2;
                    app.map_rewrite_flg = 1;	// マップの書き換え
                }
            } else {
                // Only slots that were taken out this way (flg2 bit 1 set) are rebuilt when a
                // record offset appears. The last three arguments are fixed at 0, -1 and 0 instead
                // of being read from the record.
                if (i != 0 && (app.gchr_flg2[idx] & 2) != 0) {
                    app.gchr_flg[idx] = 0;
                    app.gchr_flg2[idx] = 0;
                    sbyte make_cod = (sbyte)get_byte_code(app, i + 3);
                    gchr_Chara(app, idx, (short)get_byte_code(app, i + 4), (short)get_byte_code(app, i + 5),
                        (sbyte)get_byte_code(app, i + 1), (sbyte)get_byte_code(app, i + 2),
                        (sbyte)((make_cod >> 4) & KEY_DIR_1), (sbyte)(make_cod & KEY_DIR_1),
                        (short)get_byte_code(app, i + 6), (short)get_byte_code(app, i + 7),
                        (short)get_byte_code(app, i + 8), (short)get_byte_code(app, i + 9),
                        (short)get_byte_code(app, i + 10), (sbyte)get_byte_code(app, i + 11),
                        (sbyte)get_byte_code(app, i + KEY_DIR_SC_UP), 0, -1, 0);
                }
            }
        }
    }

    // オブジェクト作成
    private void sub_obj_make_ctrl(GameLib app) {
        // Same take-out and rebuild rules as sub_mst_make_ctrl, applied to the object slots
        // starting at obj_chr_idx.
        app.obj_chr_cnt = app.makObjCnt;
        for (int j = 0; j < app.obj_chr_cnt; j++) {
            int i = app.makObjIdx[j];
            int idx = j + app.obj_chr_idx;
            if ((app.gchr_flg[idx] & 1) != 0 && (app.gchr_flg2[idx] & 2) == 0) {
                if (i == 0) {
                    app.gchr_flg[idx] = KEY_DIR_3;
                    app.gchr_flg2[idx] = 2;
                    app.gchr_char_type[idx] = 2;
                    app.map_rewrite_flg = 1;	// マップの書き換え
                }
            } else {
                if (i != 0 && (app.gchr_flg2[idx] & 2) != 0) {
                    app.gchr_flg[idx] = 0;
                    app.gchr_flg2[idx] = 0;
                    sbyte make_cod = (sbyte)get_byte_code(app, i + 3);
                    gchr_Chara(app, idx, (short)get_byte_code(app, i + 4), (short)get_byte_code(app, i + 5),
                        (sbyte)get_byte_code(app, i + 1), (sbyte)get_byte_code(app, i + 2),
                        (sbyte)((make_cod >> 4) & KEY_DIR_1), (sbyte)(make_cod & KEY_DIR_1),
                        (short)get_byte_code(app, i + 6), (short)get_byte_code(app, i + 7),
                        (short)get_byte_code(app, i + 8), (short)get_byte_code(app, i + 9),
                        (short)get_byte_code(app, i + 10), (sbyte)get_byte_code(app, i + 11),
                        (sbyte)get_byte_code(app, i + KEY_DIR_SC_UP), 0, -1, 0);
                }
            }
        }
    }

    //---- イベント ----//
    // イベント実行チェック
    private bool Scr_event_go_chk(GameLib app, short ev_num) {
        // Mode 0 starts the event if one is found; a non-zero mode only reports whether one would
        // start.
        return (Scr_event_go_chk_sub(app, ev_num, 0));
    }
    private bool Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode) {
        int action;
        int code, code2;
        bool ret = false;

        // A character cannot start an event while its bit 29 flag is set, while another event is
        // running (scr_flg[KEY_DIR_22] or variable 3 non-zero), or when its type is 1.
        if ((app.gchr_flg[ev_num] & 536870912) == 0 &&
                app.scr_flg[KEY_DIR_22] == 0 &&
                app.scr_hensu[3] == 0 && app.gchr_char_type[ev_num] != 1) {

            // These variables are written before the table lookup, even in probe mode and even
            // when no event is found.
            app.scr_hensu[2] = app.scr_hensu[KEY_DIR_1];	/* 作動会話イベ系 */
            /* プレイヤーの座標をスクリプト変数に入れる */
            app.scr_hensu[10] = (short)(ev_num & 0xff);
            app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];

            action = scr_action_chk_sub(app, app.scr_hensu[KEY_DIR_1],		// 変数（A・Ｔアクション）
                tbl_make_base[1], tbl_make_makFlg[1], mode);  // メッセージ実行テーブルポイント（idx初期化付）
            // A negative action means no entry matched. A code of 0 in the entry also means no
            // event.
            if (action >= 0) {
                code = get_byte_code(app, action + 1);
                if (code != 0) {
                    code2 = 1;
                    // Code KEY_DIR_8 needs a usable map message event; when eve_msg_go_chk fails,
                    // no event starts.
                    if (code == KEY_DIR_8 && !eve_msg_go_chk(app)) {
                        code2 = 0;
                    }
                    if (code2 == 1) {
                        // Code 4 clears makParCnt unless set_par_flg is set. This also happens in
                        // probe mode.
                        if (code == 4 && app.set_par_flg == 0) {
                            app.makParCnt = 0;	// SET_PARA初期化
                        }
                        // Committing the event sets scr_flg[KEY_DIR_22] and variable 3. Both are
                        // guards at the top of this method, so no second event can start until
                        // they are cleared.
                        if (mode == 0) {
                            app.movKey = 0;
                            app.eve_chr_num = ev_num;
                            app.scr_hensu[3] = (short) code;
                            app.scr_hensu[0] = 2;
                            app.scr_flg[KEY_DIR_22] = 1;
                        }
                        ret = true;
                    }
                }
            }
        }
        return ret;
    }
    // イベント開始ロック確認
    private bool Scr_lock_chk(GameLib app) {
        // A pending NPC event locks input unless player_walk_end_flg is 7. This check comes first,
        // so it wins over the message-wait exception below.
        if (app.npc_eve_req != -1 && app.player_walk_end_flg != 7) {
            shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
            return (true);//同期イベントで予約待機中
        }
        // Message wait state 3 unlocks when mov_next_chk is false, even if other event state is
        // still busy.
        if (app.scr_msg_wait == 3 && !app.mov_next_chk) {
            return (false);//メッセージ待ち
        }
        if (app.scr_flg[KEY_DIR_22] != 0 || app.scr_hensu[3] != 0 ||
                app.chr_mov_flg != 0 || app.scr_msg_idx != -1 || app.scr_msg_wait != 0) {
            shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
            if (app.scr_msg_wait == 2) {
                // In the skip state, bit 256 (the value of ~-257) is cleared from the window flags
                // again after the button flag was set.
                shared_data.sys_window_flg &= -257;	// スルー可能時に待合せ時も使用
            }
            return (true);
        }
        return (false);
    }

    private bool chr_mov_ctrl(GameLib app, int idx) {
        int val;
        int wCel;
        bool ret = false;
        bool roop;

        // State 0 starts a new sequence with the player as the controlled character. State 2 reads
        // codes, and state 1 means a move is under way, which chr_mov_code_get returns to state 2.
        if (app.chr_mov_flg == 0) {
            app.chr_mov_ply = 0;
            app.chr_mov_idx = 0;
            app.chr_mov_flg = 2;
            app.chr_mov_num = app.plyIdx;
            app.chr_mov_spd = (sbyte) (60 / cel_move_cnt);	/* ＣＥＬ単位移動数 */
            app.chr_mov_dis = 60;
            // Bit 262144 marks the controlled character. The mask -262337 used below clears that
            // bit together with the two hide bits (192).
            app.gchr_flg[app.chr_mov_num] |= 262144;
            app.chr_mov_y = app.chr_mov_x = -1;
        }
        if (app.chr_mov_flg == 2) {
            roop = true;
            while (roop == true) {
                sbyte code = (sbyte) get_byte_code(app, idx + app.chr_mov_idx);
                switch (code) {
                case -128: /*キャラクターを停止させる*/
                    // The stop code completes only when the character has reached its object
                    // position. Until then it asks for a redraw and returns false with the index
                    // unchanged, so the same code is checked again on the next call.
                    if (app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num] &&
                            app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num]) {
                        if (app.chr_mov_ply != 0) {
                            app.player_walk_end_flg = 7;
                        }
                        app.gchr_flg[app.chr_mov_num] &= -262337;
                        app.chr_mov_flg = 0;
                        ret = true;
                    } else {
                        app.map_rewrite_flg = 1;
                    }
                    roop = false;
                    break;
                // A character switch takes two bytes: the code and the new character index. Like
                // the hide codes, it keeps the loop running so the next code is read at once.
                case -127: /*制御をはずして、次のキャラクタに変更する*/
                    app.gchr_flg[app.chr_mov_num] &= -262337;
                    app.chr_mov_idx++;
                    app.chr_mov_num = (sbyte) get_byte_code(app, idx + app.chr_mov_idx);
                    app.gchr_flg[app.chr_mov_num] |= 262144;
                    app.chr_mov_idx++;
                    break;
                case -126: /*非表示にする*/
                    app.gchr_flg[app.chr_mov_num] |= 192;
                    app.chr_mov_idx++;
                    break;
                case -125: /*非表示解除*/
                    app.gchr_flg[app.chr_mov_num] &= -193;
                    app.chr_mov_idx++;
                    break;
                case -123: /*方向*/
                    // Three cases depend on the active event code in variable 3. KEY_DIR_13 stores
                    // the facing in slot 1 and in a flag. KEY_DIR_27 faces direction 2, with
                    // double speed when the KEY_DIR_1 bit of sys_save[KEY_DIR_10] is set.
                    // Otherwise slot 1's position becomes the move target.
                    if (app.scr_hensu[3] == KEY_DIR_13) {
                        app.scr_flg[KEY_DIR_25] = app.gchr_muki[1] = app.gchr_muki[app.chr_mov_num];
                        world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
                    } else if (app.scr_hensu[3] == KEY_DIR_27) {
                        app.gchr_muki[app.chr_mov_num] = 2;
                        if ((app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0) {
                            app.chr_mov_spd = (sbyte) (60 / cel_move_cnt * 2);
                        }
                        app.ply_old_x = app.gchr_x[app.plyIdx];
                        app.ply_old_y = app.gchr_y[app.plyIdx];
                    } else {
                        wCel = 1;
                        if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
                            app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
                                app.gchr_x[wCel], app.gchr_y[wCel]);
                        }
                        app.chr_mov_x = app.gchr_object_x[wCel];
                        app.chr_mov_y = app.gchr_object_y[wCel];
                    }
                    app.chr_mov_dis = 60;
                    app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
                    app.map_rewrite_flg = 1;
                    app.chr_mov_ply = 1;
                    app.chr_mov_flg = 1;
                    app.chr_mov_idx++;
                    roop = false;
                    break;
                case -122: /*主人公方向*/
                    if (app.scr_hensu[3] == KEY_DIR_15) {
                        app.scr_flg[KEY_DIR_26] = app.gchr_muki[2] = app.gchr_muki[app.chr_mov_num];
                        world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
                    } else {
                        // The character found by talk_chk in front of the controlled character
                        // becomes the target, and its object position is where the move ends.
                        wCel = talk_chk(app, app.plyIdx, app.gchr_x[app.chr_mov_num], app.gchr_y[app.chr_mov_num],
                                app.gchr_move_muki[app.chr_mov_num], SYS_KEY_BUTTON_ON);
                        if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
                            app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
                                app.gchr_x[wCel], app.gchr_y[wCel]);
                        }
                        app.chr_mov_x = app.gchr_object_x[wCel];
                        app.chr_mov_y = app.gchr_object_y[wCel];
                    }
                    app.chr_mov_dis = 60;
                    app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
                    app.map_rewrite_flg = 1;
                    app.chr_mov_ply = 1;
                    app.chr_mov_flg = 1;
                    app.chr_mov_idx++;
                    roop = false;
                    break;
                case -124: /*スクロール*/
                    app.scr_flg[KEY_DIR_SC_DN] = 1;
                    app.view_x = app.view_object_x = app.scr_x;
                    app.view_y = app.view_object_y = app.scr_y;
                    app.chr_mov_spd = (sbyte) (60 / cel_move_cnt * 2);
                    switch (app.chr_mov_cod) {
                    case 0:
                        // Scroll distance runs to the edge of the screen in the direction held in
                        // chr_mov_cod. For a screen width of 500, (500+59)/60 = 9 cells, so code 0
                        // moves 540 - (gchr_x - scr_x) pixels at double speed.
                        app.chr_mov_dis = (short)(app.scr_x + (short)((screen_width + 59) / 60) * 60 - app.gchr_x[app.chr_mov_num]);
                        break;
                    case 1:
                        app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y + 60);
                        break;
                    case 2:
                        app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x + 60);
                        break;
                    case 3:
                        app.chr_mov_dis = (short)(app.scr_y + (short)((screen_height + 59) / 60) * 60 - app.gchr_y[app.chr_mov_num]);
                        break;
                    }
                    val = app.chr_mov_cod;
                    app.map_rewrite_flg = 1;
                    if (app.chr_mov_num == app.plyIdx) {
                        app.chr_mov_ply = 1;
                    }
                    app.chr_mov_cod = (sbyte) val;
                    app.chr_mov_flg = 1;
                    app.chr_mov_idx++;
                    roop = false;
                    break;
                // Any other byte is a movement direction code, stored in chr_mov_cod for the mover
                // to use while the state is 1.
                default: /*キャラクターを制御する*/
                    app.map_rewrite_flg = 1;
                    if (app.chr_mov_num == app.plyIdx) {
                        app.chr_mov_ply = 1;
                    }
                    app.chr_mov_cod = code;
                    app.chr_mov_flg = 1;
                    app.chr_mov_idx++;
                    roop = false;
                    break;
                }
            }
        }
        // True only after a stop code has completed the whole sequence.
        return (ret);
    }

    private bool chr_mov_code_get(GameLib app, int num) {
        bool ret = false;
        // Returns true while num is the character being moved in state 1. When there is no target
        // (-1) or the target is reached, the state goes back to 2 so the next chr_mov_ctrl call
        // reads the next code; true is still returned for this call.
        if (app.chr_mov_flg == 1 && app.chr_mov_num == num) {
            /* 移動先がないときは、すぐに次ヘ */
            if (app.chr_mov_x == -1 || app.chr_mov_y == -1 ||
                    (app.chr_mov_x == app.gchr_x[num] && app.chr_mov_y == app.gchr_y[num])) {
                app.chr_mov_flg = 2;
            }
            ret = true;
        }
        return (ret);
    }
    //--------------------------
    // メッセージ実行確認
    //--------------------------
    // メッセージ使用チェック
    private bool eve_msg_go_chk(GameLib app) {
        // マップイベント番号取得
	    app.map_msg_eve = app.scr_hensu[275] = chk_event(app, 4, app.scr_hensu[299]);
        // メッセージ重複チェック
        if (eve_msg_go_chk_sub(app, app.scr_hensu[275])) {
            // The map event number for map scr_hensu[299] is stored in both map_msg_eve and
            // variable 275 before the message check.
            return (true);
        }
        return (false);
    }
    // メッセージイベント使用チェック
    private bool eve_msg_go_chk_sub(GameLib app, short ev_num) {
        int key, num;

        // 9999 means no event. On every failure variable 278 is also set to 9999, so it always
        // holds either a valid key or 9999.
        if (ev_num != 9999) {
            // Keys are the event number plus 10000; for example, event 12 gives key 10012.
            key = map_eve_msg_key_get(app, ev_num);		// key作成
            num = chk_scr_msg(app, app.scr_hensu[306], key);
            if (num != -1) {
                app.scr_hensu[278] = (short)key;		// key格納
                // On success the key is stored in variable 278 and the current message state is
                // cleared before the event starts.
                scr_msg_clr(app);
                return (true);
            }
        }
        app.scr_hensu[278] = 9999;
        return (false);
    }
    // メッセージイベント使用Key作成
    private int map_eve_msg_key_get(GameLib app, int ev_num) {
        int idx = 10000 + ev_num;
        return (idx);
    }
    private void mes_chr_make_chk(GameLib app) {
        // Runs once per chrMakChk request: the request is cleared after one lookup, whether or not
        // a table entry matched, but it stays pending while variable 1 is 0.
        if (app.chrMakChk && app.scr_hensu[1] != 0) {
            if (scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0) {
                char_make_ctrl(app);
            }
            app.chrMakChk = false;
        }
    }
    private void mes_worp_chk(GameLib app) {
        int j = 0;
        if (app.mes_worp_flg != 0) {
            // ワールドMAPへ移動
            if (app.scr_hensu[299] >= 34 && app.scr_hensu[2887] != 0) {
                app.worpMap = (34 + srnd(app) % 3) * 4;
                j = 1;
            }
            
            // ワールドマップ移動処理
            if (j == 0 && (app.worpMap == 207 || app.worpMap == app.mapNum) && app.scr_flg[1330] == 0) {
                chara_worp(app, (short)app.worpPosX, (short)app.worpPosY, (sbyte)app.worpMuki);
                if (app.scr_flg[KEY_DIR_ANA_ALL4] == 2) {
                    efe_set(app, 11, 4, 480, 320, 0);
                    app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
                }
            } else {
                // A full map change uses the stored position in variable 260 and sets variable 6
                // to 6. The cached device name and bit are reset to -1 so the next device compares
                // as new.
                set_map_pos(app, app.scr_hensu[260]);
                app.scr_hensu[6] = 6;
                if (app.scr_flg[71] == 0) {
                    app.map_name_cancel = 1;
                }

                app.worp_name_bk = -1;
                app.worp_bit_bk = -1;
            }
            // The warp request is used up in both branches.
            app.mes_worp_flg = 0;
        }
    }


    //=============================================================================
    //	システム的なフラグをセットする(会話終了などの画面の書き換えが中断するフラグ
    //=============================================================================
    private bool flg_eve_sys_set_chk(GameLib app, int eve) {
        int j;
        bool ret=true;
        // Only events 0 to 169 that are not listed in flg_eve_sys_set_cancel_tbl qualify, so
        // flg_eve_sys_set writes only flags 230 to 399.
        if (eve >= 0 && eve < 170) {
            for (j = 0; j < flg_eve_sys_set_cancel_tbl.Length; j++) {
                if (eve == flg_eve_sys_set_cancel_tbl[j]) {
                    ret=false;
                    break;
                }
            }
        } else {
            ret = false;
        }
        return (ret);
    }
    private void flg_eve_sys_set(GameLib app, int eve) {
        if (flg_eve_sys_set_chk(app, eve)) {
            app.scr_flg[230 + eve] = 1;
        }
    }

    /**************************************/
    /*      メッセージウインドウ処理      */
    /**************************************/
    private void txt_spd_chg(GameLib app) {
        // Setting 1 selects the faster step of 10 and setting 0 the step of 5. Any other value
        // keeps the current step.
        if (app.sys_save[6] == 1) {
            app.scr_msg_cnt_add = 10;
        } else if (app.sys_save[6] == 0) {
            app.scr_msg_cnt_add = 5;
        }
    }

    // ウインドウ表示可能チェック
    private int get_top_msg_idx(GameLib app) {
        int i;
        int idx = -1;
        // A row whose first entry is 9999 is free. The first free row among KEY_DIR_16 is
        // returned, or -1 when all are used.
        for (i = 0; i < KEY_DIR_16; i++) {
            if (app.top_msg_tbl[i][0] == 9999) {
                idx = i;
                break;
            }
        }
        return (idx);
    }

    // 上部メッセージ用列番号取得
    private int get_top_msg_idx2(GameLib app) {
        int i;
        int idx = -1;
        // Unlike get_top_msg_idx, a slot here is free when its string is empty.
        for (i = 0; i < KEY_DIR_16; i++) {
            if (app.top_msg[i].Length <= 0) {
                idx = i;
                break;
            }
        }
        return (idx);
    }
    // コマンド削除
    private void del_msg_com(GameLib app, string msg) {
        int i, idx;
        int msg_num;
        int com_flg;

        string pointerString = msg;

        msg_num = msg.Length;
        // Finds the first "T(". Without one, i reaches the end and nothing is stored.
        for (i = 0; i < msg_num; i++) {
            if (pointerString[i] == 'T' && i + 1 < msg_num && pointerString[i + 1] == '(') {
                break;
            }
        }
        com_flg = 0;
        for (; i < msg_num; i++) {
            // Only the first ')' after "T(" is used: the text after it is put in a free top
            // message slot, and com_flg ignores any later ')'. A ')' at the very end stores an
            // empty string, which get_top_msg_idx2 treats as free.
            if (com_flg == 0 && pointerString[i] == ')') {
                if (i < msg_num) {
                    idx = get_top_msg_idx2(app);
                    if (idx >= 0) {
                        app.top_msg[idx] = msg.Substring(i + 1);
                    }
                }
                com_flg = 1;
            }
        }
    }
	
	// 文字取得
    void del_msg_str(GameLib app, System.Text.StringBuilder ret_msg, string msg) {
        int j;
        int len;
		
        // Keeps only the %...) commands, each with its '%' and ')', and drops all other text. For
        // example, "a%C(3)b%W(1)" appends "%C(3)%W(1)". A '%' with no closing ')' appends the rest
        // of the string.
        len = msg.Length;
        for (j = 0; j < len; j++) {
            if (msg[j] == '%') {
                for (; j < len; j++) {
                    ret_msg.Append(msg.Substring(j, 1));
                    if ((msg[j]) == ')') {
                        break;
                    }
                }
            }
        }
	}
}
