public partial class gameSystem {
    /// <summary>
    /// Used below as a plain number rather than a button count. It is the scr_flg index that holds
    /// the dimming alpha for the HALF command, and it is the bit that the 'Q' movement command sets
    /// or clears in the step flags. Changing it changes both.
    /// </summary>
    public const int USER_KEY_BUTTON_MAX = 64;
    // The first item number of each item group: items, weapons, armour, accessories, specials, the end.
    public int[] item_base_tbl = { 0, 115, 195, 245, 295, 326 };
    /// <summary>
    /// Interprets one script message: walks menustr from start, collects plain characters in
    /// drawStr, draws them with code_string_draw and runs each '%' command it meets. put_cnt sets
    /// the mode: 65534 and above run command side effects, any value but 65534 draws, and values
    /// below 65534 draw only the first put_cnt visible characters. put_flg packs an outline colour
    /// (0x7000), a text colour (0xf00), a low byte that starts centring, and 0x8000 for immediate
    /// drawing. Returns 1 after an E, e or T command, else -1 when the whole string was consumed,
    /// else 0.
    /// </summary>
    private int _code_drawString(gameSystem.GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt) {
        // These int locals are reused as scratch by many commands with unrelated meanings: noask
        // holds a facing in t and a table slot in T, next_put holds an item group in i and a jump
        // facing in J. A value left by one case must not be relied on in another.
        int strPutIdx, i, len1, roop_end, next_put, j, j2, j3, slot_num;
        char menuCod, setCod;
        int ix, draw_col, draw_blue, sp, top, col, ofs_x, ofs_y;
        string drawStr, allStr;
        string numStr;
        char p;
        int noask, draw_num;
        bool effect_wait_flg, flg_pron, next_flg;
        // Vertical offset added to the y of most draws in this method; the '@' command puts it
        // back to 0.
        int efe_flg = 0;
        // Counts visible characters only, one for each character taken by the default case.
        // Command text and newlines are not counted, so put_cnt is compared with what actually
        // appears on screen.
        int cnt = 0;
        string tst;
        // A length of 0 becomes SYS_KEY_BUTTON_OFF, which from then on serves only as the cap on
        // loop passes kept in roop_end.
        if (len == 0) // 全部
        {
            len = SYS_KEY_BUTTON_OFF;
        }
        effect_wait_flg = false;
        // sp keeps the left margin. A newline returns x to it, while the 'p' and 'C' commands and
        // centring change x but leave sp alone.
        sp = x;


        // The 0x7000 bits, shifted down by KEY_DIR_SC_UP, are the outline colour passed as
        // draw_col. The 'B' command and the selection highlight in '@' replace it later.
        draw_col = (put_flg & 0x7000) >> KEY_DIR_SC_UP;
        // draw_blue keeps the whole low byte. Any nonzero value stops the step draw at the bottom
        // of the loop, so text gathers for centring until a 'C' command resets draw_blue to 0.
        draw_blue = (put_flg & 0xff);
        // Bits 8 to 11 give the text colour; for example put_flg 0x8305 gives col 3 and draw_blue
        // 5, and leaves put_flg at 0x8000.
        col = (put_flg & 0xf00) >> 8;
        // From here on put_flg is only 0 or 0x8000. 'C' and 'B' set it to 0x8000 and 'G' clears
        // it, and the step draw at the bottom of the loop treats 0x8000 as immediate mode.
        put_flg &= 0x8000;
        drawStr = string.Empty;
        allStr = string.Empty;
        ix = 0;
        // In immediate mode with a nonzero low byte the text is drawn at once, so x is pulled left
        // by half the measured width of menustr. The width is taken from the first character of
        // menustr, not from start; a width of 240 moves x left by 120.
        if (put_flg > 0 && draw_blue != 0) {
            //すぐに表示させて青幅をあわせにいるので横幅を取得する
            x -= get_str_width(menustr) >> 1; // センタリング
        }

        // tst and menustr are the same string. Single characters are read from tst and the number
        // readers get menustr, so both always read the same text.
        len1 = menustr.Length;
        tst = menustr;
        // roop_end counts passes, not characters. A command that moves strPutIdx over its
        // arguments still costs one pass, so len limits how many plain characters and commands are
        // handled, not how many source characters are read.
        for (strPutIdx = start, roop_end = 0; strPutIdx < len1 && roop_end < len; strPutIdx++, roop_end++) {
            menuCod = tst[strPutIdx];
            switch (menuCod) {
            case '\n': // 改行
                // On the effects-only pass (65534) the pending line is dropped undrawn, but y and
                // x still move, so positions after the newline match the drawing passes.
                if (put_cnt != 65534) {
                    if (drawStr.Length > 0) {
                        code_string_draw(app, drawStr, x, y, col, draw_blue, draw_col);

                    }
                }
                y += app.fontHeight;
                x = sp; // initial value
                drawStr = string.Empty;
                break;

            case '%': // すぐ出し
                // A '%' must be followed by its command letter. If the character after the letter
                // is a digit, i becomes that digit minus KEY_DIR_SHARP; otherwise i is 0.
                menuCod = tst[++strPutIdx];
                if (tst.Length > (strPutIdx + 1) &&
                    tst[strPutIdx + 1] >= '0' && tst[strPutIdx + 1] <= '9')
                {
                    i = tst[strPutIdx + 1] - KEY_DIR_SHARP;
                } else {
                    i = 0;
                }
                // strPutIdx now points just past the letter. Each case leaves it on the last
                // character it used, because the loop's own increment steps onto the next one. For
                // '%W3abc' the index sits on '3' and the loop then moves to 'a', so a command with
                // one digit needs no extra step.
                strPutIdx++;

                switch (menuCod) {
                case '@':
                    if (put_cnt != 65534) {
                        efe_flg = 0;
                        {
                            // Marks a selectable choice at the spot where the next character would
                            // appear: x plus the width of the pending text. Choices fill uin_posi
                            // in pairs, so uin_cnt 3 writes row 1, slots 2 and 3. Highlight colour
                            // 2 is chosen only for the even entry of the row that equals sel_idx.
                            j = (app.uin_cnt & 1) * 2;
                            app.uin_posi[app.uin_cnt / 2][j] = (short)(get_str_width(drawStr) + x);
                            app.uin_posi[app.uin_cnt / 2][j + 1] = (short)y;

                            if (app.uin_cnt % 2 == 0 && app.sel_idx == app.uin_cnt / 2) {
                                draw_col = 2;
                            }
                            app.uin_cnt++;
                        }

                        // Once a choice is reached, put_cnt becomes 1980 and scr_msg_put_cnt is
                        // set to scr_msg_cnt_max, so the rest of this pass draws without the small
                        // reveal limit. A put_cnt of 65535 is left as it is because it already
                        // draws everything.
                        if (put_cnt < 65535) {
                            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                            put_cnt = 1980;
                        }
                    }
                    // '@' takes no digit, so the index is stepped back onto the letter. Otherwise
                    // the loop step would swallow the next text character.
                    strPutIdx--;
                    break;
                case '~':
                    // Skips three characters after '~' in all, two here and one by the loop step,
                    // so '%~abcX' resumes at 'X'.
                    strPutIdx += 2;
                    break;

                case 'D': // ブール変数　比較で指定
                case 'F':
                case 'U': // 二重代入指定
                case 'f': //その数値が　timerが指定されている場合もあるぽよ
                    // The argument list starts after the '(' at strPutIdx. The code relies on
                    // str_num_get moving app.str_num_idx past each number and its terminator, so
                    // calls in a row read the list in order; strPutIdx is then set one before the
                    // point where reading stopped.
                    app.str_num_idx = strPutIdx + 1;
                    draw_num = 0;
                    // F and f take an index and a value. D and U take only an index, so D stores 0
                    // and U stores 1. For example '%f(5,2)' with scr_flg[5] at 3 stores 5, and
                    // '%F(5,2)' stores 2.
                    if (menuCod == 'F' || menuCod == 'f') {
                        i = str_num_get(app, menustr, app.str_num_idx, ",)");
                        draw_num = str_num_get(app, menustr, app.str_num_idx, ",)");
                    } else {
                        i = str_num_get(app, menustr, app.str_num_idx, ")");
                    }
                    strPutIdx = app.str_num_idx - 1;

                    // The n-th flag command in the text tests and sets bit n of mes_flg_bit, so
                    // running the same text again over the same bits does not apply it twice. This
                    // holds only if mes_flg_cnt starts from the same value on every pass.
                    if (put_cnt >= 65534 && (app.mes_flg_bit & (1 << (app.mes_flg_cnt))) == 0) {
                        if (menuCod == 'U') {
                            draw_num = 1;
                        }
                        // timerが加算される
                        else if (menuCod == 'f') {
                            draw_num += app.scr_flg[i];
                        }

                        scr_flg_set(app, i, draw_num);
                        // chrMakChk is raised after each such change; the A and H commands, B_OFF
                        // and, when asked, FRND and HRND raise it too.
                        app.chrMakChk = true;

                        app.mes_flg_bit |= (1 << (app.mes_flg_cnt & KEY_DIR_17));
                        app.mes_flg_cnt++;

                    }

                    break;


                case 'A': // 論理変数
                case 'H': // 変数代入
                    // Both take an index and a value. H stores the value and A adds it to the
                    // current variable, so '%A(40,3)' with scr_hensu[40] at 10 stores 13.
                    // mes_hen_bit and mes_hen_cnt guard each occurrence the same way the flag
                    // commands do.
                    app.str_num_idx = strPutIdx + 1;
                    i = str_num_get(app, menustr, app.str_num_idx, ",)");
                    draw_num = str_num_get(app, menustr, app.str_num_idx, ",)");

                    strPutIdx = app.str_num_idx - 1;

                    if (put_cnt >= 65534 && (app.mes_hen_bit & (1 << (app.mes_hen_cnt))) == 0) {
                        if (menuCod == 'A') {
                            draw_num += app.scr_hensu[i];
                        }
                        scr_hensu_set(app, i, draw_num);
                        app.chrMakChk = true;

                        app.mes_hen_bit |= (1 << (app.mes_hen_cnt & KEY_DIR_17));
                        app.mes_hen_cnt++;
                    }
                    break;
                case 'W':
                    // Appends a number from code_put_work, picked by the digit and formatted by
                    // NumKeta with ix, which stays 0 throughout this method.
                    drawStr += NumKeta(app, app.code_put_work[i], ix);
                    break;
                case 'w':
                    j = 0;
                    // A digit of 2 or more picks string slot digit-2 and turns centring off. So
                    // '%w3' inserts string 1 without centring, and '%w1' inserts string 1 centred.
                    if (i >= 2) {
                        i -= 2;
                        j = 1;
                    }
                    drawStr += StrKeta(app, app.code_put_work_str[i], ix);
                    // Centring applies when no choice has been marked yet or japan is set. It
                    // moves x left by half the width of all pending text, including the inserted
                    // string.
                    if (app.uin_cnt == 0 || japan) {
                        if (j == 0) {
                            x -= get_str_width(drawStr) >> 1; // センタリング
                        }
                    }

                    if (app.scr_hensu[318] != 0 && put_cnt != 65534) {
                        j = 0;
                        if (app.tbox_wep_idx > 0) {
                            j = get_wep_slot_num(app, (short)((app.scr_hensu[1700 + app.tbox_wep_idx - 1] >> 8) & 255));
                        }

                        if (app.item_col_idx2 != -1) {
                            // Icon size and offset depend on japan and on whether setFont(0, 999)
                            // returns KEY_DIR_18: size 100 at (-8,-3), size 90 at (-4,0),
                            // otherwise size 70 at (0,0).
                            if (japan) {
                                draw_ptn_sub(app, app.item_col_idx2, x - 0x8, y + efe_flg - 0x3, 0x64, 0x64, 0);
                            } else
                            if (setFont(0, 999) == KEY_DIR_18) {
                                draw_ptn_sub(app, app.item_col_idx2, x - 4, y + 2 + efe_flg - 2, 90, 90, 0);
                            } else {
                                draw_ptn_sub(app, app.item_col_idx2, x, y + 2 + efe_flg - 2, 70, 70, 0);
                            }
                        }
                        x += KEY_DIR_20;
                        col = app.item_col_idx;
                        // When a treasure weapon index is set, the weapon id is bits 8 to 15 of
                        // scr_hensu[1700 + tbox_wep_idx - 1]. Its option slots are drawn from x
                        // 480 - (slots-1)*60 at y 316, so 3 slots start at 360.
                        if (app.tbox_wep_idx > 0) {
                            j = get_wep_slot_num(app, (short)((app.scr_hensu[1700 + app.tbox_wep_idx - 1] >> 8) & 255));
                            if (j > 0) {
                                wep_option_draw(app, 480 - (j - 1) * 60, 316, (short)((app.scr_hensu[1700 + app.tbox_wep_idx - 1] >> 8) & 255), 3);
                            }
                        }
                    }
                    break;
                case 'C': // センタリングマーク
                    // On a drawing pass with pending text and put_flg 0 (the state 'G' leaves),
                    // the text gathered since 'G' is drawn centred on x 480; with cur_msg_len 200
                    // it starts at 380. cur_msg_len and draw_blue are reset so that text after the
                    // mark is not centred again.
                    if (put_cnt != 65534 && put_flg == 0 && drawStr.Length > 0) {
                        if (draw_blue != 0) {
                            x = 480 - app.cur_msg_len / 2;
                            if (app.scr_msg_disp_up_flg == 0 &&
                                app.scr_msg_wait == 2) {
                                x = 480 - app.cur_msg_len / 2;
                            }
                            app.cur_msg_len = 0;
                            draw_blue = 0;
                        }

                        code_string_draw(app, drawStr, x, y + efe_flg, col, draw_blue, draw_col);
                        x += get_str_width(drawStr);
                        // Digit 7 leaves a gap of KEY_DIR_20 for the item icon drawn further down.
                        if (i == 7) {
                            x += KEY_DIR_20;
                        }
                        drawStr = string.Empty;
                    } else {
                        // In other cases only x is recomputed: effects-only pass, immediate mode,
                        // or nothing pending. When the window is not raised, scr_msg_wait is 2 and
                        // there are at least two choices, the text is centred inside its choice
                        // button from sel_btn_pos_tbl row uin_cnt_max - 2. For example base 100,
                        // step 200, width 180, uin_cnt 2 and cur_msg_len 80 give 100 + 200 + 90 -
                        // 40 = 350.
                        if (draw_blue != 0) {
                            draw_blue = 0;
                            x = 480 - app.cur_msg_len / 2;
                            if (app.scr_msg_disp_up_flg == 0 &&
                                app.scr_msg_wait == 2) {
                                j = app.uin_cnt_max - 2;
                                if (j >= 0) {
                                    x = 0 + sel_btn_pos_tbl[j, 0] + (app.uin_cnt / 2) * sel_btn_pos_tbl[j, 2] + sel_btn_pos_tbl[j, 1] / 2 - app.cur_msg_len / 2;
                                }
                            }
                            app.cur_msg_len = 0;
                        }
                    }


                    // Digit 7 means item colour. The icon is drawn here when scr_hensu[318] is 0
                    // (the 'w' command draws it otherwise) and col becomes item_col_idx. Any other
                    // digit is used directly as col.
                    if (i == 7) {
                        if (app.scr_hensu[318] == 0 && put_cnt != 65534 && app.item_col_idx2 != -1) {
                            if (japan) {
                                draw_ptn_sub(app, app.item_col_idx2, x - 0x8, y + efe_flg - 0x3, 0x64, 0x64, 0);
                            } else {
                                draw_ptn_sub(app, app.item_col_idx2, x - 0x8, y + efe_flg - 0x3, 0x64, 0x64, 0);

                            }
                            x += KEY_DIR_20;
                        }
                        col = app.item_col_idx;
                    } else {
                        col = i;
                    }
                    // Switching to immediate mode makes the text after the mark draw step by step
                    // from the new x.
                    put_flg = 0x8000;
                    break;
                case 'G': // センタリングゲット
                    // Starts a centred block: x becomes 480 and draw_blue becomes 1. With put_flg
                    // 0 the step draw at the bottom of the loop is skipped, so text gathers in
                    // drawStr until a 'C' mark draws it centred.
                    x = 480;
                    if (app.scr_msg_disp_up_flg == 0 &&
                        app.scr_msg_wait == 2) {
                        x = 480;
                    }
                    put_flg = 0;
                    draw_blue = 1;
                    app.cur_center_flg = 1;

                    // On passes below 65534, a digit 0 also sets scr_msg_put_cnt to
                    // scr_msg_cnt_max, as '@' and SH_MSG do.
                    if (put_cnt < 65534 && i == 0) {
                        app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                    }

                    break;
                case 'B': // アウトライン
                    // Pending text is first drawn with the old outline colour, so the change only
                    // affects later text. Then draw_col takes the digit and drawing goes
                    // immediate; '%B2' draws what follows with outline 2.
                    if (put_cnt != 65534 && put_flg == 0) {
                        if (drawStr.Length > 0) {
                            code_string_draw(app, drawStr, x, y + efe_flg, col, draw_blue, draw_col);
                            x += get_str_width(drawStr);
                            drawStr = string.Empty;
                        }
                    }
                    draw_col = i;
                    put_flg = 0x8000;
                    break;

                case 'K':
                    // Only the '(' form does anything. On an effects pass, once per mes_medal_flg,
                    // the amount is added to scr_hensu[0xff] and clamped to 0..9999. For example
                    // 9990 plus 20 gives 9999, and 5 minus 8 gives 0.
                    setCod = tst[strPutIdx];
                    if (setCod == '(') { // ( があったら
                        app.str_num_idx = strPutIdx + 1;
                        i = str_num_get(app, menustr, app.str_num_idx, ",)");
                        strPutIdx = app.str_num_idx - 1;

                        if (put_cnt >= 65534 && app.mes_medal_flg == 0) {
                            // 金額を増減して

                            app.scr_hensu[0xff] += (short)i;
                            if (app.scr_hensu[0xff] >= 9999) {
                                app.scr_hensu[0xff] = 9999;
                            } else if (app.scr_hensu[0xff] < 0) {
                                app.scr_hensu[0xff] = 0;
                            }

                            // Only a negative amount adds to the total at 1007, by its absolute
                            // value: -300 adds 300. The total is capped at 99999999 through the
                            // sint helpers.
                            if (i < 0) {
                                // 累計獲得量も増やす
                                sint_add(app, app.scr_hensu, 1007, (i * (-1)));
                                if (sint_get(app, app.scr_hensu, 1007) > 99999999) {
                                    sint_set(app, app.scr_hensu, 1007, 99999999);
                                }
                            }
                            app.mes_medal_flg = 1;
                        }
                    }
                    break;



                case 'h':
                    if (put_cnt >= 65534) {
                        // Fixed-width form '%hSNN': one slot digit and a two-digit number, with
                        // all three characters consumed by the += 2 and the loop step. Slot 3
                        // clears every slot, once per bup_all_clr_flg. Slots 0 to 2 clear their
                        // own slot. A digit above 3 also sets tere_type for slot digit-4, so
                        // '%h512' clears slot 1, sets tere_type[1] to 1 and goes on with 12 for
                        // slot 1.
                        i = int.Parse(menustr.Substring(strPutIdx, 1));
                        j = int.Parse(menustr.Substring(strPutIdx + 1, 2));

                        {
                            if (i != 3 || app.bup_all_clr_flg == 0) {
                                if (i == 3) {
                                    for (j2 = 0; j2 < 3; j2++) {
                                        app.face_type[j2] = 0;
                                        app.mouth_type[j2] = 0;
                                        app.tere_type[j2] = 0;
                                    }
                                    app.bup_all_clr_flg = 1;
                                } else {
                                    j2 = i;
                                    if (j2 > 3) {
                                        j2 -= 4;
                                        j2 %= 3;
                                    }
                                    app.face_type[j2] = 0;
                                    app.mouth_type[j2] = 0;
                                    app.tere_type[j2] = 0;
                                }
                                if (i > 3) {
                                    i -= 4;
                                    app.tere_type[i] = 1;
                                }
                                // bup_set runs for slot 3 or when the slot shows a different
                                // number. The same number only sets cptDrw bits 512 and 1, and it
                                // makes this slot active when the old number is nonzero and below
                                // 10.
                                if (i == 3 || app.bupOldNum[i] != j) {
                                    bup_set(app, j, i);
                                } else {
                                    app.cptDrw |= (512 + 1);
                                    if (app.bupOldNum[i] != 0 && app.bupOldNum[i] < 10) {
                                        app.bup_active_pos = (short)i;
                                    }
                                }
                            }
                        }
                    }

                    strPutIdx += 2;
                    break;

                case 'l':
                    if (put_cnt >= 65534) {
                        // Like 'h' but with two more two-digit fields, so '%lSNNFFMM' consumes
                        // seven characters. For a single slot, face and mouth come from FF and MM.
                        // A slot digit of 7 or more sets tere_type to 2 and splits each field into
                        // tens and ones: face 23 gives face_sub_type 2 and face_type 3.
                        i = int.Parse(menustr.Substring(strPutIdx, 1));
                        j = int.Parse(menustr.Substring(strPutIdx + 1, 2));

                        {
                            if (i != 3 || app.bup_all_clr_flg == 0) {
                                if (i == 3) {
                                    for (j2 = 0; j2 < 3; j2++) {
                                        app.face_type[j2] = 0;
                                        app.mouth_type[j2] = 0;
                                        app.tere_type[j2] = 0;
                                        app.face_sub_type[j2] = 0;
                                        app.mouth_sub_type[j2] = 0;
                                    }
                                    app.bup_all_clr_flg = 1;
                                } else {
                                    j2 = i;
                                    if (j2 > 3) {
                                        j2 -= 4;
                                        j2 %= 3;
                                    }
                                    app.face_type[j2] = 0;
                                    app.mouth_type[j2] = 0;
                                    app.tere_type[j2] = 0;
                                    app.face_sub_type[j2] = 0;
                                    app.mouth_sub_type[j2] = 0;

                                    app.face_type[j2] = (sbyte)(int.Parse(menustr.Substring(strPutIdx + 3, 2)));
                                    app.mouth_type[j2] = (sbyte)(int.Parse(menustr.Substring(strPutIdx + 5, 2)));
                                }

                                if (i > 3) {
                                    if (i >= 7) {
                                        i -= 7;
                                        app.tere_type[i] = 2;
                                        app.face_sub_type[i] = (sbyte)(app.face_type[i] / 10);
                                        app.mouth_sub_type[i] = (sbyte)(app.mouth_type[i] / 10);
                                        app.face_type[i] %= 10;
                                        app.mouth_type[i] %= 10;
                                    } else {
                                        i -= 4;
                                        app.tere_type[i] = 1;
                                    }
                                }
                                if (i == 3 || app.bupOldNum[i] != j) {
                                    bup_set(app, j, i);
                                } else {
                                    app.cptDrw |= (512 + 1);
                                    if (app.bupOldNum[i] != 0 && app.bupOldNum[i] < 10) {
                                        app.bup_active_pos = (short)i;
                                    }
                                }
                            }
                        }
                    }
                    strPutIdx += 6;
                    break;

                case 'E': // 絵文字
                    // Any E command makes the method return 1, even on passes where no effect is
                    // started.
                    effect_wait_flg = true;
                    setCod = tst[strPutIdx];

                    if (app.efe_draw_flg == 0) { // 0でエフェクト表示開始 逆に言うと 開始時のみの処理を記述すること
                        // Two argument forms are accepted: a '(' list of five numbers, or nine
                        // fixed digits laid out as 1+2+2+2+2, which the += 8 and the loop step
                        // consume. Both forms pass their first field first to efe_set.
                        if (setCod == '(') { // ( があったら
                            app.str_num_idx = strPutIdx + 1;
                            j = str_num_get(app, menustr, app.str_num_idx, ",)");
                            i = str_num_get(app, menustr, app.str_num_idx, ",)");
                            next_put = str_num_get(app, menustr, app.str_num_idx, ",)");
                            j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            j3 = str_num_get(app, menustr, app.str_num_idx, ",)");

                            strPutIdx = app.str_num_idx - 1;
                            if (put_cnt >= 65534) {
                                efe_set(app, j, i, next_put, j2, j3);
                            }
                        } else {
                            if (put_cnt >= 65534) {
                                i = int.Parse(menustr.Substring(strPutIdx, 1));
                                j = int.Parse(menustr.Substring(strPutIdx + 1, 2));
                                next_put = int.Parse(menustr.Substring(strPutIdx + 3, 2));
                                j2 = int.Parse(menustr.Substring(strPutIdx + 5, 2));
                                j3 = int.Parse(menustr.Substring(strPutIdx + 7, 2));
                                efe_set(app, i, j, next_put, j2, j3);
                            }
                            strPutIdx += 8;
                        }
                        if (put_cnt >= 65534) {
                            // After a start, efe_draw_next_bg 99 is cleared to 0 and 9 is replaced
                            // with scr_hensu[1090]; other values are kept.
                            if (app.efe_draw_next_bg == 99) {
                                app.efe_draw_next_bg = 0;
                            } else if (app.efe_draw_next_bg == 9) {
                                app.efe_draw_next_bg = app.scr_hensu[1090];
                            }
                        }
                    } else { // 0ではないのでエフェクト表示中のところ
                        // While an effect runs, each effects pass moves it on through
                        // disp_efe_ctrl until bit 128 of efe_draw_flg is set. If that bit appears
                        // now while a key wait is pending, the wait becomes 2.
                        if (put_cnt >= 65534 && (app.efe_draw_flg & 128) == 0) { // メッセージ表示窓に絵文字を表示させていない時に限る
                            disp_efe_ctrl(app);
                            if (((app.efe_draw_flg & 128) != 0) && (app.efe_draw_key_wait != 0)) {
                                app.efe_draw_key_wait = 2;
                            }
                        }

                        // エフェクト表示中は()があらかじめ入っているので飛ばす処理をする
                        {
                            // The arguments are skipped in the same two forms, so the index lands
                            // after them on every pass. The '(' form is read with ')' as the only
                            // terminator, and the code relies on that read stopping after the
                            // closing parenthesis.
                            if (setCod == '(') { // ( があったら
                                app.str_num_idx = strPutIdx + 1;
                                i = str_num_get(app, menustr, app.str_num_idx, ")");


                                strPutIdx = app.str_num_idx - 1;
                            } else {
                                strPutIdx += 8;
                            }
                        }
                    }


                    break;

                case 'M': // 音楽演奏
                    // '%MSNN': slot digit 0 requests music and any other digit a sound, each at
                    // most once per its own request flag. Three characters are consumed.
                    if (put_cnt >= 65534) {
                        i = int.Parse(menustr.Substring(strPutIdx, 1));
                        j = int.Parse(menustr.Substring(strPutIdx + 1, 2));
                        if (i == 0) {
                            if (app.scr_bgm_req_flg == 0) {
                                scr_snd_req(app, i, j);
                                app.scr_bgm_req_flg = 1;
                            }
                        } else {
                            if (app.scr_snd_req_flg == 0) {
                                scr_snd_req(app, i, j);
                                app.scr_snd_req_flg = 1;
                            }
                        }
                    }
                    strPutIdx += 2;
                    break;

                case 'N': // 名前ウィンドウ指定
                    if (put_cnt >= 65534) {
                        // '%NNNN' reads three digits and consumes three characters. It acts only
                        // when the code changes: 999 sets bup_active_num to -1, codes below 10
                        // make that number active, and other codes use KEY_DIR_SC_DN.
                        i = int.Parse(menustr.Substring(strPutIdx, 3));
                        if (app.name_win_cod != i) {
                            app.name_win_cod = (short)i;
                            if (app.name_win_cod != 999) {
                                app.name_win_idx = app.name_win_cod;
                                if (app.name_win_cod < 10) {
                                    app.bup_active_num = app.name_win_cod;
                                } else {
                                    app.bup_active_num = KEY_DIR_SC_DN;
                                }
                            } else {
                                app.bup_active_num = -1;
                            }
                        }
                    }
                    strPutIdx += 2;
                    break;

                case 'i': // アイテム収集で使用
                    // '%i(g,n)' or '%i(g,n,c)': g is the group in item_base_tbl, n the item within
                    // it, and c the count, which is 1 when the list ends after n. '%i(1,4,3)'
                    // checks item 119 with count 3 and colour 11. Groups above 3 take one less, so
                    // groups 3 and 4 both get colour 13. The result of item_chk in mode 1 is
                    // stored in scr_flg[1].
                    setCod = tst[strPutIdx];
                    if (setCod == '(') { // ( があったら
                        app.str_num_idx = strPutIdx + 1;
                        next_put = str_num_get(app, menustr, app.str_num_idx, ",)");
                        i = str_num_get(app, menustr, app.str_num_idx, ",)");

                        draw_num = 1;
                        // app.str_end_cod holds the terminator that the last str_num_get stopped
                        // on, which is how the optional count is detected.
                        if (app.str_end_cod != ')') {
                            draw_num = str_num_get(app, menustr, app.str_num_idx, ",)");
                        }
                        strPutIdx = app.str_num_idx - 1;


                        if (put_cnt >= 65534 && (app.item_set_flg & (1 << (app.item_set_cnt))) == 0) {
                            app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[next_put] + i);
                            app.item_col_idx = 10 + next_put;
                            if (next_put > 3) {
                                app.item_col_idx = 10 + next_put - 1;
                            }
                            app.item_chk_cnt = draw_num;
                            app.scr_flg[0x1] = (sbyte)item_chk(app, item_base_tbl[next_put] + i, 1);
                            app.item_set_flg |= (1 << (app.item_set_cnt & KEY_DIR_17));
                            app.item_set_cnt++;
                        }

                    } else {
                        // The short form '%iNN' takes a two-digit absolute item number and
                        // consumes two characters; it sets no icon and no colour.
                        if (put_cnt >= 65534 && (app.item_set_flg & (1 << (app.item_set_cnt))) == 0) {
                            j = int.Parse(menustr.Substring(strPutIdx, 2));
                            app.scr_flg[0x1] = (sbyte)item_chk(app, j, 1);
                            app.item_set_flg |= (1 << (app.item_set_cnt & KEY_DIR_17));
                            app.item_set_cnt++;
                        }
                        strPutIdx += 1;
                    }
                    break;

                case 'I':

                    // Same layout as 'i', but item_chk runs in mode 0 and the guard uses
                    // item_clr_flg and item_clr_cnt, so 'i' and 'I' occurrences are counted apart.
                    setCod = tst[strPutIdx];
                    if (setCod == '(') { // ( があったら
                        app.str_num_idx = strPutIdx + 1;
                        next_put = str_num_get(app, menustr, app.str_num_idx, ",)");
                        i = str_num_get(app, menustr, app.str_num_idx, ",)");

                        draw_num = 1;
                        if (app.str_end_cod != ')') {
                            draw_num = str_num_get(app, menustr, app.str_num_idx, ",)");
                        }
                        strPutIdx = app.str_num_idx - 1;

                        if (put_cnt >= 65534 && (app.item_clr_flg & (1 << (app.item_clr_cnt))) == 0) {
                            app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[next_put] + i);
                            app.item_col_idx = 10 + next_put;

                            if (next_put > 3) {
                                app.item_col_idx = 10 + next_put - 1;
                            }
                            app.item_chk_cnt = draw_num;
                            app.scr_flg[0x1] = (sbyte)item_chk(app, item_base_tbl[next_put] + i, 0);
                            app.item_clr_flg |= (1 << (app.item_clr_cnt & KEY_DIR_17));
                            app.item_clr_cnt++;
                        }
                    } else {
                        if (put_cnt >= 65534) {
                            j = int.Parse(menustr.Substring(strPutIdx, 2));
                            if ((app.item_clr_flg & (1 << (app.item_clr_cnt))) == 0) {
                                app.scr_flg[0x1] = (sbyte)item_chk(app, j, 0);
                                app.item_clr_flg |= (1 << (app.item_clr_cnt & KEY_DIR_17));
                                app.item_clr_cnt++;
                            }
                        }
                        strPutIdx += 1;
                    }
                    break;



                case 'j': // IF文
                    // IF command. Conditions joined by '&' are read by msg_cmd_get into
                    // msg_cmd_str and msg_num, and any condition that fails sets i to 1, so i ends
                    // at 0 only if all of them hold. A ':' switches to reading targets, and i then
                    // also serves as the index of the target to take.
                    app.str_num_idx = strPutIdx + 1;
                    app.str_end_cod = '\0';
                    j2 = j = i = next_put = draw_num = 0;

                    // Evaluated only on effects passes and only while msg_if_jyoken is still -1,
                    // that is, while no earlier IF has picked a target. Otherwise the list is just
                    // skipped to ')'.
                    if (put_cnt >= 65534 && app.msg_if_jyoken == -1) {

                        app.msg_if_jmp_cnt = 0;
                        while (app.str_end_cod != ')') {
                            if (next_put == 0) { // なーんも飛び先が比較する前に
                                msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");

                                if (app.msg_num_cnt > 0) {
                                    // The suffixes follow one pattern: EQ passes on equal, NE on
                                    // different, DE on at least and SE on at most the given
                                    // number; FON and FOF test bit 0 of a flag. Each branch sets i
                                    // only on failure, so FDE with 5 and 3 passes when scr_flg[5]
                                    // is 3 or more.
                                    if (app.msg_cmd_str == "FON") {
                                        if ((app.scr_flg[app.msg_num[0]] & 1) == 0) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FOF") {
                                        if ((app.scr_flg[app.msg_num[0]] & 1) != 0) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FEQ") {
                                        if (app.scr_flg[app.msg_num[0]] != app.msg_num[1]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FDE") {
                                        if (app.scr_flg[app.msg_num[0]] < app.msg_num[1]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FSE") {
                                        if (app.scr_flg[app.msg_num[0]] > app.msg_num[1]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HEQ") {
                                        // Variable conditions first call hen_calc_chk on the
                                        // variable, then compare the value returned by
                                        // hensu_chk_data_get, which also receives the compare
                                        // number.
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HNE") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HDE") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) < app.msg_num[1]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HSE") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) > app.msg_num[1]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HBIT") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        // HBIT and SKLCHK fail when sint_bit_get returns 0. SKLCHK
                                        // reads the skill field at 602 + character * KEY_DIR_1,
                                        // the same one SKLSET writes.
                                        if (sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], app.msg_num[2] + 1) == 0) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "IEQ2") {
                                        // The forms ending in 2 count held items with
                                        // get_have_item_num for group msg_num[0], item msg_num[1].
                                        // The plain IEQ, IDE and ISE read the low byte of a
                                        // scr_flg entry instead.
                                        j = app.msg_num[0];
                                        j2 = item_base_tbl[j] + app.msg_num[1];

                                        if (get_have_item_num(app, (short)(j2), 0) != app.msg_num[2]) {
                                            i = 1;
                                        }

                                    } else if (app.msg_cmd_str == "IDE2") {
                                        j = app.msg_num[0];
                                        j2 = item_base_tbl[j] + app.msg_num[1];

                                        if (get_have_item_num(app, (short)(j2), 0) < app.msg_num[2]) {
                                            i = 1;
                                        }

                                    } else if (app.msg_cmd_str == "ISE2") {
                                        j = app.msg_num[0];
                                        j2 = item_base_tbl[j] + app.msg_num[1];

                                        if (get_have_item_num(app, (short)(j2), 0) > app.msg_num[2]) {
                                            i = 1;
                                        }

                                    } else if (app.msg_cmd_str == "IEQ") {
                                        j = app.msg_num[0];
                                        // j2に実際の配列番号を入れる
                                        if ((item_base_tbl[j] + app.msg_num[1]) < 295) {
                                            j2 = 660 + item_base_tbl[j] + app.msg_num[1];
                                        } else {
                                            j2 = 600 + item_base_tbl[j] + app.msg_num[1] - 295;
                                        }

                                        if ((app.scr_flg[j2] & 255) != app.msg_num[2]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "IDE") {
                                        j = app.msg_num[0];
                                        // j2に実際の配列番号を入れる
                                        if ((item_base_tbl[j] + app.msg_num[1]) < 295) {
                                            j2 = 660 + item_base_tbl[j] + app.msg_num[1];
                                        } else {
                                            j2 = 600 + item_base_tbl[j] + app.msg_num[1] - 295;
                                        }

                                        if ((app.scr_flg[j2] & 255) < app.msg_num[2]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "ISE") {
                                        j = app.msg_num[0];
                                        // j2に実際の配列番号を入れる
                                        if ((item_base_tbl[j] + app.msg_num[1]) < 295) {
                                            j2 = 660 + item_base_tbl[j] + app.msg_num[1];
                                        } else {
                                            j2 = 600 + item_base_tbl[j] + app.msg_num[1] - 295;
                                        }

                                        if ((app.scr_flg[j2] & 255) > app.msg_num[2]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "GEQ") {
                                        // These conditions compare the value read by sint_get from
                                        // scr_hensu 308.
                                        if (sint_get(app, app.scr_hensu, 308) != app.msg_num[0]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "GDE") {
                                        if (sint_get(app, app.scr_hensu, 308) < app.msg_num[0]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "GSE") {
                                        if (sint_get(app, app.scr_hensu, 308) > app.msg_num[0]) {
                                            i = 1;
                                        }
                                    } else if (app.msg_cmd_str == "SKLCHK") {
                                        if (sint_bit_get(app, app.scr_hensu, 602 + app.msg_num[0] * KEY_DIR_1, KEY_DIR_1, app.msg_num[1] + 1) == 0) {
                                            i = 1;
                                        }
                                    }


                                    // A ':' ends the condition list; any other terminator keeps
                                    // the reader on conditions.
                                    if (app.str_end_cod == ':') {
                                        next_put = 1;
                                    }
                                }
                            } else { // もしかして飛ぶ先が記憶されてるかも
                                // Target phase. A leading quote is recorded in
                                // msg_if_jmp_lavel_adr. A single number is a label on the current
                                // map scr_hensu[299]. A comma after it means the long form map, x,
                                // y, facing, label, and fields the short form leaves out are
                                // stored as -1.
                                app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
                                if (menustr[app.str_num_idx] == '\'') {
                                    app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
                                }
                                j3 = app.scr_hensu[299];
                                j2 = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                draw_num = noask = j = -1;


                                if (app.str_end_cod == ',') {
                                    j3 = j2;

                                    draw_num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    noask = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    j = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    j2 = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                }

                                app.msg_if_jmp_map[app.msg_if_jmp_cnt] = j3;
                                app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = j2;
                                app.msg_if_jmp_x[app.msg_if_jmp_cnt] = draw_num;
                                app.msg_if_jmp_y[app.msg_if_jmp_cnt] = noask;
                                app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = j;
                                app.msg_if_jmp_cnt++;
                                // A '#' ends one IF group and starts another. If this group's
                                // conditions held and its first target has a nonzero label, the
                                // rest is skipped to ')' and only that target is kept. Otherwise
                                // everything is reset and the next group starts from scratch.
                                if (app.str_end_cod == '#') { // IF文が複数あって、最後の判定がTRUEだったら判定を下す
                                    if (i == 0) {
                                        if (app.msg_if_jmp_lavel[i] != 0) {
                                            str_num_get(app, menustr, app.str_num_idx, ")");

                                            app.msg_if_jmp_cnt = 1;
                                        } else {
                                            i = next_put = draw_num = noask = j = j2 = j3 = 0;
                                            app.msg_if_jmp_cnt = 0;
                                        }
                                    } else {
                                        i = next_put = draw_num = noask = j = j2 = j3 = 0;
                                        app.msg_if_jmp_cnt = 0;
                                    }
                                }
                            }
                        }

                        // IF文の判定が通っているようであれば、
                        // 最後に指定したラベルに飛べるようにセットしとく
                        if (i < app.msg_if_jmp_cnt) {
                            // After ')' the target at index i is taken: met conditions take target
                            // 0, and failed ones take target 1 if a second target was given.
                            // '%j(FON5:10:20)' picks label 10 when bit 0 of scr_flg[5] is set and
                            // 20 when it is clear; with ':10' alone a failure picks nothing. A
                            // label of 0 means no jump.
                            if (app.msg_if_jmp_lavel[i] != 0) {
                                app.msg_if_jyoken = i;
                            } else {
                                app.msg_if_jmp_cnt = 0;
                            }
                        }
                    } else {
                        // On other passes the list is only skipped, so strPutIdx ends at the same
                        // place either way.
                        str_num_get(app, menustr, app.str_num_idx, ")");
                    }

                    strPutIdx = app.str_num_idx - 1;
                    break;

                case 'J':
                case 'R':
                    // Stores a jump request once per msg_jmp_flg. The kind is 3 when the argument
                    // starts with a quote, 2 for R and 1 for J. '%R(2,10,5,1,30)' asks for label
                    // 30 on map 2 at 10,5 with facing 1. The short form uses the current map and
                    // -1 for position and facing.
                    setCod = tst[strPutIdx];
                    if (setCod == '(') { // ( があったら
                        app.str_num_idx = strPutIdx + 1;
                        p = menustr[app.str_num_idx];
                        j3 = app.scr_hensu[299];
                        flg_pron = false;
                        if (p == '\'') {
                            flg_pron = true;
                        }


                        j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        draw_num = noask = next_put = -1;

                        if (app.str_end_cod == ',') {
                            j3 = j2;

                            draw_num = str_num_get(app, menustr, app.str_num_idx, ",)");
                            noask = str_num_get(app, menustr, app.str_num_idx, ",)");
                            next_put = str_num_get(app, menustr, app.str_num_idx, ",)");
                            j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        }

                        strPutIdx = app.str_num_idx - 1;

                        if (put_cnt >= 65534 && app.msg_jmp_flg == 0) {
                            if (flg_pron == true) {
                                app.msg_jmp_flg = 3;
                            } else if (menuCod == 'R') {
                                app.msg_jmp_flg = 2;
                            } else {
                                app.msg_jmp_flg = 1;
                            }
                            app.msg_jmp_lavel = j2;
                            app.msg_jmp_map = j3;
                            app.msg_jmp_x = draw_num;
                            app.msg_jmp_y = noask;
                            app.msg_jmp_muki = next_put;
                        }
                    }
                    break;

                case 'c': // キャラ情報更新

                    // Runs a list of named commands. Every command is parsed on every pass, so the
                    // index always ends after ')', but only effects passes act on them. Many of
                    // the commands keep a done flag such as scr_yad_flg or mes_clear_save_flg, so
                    // a repeated pass does not redo them.
                    app.str_num_idx = strPutIdx + 1;
                    app.str_end_cod = '\0';
                    while (app.str_end_cod != ')') {
                        // メッセージから命令を取得
                        msg_cmd_get(app, menustr, app.str_num_idx, ",)");

                        if (put_cnt >= 65534) {
                            if (app.msg_num_cnt > 0) {
                                // Party slots are scr_hensu 269 to 274, holding character numbers,
                                // with -1 for an empty slot. With one number, every party member
                                // gets its 394/1115 pair set from chr_para_get parameter 8, 410
                                // set to the sum of 418, 554 and 730, and 864 cleared; a first
                                // number of 1 also clears 1037. With more numbers only the listed
                                // characters are handled, and 1037 is always cleared.
                                if (app.msg_cmd_str == "YAD") {
                                    if (app.scr_yad_flg == 0) {
                                        if (app.msg_num_cnt == 1) {
                                            for (i = 0; i < 6; i++) {
                                                j = app.scr_hensu[269 + i];
                                                if (j >= 0) {
                                                    sint_set2(app, app.scr_hensu, 394 + j, 1115 + j, chr_para_get(app, j, 8));
                                                    app.scr_hensu[410 + j] = (short)(app.scr_hensu[418 + j] + app.scr_hensu[554 + j] + app.scr_hensu[730 + j]);

                                                    app.scr_hensu[864 + j] = 0;

                                                    if (app.msg_num[0] == 1) {
                                                        app.scr_hensu[1037 + j] = 0;
                                                    }
                                                }
                                            }
                                        } else {
                                            for (j2 = 1; j2 < app.msg_num_cnt; j2++) {
                                                for (i = 0; i < 6; i++) {
                                                    j = app.scr_hensu[269 + i];
                                                    if (j >= 0 && j == app.msg_num[j2]) {
                                                        sint_set2(app, app.scr_hensu, 394 + j, 1115 + j, chr_para_get(app, j, 8));
                                                        app.scr_hensu[410 + j] = (short)(app.scr_hensu[418 + j] + app.scr_hensu[554 + j] + app.scr_hensu[730 + j]);

                                                        app.scr_hensu[864 + j] = 0;
                                                        app.scr_hensu[1037 + j] = 0;
                                                    }
                                                }
                                            }
                                        }
                                        app.scr_yad_flg = 1;
                                    }
                                } else if (app.msg_cmd_str == "COF") {
                                    // Removes a character: later slots shift left and the last
                                    // slot becomes -1, so [3,5,1,-1,-1,-1] without 5 gives
                                    // [3,1,-1,-1,-1,-1]. It then counts, among the first four
                                    // filled slots, those whose 394/1115 pair is 0 or less. If
                                    // every one counted is, the first slot's pair is set to 1.
                                    for (i = 0; i < 6; i++) {
                                        if (app.scr_hensu[269 + i] == app.msg_num[0]) {
                                            break;
                                        }
                                    }
                                    if (i < 6) {
                                        for (j = i; j < 5; j++) {
                                            app.scr_hensu[269 + j] = app.scr_hensu[269 + j + 1];
                                        }
                                        app.scr_hensu[269 + j] = -1;

                                        j2 = 0;
                                        for (i = 0; i < 4; i++) {
                                            if (app.scr_hensu[269 + i] < 0) {
                                                break;
                                            }
                                            if (sint_get2(app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i]) <= 0) {
                                                j2++;
                                            }
                                        }
                                        if (i == j2) {
                                            sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269], 1115 + app.scr_hensu[269], 1);
                                        }
                                    }
                                } else if (app.msg_cmd_str == "CON") {
                                    // Adds a character to the first empty slot. Nothing is added
                                    // if the character is already in the party (i is forced to 6)
                                    // or all six slots are full. Then each of its entries at 514,
                                    // 522 and 530 that is not negative and held more than 99 times
                                    // goes through item_chk in mode 0.
                                    for (i = 0; i < 6; i++) {
                                        if (app.scr_hensu[269 + i] == app.msg_num[0]) {
                                            i = 6;
                                            break;
                                        }
                                        if (app.scr_hensu[269 + i] < 0) {
                                            break;
                                        }
                                    }
                                    if (i < 6) {
                                        int[] tmp = { 514, 522, 530 };
                                        app.scr_hensu[269 + i] = (short)app.msg_num[0];
                                        for (i = 0; i < 3; i++) {
                                            if (app.scr_hensu[tmp[i] + app.msg_num[0]] >= 0 &&
                                                get_have_item_num(app, app.scr_hensu[tmp[i] + app.msg_num[0]], 0) > 99) {
                                                item_chk(app, app.scr_hensu[tmp[i] + app.msg_num[0]], 0);
                                            }
                                        }
                                    }
                                } else if (app.msg_cmd_str == "PSAV") { // 四人目以降　登録・解除
                                    // 0 copies the six slots to scr_flg from KEY_DIR_27, each
                                    // member's scr_hensu[538 + character] to scr_flg from
                                    // KEY_DIR_ASTER, and 1000 into 1072. 1 copies all of them
                                    // back. The scr_flg copies are sbyte, so values outside
                                    // -128..127 are not kept intact.
                                    if (app.msg_num[0] == 0) { // 退避
                                        for (i = 0; i < 6; i++) {
                                            app.scr_flg[KEY_DIR_27 + i] = (sbyte)app.scr_hensu[269 + i];
                                            if (app.scr_hensu[269 + i] >= 0) {
                                                app.scr_flg[KEY_DIR_ASTER + i] = (sbyte)(app.scr_hensu[538 + (app.scr_hensu[269 + i])]);
                                            }
                                        }
                                        app.scr_hensu[1072] = app.scr_hensu[1000];
                                    } else if (app.msg_num[0] == 1) { // セット
                                        for (i = 0; i < 6; i++) {
                                            app.scr_hensu[269 + i] = app.scr_flg[KEY_DIR_27 + i];
                                            if (app.scr_hensu[269 + i] >= 0) {
                                                app.scr_hensu[538 + (app.scr_hensu[269 + i])] = app.scr_flg[KEY_DIR_ASTER + i];
                                            }
                                        }
                                        app.scr_hensu[1000] = app.scr_hensu[1072];
                                    }
                                } else if (app.msg_cmd_str == "CSET") { // 主人公画像再設定
                                    // Below 8 the player picture comes from that character;
                                    // otherwise it comes from the first party slot.
                                    if (app.msg_num[0] < 8) {
                                        app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);
                                    } else {
                                        app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                                    }
                                } else if (app.msg_cmd_str == "VLOCK") { // 画面固定
                                    // Acts only when the lock flag differs from the argument, and
                                    // then toggles it. Locking copies scr_x and scr_y into the
                                    // view and the view target so the view stays where it is.
                                    if (app.scr_flg[KEY_DIR_SC_DN] != (sbyte)app.msg_num[0]) {
                                        if (app.scr_flg[KEY_DIR_SC_DN] == 0) {
                                            app.scr_flg[KEY_DIR_SC_DN] = 1;
                                            app.view_x = app.view_object_x = app.scr_x;
                                            app.view_y = app.view_object_y = app.scr_y;
                                        } else {
                                            app.scr_flg[KEY_DIR_SC_DN] = 0;
                                        }
                                    }
                                } else if (app.msg_cmd_str == "VCHAR") { // 視点人物切り替え
                                    // An optional second number picks the view slot, 0 by default.
                                    // When the slot shows another character, the map stops at that
                                    // character and the scroll base is recomputed. The scroll
                                    // position is saved into the slot's v2 fields, and the v2 stop
                                    // bounds are reset to the current scroll limits.
                                    j2 = 0;
                                    if (app.msg_num_cnt >= 2) {
                                        j2 = app.msg_num[1];
                                    }
                                    if (app.scr_hensu[291 + j2] != (short)app.msg_num[0]) {
                                        j = app.msg_num[0];

                                        map_stop_set(app, app.gchr_x[j], app.gchr_y[j]);
                                        scroll_base_pos_get(app, app.gchr_x[j], app.gchr_y[j]);
                                        app.v2_scr_x[j2] = app.scr_x;
                                        app.v2_scr_y[j2] = app.scr_y;
                                        app.v2_mini_scr_x[j2] = app.mini_scr_x;
                                        app.v2_mini_scr_y[j2] = app.mini_scr_y;

                                        app.scr_hensu[291 + j2] = (short)j;
                                        v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                                    }
                                } else if (app.msg_cmd_str == "LSET") {
                                    // もし　上限が設定されていたら　セットするキャラの経験値を上限値に設定
                                    if (app.msg_num[0] < 8) {
                                        // Only for characters below 8. Mode 0 finds the highest
                                        // party value at 738 + character, starting from the
                                        // target's own value. If it is above the target's, the
                                        // target gets it plus msg_num[2], capped at 998; own 10,
                                        // party best 15 and extra 2 give 17. Mode 1 copies
                                        // character msg_num[2]'s value, and any other mode uses
                                        // msg_num[2] - 1. A value rejected as -1 changes nothing;
                                        // otherwise it is stored and lvup_dat_set runs with 2.
                                        j3 = app.msg_num[2];
                                        if (app.msg_num[1] == 0) {
                                            j2 = app.scr_hensu[738 + app.msg_num[0]];
                                            for (i = 0; i < 6; i++) {
                                                if (app.scr_hensu[269 + i] >= 0) {
                                                    if (j2 < app.scr_hensu[738 + app.scr_hensu[269 + i]]) {
                                                        j2 = app.scr_hensu[738 + app.scr_hensu[269 + i]];
                                                    }
                                                }
                                            }
                                            if (j2 > app.scr_hensu[738 + app.msg_num[0]]) {

                                                j3 = j2 + j3;
                                                if (j3 <= app.scr_hensu[738 + app.msg_num[0]]) {
                                                    j3 = -1;
                                                } else if (j3 >= 998) {
                                                    j3 = 998;
                                                }
                                            } else {
                                                j3 = -1;
                                            }

                                        } else if (app.msg_num[1] == 1) {
                                            j3 = app.scr_hensu[738 + j3];
                                            if (j3 < app.scr_hensu[738 + app.msg_num[0]]) {
                                                j3 = -1;
                                            }
                                        } else {
                                            j3--;
                                            if (j3 < app.scr_hensu[738 + app.msg_num[0]]) {
                                                j3 = -1;

                                            }
                                        }


                                        if (j3 >= 0) {
                                            app.scr_hensu[738 + app.msg_num[0]] = (short)j3;
                                            lvup_dat_set(app, app.msg_num[0], 2);
                                        }
                                    }
                                } else if (app.msg_cmd_str == "YDPLT") { // 宿屋の背景プレート表示制御
                                    app.yad_plate_flg = (sbyte)app.msg_num[0];
                                } else if (app.msg_cmd_str == "MWIN") { // メッセージウィンドウ表示位置制御
                                    if (app.scr_msg_disp_up_flg != app.msg_num[0]) {
                                        app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
                                    }
                                } else if (app.msg_cmd_str == "MBIT") { // システム選択情報制御
                                    // MBIT and MBITCLR set or clear, through sint_bit_set, the bit
                                    // numbered by the argument in the field at scr_hensu 312.
                                    sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 1);
                                } else if (app.msg_cmd_str == "CLRSAV") { // クリアデータのコピー
                                    // Once per mes_clear_save_flg, copies the 2000 flags and 4000
                                    // variables into mem_flg and mem_hensu, then changes only the
                                    // copy. For characters 0 to 3, the 394/1115 pair becomes the
                                    // sum of the pairs at 402, 546 and 722, 410 becomes the sum of
                                    // 418, 554 and 730, and 864 is cleared. Fixed entries are then
                                    // reset.
                                    if (app.mes_clear_save_flg == 0) {
                                        for (i = 0; i < 2000; i++) {
                                            app.mem_flg[i] = app.scr_flg[i];
                                        }
                                        for (i = 0; i < 4000; i++) {
                                            app.mem_hensu[i] = app.scr_hensu[i];
                                        }

                                        for (i = 0; i < 4; i++) {
                                            sint_set2(app, app.mem_hensu, 394 + i, 1115 + i, sint_get2(app, app.mem_hensu, 402 + i, 1123 + i) + sint_get2(app, app.mem_hensu, 546 + i, 1131 + i)
                                                      + sint_get2(app, app.mem_hensu, 722 + i, 1139 + i));
                                            app.mem_hensu[410 + i] = (short)(app.mem_hensu[418 + i] + app.mem_hensu[554 + i] + app.mem_hensu[730 + i]);

                                            app.mem_hensu[864 + i] = 0;
                                        }

                                        app.mem_hensu[0x3] = 0; // 武器
                                        app.mem_hensu[0x0] = 0; // 材料アイテム
                                        app.mem_hensu[0x2] = 0; // 食材
                                        app.mem_flg[KEY_DIR_22] = 0; // 画面固定
                                        app.mem_hensu[10] = 200; // 背景位置
                                        app.mem_hensu[11] = 200; // 背景位置
                                        app.mem_hensu[0x7] = 1;
                                        app.mem_hensu[294] = 6000;
                                        app.mem_hensu[295] = 3780;
                                        app.mem_hensu[1110] = 1;//RPTのオブジェクトの中心座標をキャラの中心とするよ
                                        app.mem_hensu[90] = 99;
                                        app.mes_clear_save_flg = 1;
                                    }
                                } else if (app.msg_cmd_str == "TKSAV") { // 引き継ぎデータのコピー
                                    // Same copy as CLRSAV, without the per-character sums and with
                                    // other values for 294, 295 and 1110. Both share
                                    // mes_clear_save_flg, so only the first of them acts while
                                    // that flag is set.
                                    if (app.mes_clear_save_flg == 0) {
                                        for (i = 0; i < 2000; i++) {
                                            app.mem_flg[i] = app.scr_flg[i];
                                        }
                                        for (i = 0; i < 4000; i++) {
                                            app.mem_hensu[i] = app.scr_hensu[i];
                                        }

                                        app.mem_hensu[0x3 ] = 0;  // 武器
                                        app.mem_hensu[0x0 ] = 0;  // 材料アイテム
                                        app.mem_hensu[0x2 ] = 0;  // 食材
                                        app.mem_flg[KEY_DIR_22] = 0; // 画面固定
                                        app.mem_hensu[10] = 200; // 背景位置
                                        app.mem_hensu[11] = 200; // 背景位置
                                        app.mem_hensu[0x7 ] = 1;  // 全ステージ表示
                                        app.mem_hensu[294] = 1620;
                                        app.mem_hensu[295] = 1380;
                                        app.mem_hensu[1110] = 0;//RPTの座標はマップ左上ね
                                        app.mes_clear_save_flg = 1;
                                    }
                                } else if (app.msg_cmd_str == "SKLSET") { // スキルセット
                                    // Turns on bit msg_num[1]+1 of character msg_num[0]'s skill
                                    // field at 602 + character * KEY_DIR_1, the same bit that
                                    // SKLCHK in the IF command tests.
                                    if (sint_bit_get(app, app.scr_hensu, 602 + app.msg_num[0] * KEY_DIR_1, KEY_DIR_1, app.msg_num[1] + 1) == 0) {
                                        sint_bit_set(app, app.scr_hensu, 602 + app.msg_num[0] * KEY_DIR_1, KEY_DIR_1, app.msg_num[1] + 1, 1); // 1ビット　設定
                                    }
                                } else if (app.msg_cmd_str == "EQU_SET") { // 補助画面での装備制御
                                    // Kinds 1, 2 and 3 map to equipment slots 0, 1 and 2 and to
                                    // item groups 1 to 3; kind 9 uses slot 3 with group 3. Any
                                    // other kind does nothing. For an item of 9999, item_soubi
                                    // gets 9999 and -1 in place of an item number. Otherwise the
                                    // item is item_base_tbl[kind] plus the number, so kind 1 item
                                    // 5 is item 120.
                                    j2 = app.msg_num[0]; // 装備する対象キャラ指定
                                    if (j2 < 8) {
                                        j3 = app.msg_num[2]; // アイテム指定
                                        next_put = app.msg_num[1];
                                        top = -1;
                                        if (next_put == 1) { // 武器
                                            top = 0;
                                        } else if (next_put == 2) { // 防具
                                            top = 1;
                                        } else if (next_put == 3) { // 飾り
                                            top = 2;
                                        } else if (next_put == 9) { // 外し
                                            top = 3;
                                            next_put = 3;
                                        }
                                        if (top != -1) {
                                            if (j3 != 9999) {
                                                j3 = item_base_tbl[next_put] + app.msg_num[2];
                                                item_soubi(app, top, -1, j2, j3, 0);
                                            } else {
                                                item_soubi(app, top, j3, j2, -1, 0);
                                            }
                                        }
                                    }
                                } else if (app.msg_cmd_str == "MSG_UP") {
                                    app.scr_msg_up_flg = 1;
                                } else if (app.msg_cmd_str == "JIN_SET") { // 陣形変更サブルーチン
                                    jinkei_set(app, app.msg_num[0]);
                                } else if (app.msg_cmd_str == "HALF") { // 画面を暗くするよん
                                    // Acts when the dim level changes, or when a nonzero level
                                    // comes with a different value for scr_hensu 262 or a
                                    // different alpha. The alpha kept in
                                    // scr_flg[USER_KEY_BUTTON_MAX] is clamped to 0..100.
                                    if (app.scr_flg[KEY_DIR_MAX] != app.msg_num[0] ||
                                        (app.msg_num_cnt >= 2 && app.msg_num[0] >= 1 &&
                                         (sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0 ||
                                          (app.scr_flg[USER_KEY_BUTTON_MAX] != app.msg_num[2]))) ||
                                        (app.msg_num[0] >= 1 && sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0)) {
                                        app.data_FlgHalfDrawAlphaWait = 0;
                                        app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
                                        if (app.scr_flg[KEY_DIR_MAX] != 0) {
                                            sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
                                            if (app.msg_num_cnt > 2) {
                                                app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.msg_num[2];
                                                if (app.scr_flg[USER_KEY_BUTTON_MAX] < 0) {
                                                    app.scr_flg[USER_KEY_BUTTON_MAX] = 0;
                                                } else if (app.scr_flg[USER_KEY_BUTTON_MAX] > 100) {
                                                    app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
                                                }

                                                app.data_FlgHalfDrawAlphaObj = app.scr_flg[USER_KEY_BUTTON_MAX];

                                                // With five numbers, the alpha fades from the given
                                                // start to msg_num[3] over msg_num[4] steps, in
                                                // fixed point shifted by KEY_DIR_SC_UP. In unshifted
                                                // units, 80 to 20 over 30 steps adds -2 per step. A
                                                // step count of 0 or less leaves the whole
                                                // difference in data_FlgHalfDrawAlphaAdd, with the
                                                // wait at 0.
                                                if (app.msg_num_cnt > 4) {
                                                    app.data_FlgHalfDrawAlphaWork = (app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP);
                                                    app.data_FlgHalfDrawAlphaObj = app.msg_num[3];
                                                    if (app.data_FlgHalfDrawAlphaObj < 0) {
                                                        app.data_FlgHalfDrawAlphaObj = 0;
                                                    } else if (app.data_FlgHalfDrawAlphaObj > 100) {
                                                        app.data_FlgHalfDrawAlphaObj = 100;
                                                    }

                                                    app.data_FlgHalfDrawAlphaAdd = ((app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP) - app.data_FlgHalfDrawAlphaWork);
                                                    app.data_FlgHalfDrawAlphaWait = app.msg_num[4];
                                                    if (app.data_FlgHalfDrawAlphaWait > 0) {
                                                        app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
                                                    } else {
                                                        app.data_FlgHalfDrawAlphaWait = 0;
                                                    }
                                                }
                                            } else if (app.scr_flg[KEY_DIR_MAX] == 1) {
                                                app.scr_flg[USER_KEY_BUTTON_MAX] = KEY_DIR_ANA_ALL;
                                            } else {
                                                app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
                                            }
                                        } else if (app.msg_num_cnt > 1) {
                                            app.data_FlgHalfDrawAlphaWait = app.msg_num[1];
                                            if (app.data_FlgHalfDrawAlphaWait > 0) {
                                                app.data_FlgHalfDrawAlphaWork = ((app.scr_flg[USER_KEY_BUTTON_MAX]) & 255) << KEY_DIR_SC_UP;
                                                app.data_FlgHalfDrawAlphaObj = 0;
                                                app.data_FlgHalfDrawAlphaAdd = (0 - app.data_FlgHalfDrawAlphaWork) / app.data_FlgHalfDrawAlphaWait;
                                                app.scr_flg[KEY_DIR_MAX] = 1;
                                            } else {
                                                app.data_FlgHalfDrawAlphaWait = 0;
                                            }
                                        }
                                    }
                                } else if (app.msg_cmd_str == "WIN_PUT") { // １行メッセージ用サブルーチン
                                    if (app.scr_msg_win_put_flg != app.msg_num[0]) {
                                        app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
                                    }
                                } else if (app.msg_cmd_str == "SH_MSG") { // ショップ用メッセージサブルーチン
                                    // A nonzero shop flag sets not_flip_cnt to 2 when it changes.
                                    // While the flag is nonzero, every pass also sets
                                    // scr_msg_put_cnt to its maximum.
                                    if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0]) {
                                        app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
                                        if (app.scr_msg_shop_msg_flg != 0) {
                                            app.not_flip_cnt = 2; // フリップしていないかもしれないので念のため
                                        }
                                    }

                                    if (app.scr_msg_shop_msg_flg != 0) {
                                        app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                    }
                                } else if (app.msg_cmd_str == "ENC_LOK") { // エンカウントON/OFF
                                    // ENC_LOK, TRE_LOK and ESCNUM only store their argument in
                                    // scr_hensu 1088, 1089 and 268. The value in 268 is what the
                                    // teleport command matches in its escape table.
                                    if (app.scr_hensu[1088] != app.msg_num[0]) {
                                        app.scr_hensu[1088] = (short)app.msg_num[0];
                                    }
                                } else if (app.msg_cmd_str == "TRE_LOK") { // 宝箱ON/OFF
                                    if (app.scr_hensu[1089] != app.msg_num[0]) {
                                        app.scr_hensu[1089] = (short)app.msg_num[0];
                                    }
                                } else if (app.msg_cmd_str == "ESCNUM") { // 宿屋帰還マップの管理
                                    if (app.scr_hensu[268] != app.msg_num[0]) {
                                        app.scr_hensu[268] = (short)app.msg_num[0];
                                    }
                                } else if (app.msg_cmd_str == "B_OFF") { // 乗り物終了
                                    // Acts only while riding. Each ride kind (1, 2, anything else)
                                    // stores the player's position and a facing in its own fields
                                    // and records them with world_flg_ride_map_set and
                                    // world_ride_pos_set, using vehicle slots 0, 1 and 2. The ride
                                    // flag is then cleared and the player picture is reset from
                                    // the first party slot. Kinds 1 and 2 use the player's facing;
                                    // the last kind always stores 2.
                                    if (app.scr_flg[KEY_DIR_23] != 0) {
                                        switch (app.scr_flg[KEY_DIR_23]) {
                                        case 1:
                                            app.scr_flg[KEY_SENSOR_INIT] = 1;   // 乗ってる情報
                                            app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx]; // 降りたときの向き

                                            app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                            app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                            world_flg_ride_map_set(app, 1, 1);
                                            world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
                                            world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
                                            world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
                                            break;
                                        case 2:
                                            app.air_ship_ofy = 0;
                                            app.scr_flg[58] = 1;   // 乗ってる情報
                                            app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx]; // 降りたときの向き

                                            app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                                            app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
                                            world_flg_ride_map_set(app, 2, 1);
                                            world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
                                            world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
                                            world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
                                            break;
                                        default:
                                            app.scr_flg[65] = 1;   // 乗ってる情報
                                            app.scr_flg[KEY_DIR_17] = 2; // 降りたときの向き

                                            app.scr_hensu[95] = app.gchr_x[app.plyIdx];
                                            app.scr_hensu[96] = app.gchr_y[app.plyIdx];
                                            world_flg_ride_map_set(app, 3, 1);
                                            world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
                                            world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
                                            world_ride_pos_set(app, 2, 2, app.scr_flg[KEY_DIR_17]);
                                            break;
                                        }
                                        app.scr_flg[KEY_DIR_23] = 0;

                                        app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]); // 表示キャラ
                                        app.chrMakChk = true;
                                    }
                                } else if (app.msg_cmd_str == "FUKI") { // 吹き出し位置指定
                                    // Guarded per occurrence by mes_fuki_bit. Character numbers of
                                    // 200 and above are ignored but still use up their guard bit.
                                    if ((app.mes_fuki_bit & (1 << (app.mes_fuki_cnt))) == 0) {
                                        j2 = app.msg_num[0];
                                        if (j2 < 200) {
                                            app.gchr_fuk[j2] = (sbyte)app.msg_num[1];
                                            app.gchr_fuk_mode[j2] = (sbyte)app.msg_num[2];
                                            app.gchr_fuk_move_cnt[j2] = KEY_DIR_SC_UP;
                                        }
                                        app.mes_fuki_bit |= (1 << (app.mes_fuki_cnt & KEY_DIR_17));
                                        app.mes_fuki_cnt++;
                                    }
                                } else if (app.msg_cmd_str == "MCKL") { // B系イベントでMCが動くやつの後始末
                                    // Acts only for a character with an active movement. The
                                    // pending after-move event is dropped if it belongs to this
                                    // character, the movement is killed, and the target x and y
                                    // are snapped to where the character stands. z is reset when
                                    // gchr_old_z is nonzero.
                                    if (app.move_chr_cnt > 0 && move_chr_chk(app, app.msg_num[0]) != -1) {
                                        if (app.move_aft_eve == app.msg_num[0]) {
                                            app.move_aft_eve = -1;
                                        }
                                        move_chr_kill(app, app.msg_num[0]);

                                        if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]]) {
                                            app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
                                        }
                                        if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]]) {
                                            app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
                                        }
                                        if (app.gchr_old_z[app.msg_num[0]] != 0) {
                                            app.gchr_old_z[app.msg_num[0]] = 0;
                                            app.gchr_z[app.msg_num[0]] = 0;
                                            app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
                                        }
                                    }
                                } else if (app.msg_cmd_str == "MYCS") { // キャラ登録
                                    if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1) {
                                        mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
                                    }
                                } else if (app.msg_cmd_str == "MYCC") { // キャラ解除
                                    if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1) {
                                        mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
                                    }
                                } else if (app.msg_cmd_str == "MSG_F_POS") { // 吹き出し情報取得
                                    // An x above 240 sets the bubble cancel flag; 240 and below
                                    // clear the flag and store the x.
                                    if (app.msg_num[0] > 240) {
                                        app.scr_msg_fuki_cancel_flg = 1;
                                    } else {
                                        app.scr_msg_fuki_cancel_flg = 0;
                                        app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
                                    }
                                } else if (app.msg_cmd_str == "PTRST") { // キャラ　パターン合わせ
                                    // Gives the first character the second one's pattern counter,
                                    // so both hold the same value from here on.
                                    app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
                                } else if (app.msg_cmd_str == "ICH") { // キャラ画像変更
                                    if (app.gchr_image_num[app.msg_num[0]] != app.msg_num[1]) {
                                        app.gchr_image_num[app.msg_num[0]] = (sbyte)app.msg_num[1];
                                    }
                                } else if (app.msg_cmd_str == "KP_ADD") { // 課金ポイント
                                    // Added once per mes_kakin_point_flg and capped at 99999, then
                                    // saved with data_idx_save_short and passed on through
                                    // kakin_point_update.
                                    if (app.mes_kakin_point_flg == 0) {
                                        sint_add(app, app.kakin_hensu, 0, app.msg_num[0]);
                                        if (sint_get(app, app.kakin_hensu, 0) >= 99999) {
                                            sint_set(app, app.kakin_hensu, 0, 99999);
                                        }
                                        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                                        kakin_point_update(app);
                                        app.mes_kakin_point_flg = 1;
                                    }
                                } else if (app.msg_cmd_str == "FRND" || app.msg_cmd_str == "HRND") { // ランダム代入
                                    // Passes 0 for FRND and -1 for HRND, plus three numbers, and
                                    // is guarded per occurrence. A nonzero fourth number also
                                    // raises chrMakChk.
                                    if ((app.mes_flg_hen_rnd_bit & (1 << (app.mes_flg_hen_rnd_cnt))) == 0) {
                                        flg_hen_rnd_set(app, app.msg_cmd_str == "FRND" ? 0 : -1, app.msg_num[0], app.msg_num[1], app.msg_num[2]);
                                        if (app.msg_num[3] != 0) {
                                            app.chrMakChk = true;
                                        }
                                        app.mes_flg_hen_rnd_bit |= (1 << (app.mes_flg_hen_rnd_cnt & KEY_DIR_17));
                                        app.mes_flg_hen_rnd_cnt++;
                                    }
                                } else if (app.msg_cmd_str == "ENC_RESET") { //　エンカウントリセット
                                    if (app.encounter_init_flg == 0) {
                                        app.encounter_init_flg = 1;
                                    }
                                } else if (app.msg_cmd_str == "MBITCLR") { // システム選択情報制御
                                    sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 0);
                                } else if (app.msg_cmd_str == "SAVPOS") { // 座標保存
                                    // Saves the player's position and facing in scr_hensu 265 to
                                    // 267. The 'e' command uses them in place of -1 coordinates,
                                    // and the teleport command uses them to send the player back.
                                    app.scr_hensu[265] = app.gchr_x[app.plyIdx];
                                    app.scr_hensu[266] = app.gchr_y[app.plyIdx];
                                    app.scr_hensu[267] = app.gchr_muki[app.plyIdx];
                                } else if (app.msg_cmd_str == "MAPOBJCLR") { // マップオブジェクト初期化
                                    map_top_obj_init(app);
                                } else if (app.msg_cmd_str == "SETRETURNPOS") { // 帰還場所
                                    // Stores the current map, x and y times 60 (4 gives 240), the
                                    // third number as given, and scr_hensu[260], in 2874 to 2878.
                                    app.scr_hensu[2874] = app.scr_hensu[299];
                                    app.scr_hensu[2875] = (short)(app.msg_num[0] * 60);
                                    app.scr_hensu[2876] = (short)(app.msg_num[1] * 60);
                                    app.scr_hensu[2877] = (short)app.msg_num[2];
                                    app.scr_hensu[2878] = app.scr_hensu[260];
                                } else if (app.msg_cmd_str == "POSTRECEIVE") { // アイテム受け取り
                                    if (app.scr_hensu[2880] > 0) {
                                        post_item_receive(app);
                                    }
                                }
                            }
                        }
                    }
                    // The index is left on the last character read, so the loop step moves past
                    // ')'.
                    strPutIdx = app.str_num_idx - 1;

                    break;

                case 'V': // 振動 バイブ
                    // '%VNN' reads two digits and consumes two characters; the vibration starts
                    // once per mes_vib_flg.
                    if (put_cnt >= 65534) {
                        next_put = int.Parse(menustr.Substring(strPutIdx, 2));
                        if (app.mes_vib_flg == 0) {
                            vib_time_set(app, next_put);
                            app.mes_vib_flg = 1;
                        }
                    }
                    strPutIdx += 1;
                    break;

                case 'X': // 背景移動 backgroundmove
                    // The digit picks the layout, and the character after it may open a '(' list,
                    // read from two places further on. 0 builds two layers, maps 0 and 1 unless
                    // given, each half the screen width in tiles rounded up: width 960 gives 16
                    // tiles and (16+1)/2 = 8, and height 540 gives 9 rows. Any other digit builds
                    // one full-width layer from map j, 0 by default.
                    i = int.Parse(menustr.Substring(strPutIdx, 1));
                    setCod = tst[strPutIdx + 1];

                    if (i == 0) {
                        int[] no = new int[2];
                        no[0] = 0;
                        no[1] = 1;
                        if (setCod == '(') { // ( があったら
                            app.str_num_idx = strPutIdx + 2;
                            no[0] = str_num_get(app, menustr, app.str_num_idx, ",)");
                            no[1] = str_num_get(app, menustr, app.str_num_idx, ",)");
                            strPutIdx = app.str_num_idx - 1;
                        }

                        // 一致してない場合 リセット
                        if (app.scr_hensu[290] == 0 ||
                            app.scr_hensu[291] != no[0] ||
                            app.scr_hensu[292] != no[1]) {
                            v2_scr_cnt_set(app, 1);
                            v2_scr_data_set(app, (0), no[0], 0, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
                            v2_scr_data_set(app, (1), no[1],
                                            140,
                                            0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
                            char_view_change(app, no[0]);
                            char_view_change(app, no[1]);

                            app.scr_flg[KEY_DIR_SC_DN] = 0; // 画面固定 画面が動かなくなってしまうから
                            app.map_rewrite_flg = 1;
                        }
                    } else { // 指定マップ以下と
                        j = 0;
                        if (setCod == '(') { // ( があったら
                            app.str_num_idx = strPutIdx + 2;
                            j = str_num_get(app, menustr, app.str_num_idx, ",)");
                            strPutIdx = app.str_num_idx - 1;
                        }

                        if (app.scr_hensu[290] != 0 ||
                            app.scr_hensu[291] != j) {
                            v2_scr_cnt_set(app, 0);
                            v2_scr_data_set(app, 0, j,
                                            0,
                                            0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60));
                            char_view_change(app, j);
                            app.map_rewrite_flg = 1;
                        }
                    }

                    break;
                case 'e': // シェイク
                    effect_wait_flg = true;
                    // Any 'e' makes the method return 1. The list holds five numbers; -1 in the
                    // second or third is replaced by the position saved with SAVPOS.
                    setCod = tst[strPutIdx];

                    if (setCod == '(') { // ( があったら
                        app.str_num_idx = strPutIdx + 1;
                        next_put = str_num_get(app, menustr, app.str_num_idx, ",)");
                        i = str_num_get(app, menustr, app.str_num_idx, ",)");
                        j = str_num_get(app, menustr, app.str_num_idx, ",)");
                        j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        j3 = str_num_get(app, menustr, app.str_num_idx, ",)");

                        strPutIdx = app.str_num_idx - 1;

                        if (i == -1) {
                            i = app.scr_hensu[265];
                        }
                        if (j == -1) {
                            j = app.scr_hensu[266];
                        }

                        // Guarded per occurrence by tefe_set_flg. A first number of 9999 stops the
                        // effect locked in slot j3-1 and frees that slot. Otherwise a positive j3
                        // locks the current battle_efe_idx into slot j3-1.
                        if (put_cnt >= 65534 && (app.tefe_set_flg & (1 << (app.tefe_set_cnt))) == 0) {
                            if (next_put == 9999) { // 基本エフェクト消す
                                if (app.tefe_lock_tbl[j3 - 1] >= 0) {
                                    efe_kill(app.tefe_lock_tbl[j3 - 1]);
                                    shared_data.back_shake = 0;
                                    app.tefe_lock_tbl[j3 - 1] = -1;
                                    app.tefe_lock_cnt--;
                                }
                            } else if (j3 > 0) {
                                app.tefe_lock_tbl[j3 - 1] = app.battle_efe_idx;
                                app.tefe_lock_cnt++;
                            }
                            app.tefe_set_flg |= (1 << (app.tefe_set_cnt & KEY_DIR_17));
                            app.tefe_set_cnt++;
                        }
                    }
                    break;

                case 't': // テレポート
                    // Teleport list. The defaults are map 207 and the player's own tile and
                    // facing. An item starting with '0x' is read by str_num_get from the '0' and
                    // becomes the map. X and Y set tiles with a fraction, and R, U, L and D set
                    // facing 0 to 3. With str_num_dec 5 and str_num_car 10, X3 gives tile 3 and
                    // offset 30, so worpPosX is 3 * 60 + 30 = 210.
                    app.str_num_idx = strPutIdx + 1;
                    j2 = 207;
                    j3 = app.gchr_x[app.plyIdx] / 60;
                    j = app.gchr_y[app.plyIdx] / 60;
                    ofs_x = ofs_y = 0;
                    noask = app.gchr_muki[app.plyIdx];
                    app.str_end_cod = '\0';
                    while (app.str_end_cod != ')') {
                        app.str_end_cod = tst[app.str_num_idx];
                        app.str_num_idx++;

                        switch (app.str_end_cod) {
                        case '0':
                            setCod = tst[app.str_num_idx];
                            slot_num = str_num_get(app, menustr, app.str_num_idx - 1, ",)");
                            if (setCod == 'x') { // x を手に入れる
                                j2 = slot_num;
                            }
                            break;

                        case 'X':
                            j3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            ofs_x = app.str_num_dec * 60 / app.str_num_car;
                            break;

                        case 'Y':
                            j = str_num_get(app, menustr, app.str_num_idx, ",)");
                            ofs_y = app.str_num_dec * 60 / app.str_num_car;
                            break;

                        case 'R':
                            // A facing letter takes the next character as its terminator, so a ')'
                            // right after it ends the list.
                            noask = 0;
                            app.str_end_cod = tst[app.str_num_idx];
                            app.str_num_idx++;
                            break;

                        case 'U':
                            noask = 1;
                            app.str_end_cod = tst[app.str_num_idx];
                            app.str_num_idx++;
                            break;

                        case 'L':
                            noask = 2;
                            app.str_end_cod = tst[app.str_num_idx];
                            app.str_num_idx++;
                            break;

                        case 'D':
                            noask = 3;
                            app.str_end_cod = tst[app.str_num_idx];
                            app.str_num_idx++;
                            break;
                        }
                    }

                    strPutIdx = app.str_num_idx - 1;

                    // Starts at most once per mes_worp_flg. The plain request is written first and
                    // is then overridden by the special cases below.
                    if (put_cnt >= 65534 && app.mes_worp_flg == 0) {
                        // ここでテレポート開始だよん

                        app.worpPosX = (j3 * 60) + ofs_x;
                        app.worpPosY = (j * 60) + ofs_y;
                        app.worpMuki = (sbyte)noask;

                        app.worpMap = j2;
                        app.worpFlg = 2;


                        app.mes_worp_flg = 1;

                        // Escape mode takes the destination from map_escape_tbl for area
                        // scr_hensu[260]. A first column of 9999 sends the lookup to
                        // map_escape_ex_tbl rows starting at column 1, with the row count in
                        // column 2. The row taken is the one whose map_escape_ex_idx_tbl entry
                        // plus 1 equals scr_hensu[268]; with no match the player stays put on the
                        // current map. Table maps are shifted left by 2 (map 5 becomes 20) and
                        // table positions are multiplied by 60.
                        if (app.scr_flg[KEY_DIR_ANA_ALL4] == 1) {
                            if (map_escape_tbl[app.scr_hensu[260]][0] == 9999) {
                                j = map_escape_tbl[app.scr_hensu[260]][1];
                                for (i = 0; i < map_escape_tbl[app.scr_hensu[260]][2]; i++) {
                                    if ((map_escape_ex_idx_tbl[j + i] + 1) == app.scr_hensu[268]) {
                                        break;
                                    }
                                }

                                if (i < map_escape_tbl[app.scr_hensu[260]][2]) {
                                    app.worpMap = map_escape_ex_tbl[j + i][0] << 2;
                                    app.worpPosX = map_escape_ex_tbl[j + i][1] * 60;
                                    app.worpPosY = map_escape_ex_tbl[j + i][2] * 60;
                                    if (map_escape_ex_tbl[j + i][3] >= 0) {
                                        app.scr_hensu[260] = map_escape_ex_tbl[j + i][3];
                                        // A nonnegative fourth column changes the area. Areas
                                        // above 2 and up to KEY_DIR_1 are also copied to scr_hensu
                                        // 1114.
                                        if (app.scr_hensu[260] <= KEY_DIR_1 &&
                                            app.scr_hensu[260] > 2) {
                                            app.scr_hensu[1114] = app.scr_hensu[260];
                                        }
                                    }
                                } else {
                                    app.worpPosX = app.gchr_x[app.plyIdx];
                                    app.worpPosY = app.gchr_y[app.plyIdx];
                                    app.worpMuki = app.gchr_muki[app.plyIdx];

                                    app.worpMap = app.scr_hensu[299] << 2;
                                }
                            } else {
                                app.worpMap = map_escape_tbl[app.scr_hensu[260]][0] << 2;
                                app.worpPosX = map_escape_tbl[app.scr_hensu[260]][1] * 60;
                                app.worpPosY = map_escape_tbl[app.scr_hensu[260]][2] * 60;
                                if (map_escape_tbl[app.scr_hensu[260]][3] >= 0) {

                                    app.scr_hensu[260] = map_escape_tbl[app.scr_hensu[260]][3];
                                    if (app.scr_hensu[260] <= KEY_DIR_1 && app.scr_hensu[260] > 2) {
                                        app.scr_hensu[1114] = app.scr_hensu[260];
                                    }
                                }
                            }
                            app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
                        } else if (app.scr_hensu[299] >= KEY_DIR_20) {
                            if (app.scr_flg[100] != 2) {
                                randam_dun_start_set(app, 1);
                                if (app.scr_flg[100] == 0) {
                                    app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
                                    app.scr_flg[71] = 5;
                                }
                            } else {
                                app.scr_hensu[2887] = 0;
                            }
                        } else if (app.scr_flg[62] != 0) {
                            app.worpPosX = app.scr_hensu[265];
                            app.worpPosY = app.scr_hensu[266];
                            app.worpMuki = (sbyte)app.scr_hensu[267];
                            app.scr_flg[KEY_DIR_ANA_ALL4] = 3;
                        } else if (app.scr_flg[KEY_DIR_13] != 0) {
                            app.worpPosX = app.scr_hensu[265];
                            app.worpPosY = app.scr_hensu[266];
                            app.worpMuki = (sbyte)app.scr_hensu[267];
                            app.scr_flg[KEY_DIR_13] = 0;
                        }


                        // A scr_hensu[275] of 9999 skips the call; any other value is passed to
                        // flg_eve_sys_set.
                        if (app.scr_hensu[275] != 9999) {
                            flg_eve_sys_set(app, app.scr_hensu[275]);
                        }
                    }
                    break;

// キャラクター移動コマンド
                case 'm':
                    // Movement script '%mC(cmds)+(cmds)': C is the character and each parenthesis
                    // is one step. Steps are built in the wk_move arrays first and copied to the
                    // character's movement slot only on effects passes. Parsing therefore runs on
                    // every pass and always moves the index past the whole script.
                    int[] wk = new int[2];
                    int uChk, hChk, wChk, aChk;
                    uChk = hChk = wChk = aChk = 0;
                    app.str_num_idx = strPutIdx;
                    noask = 0;
                    top = 0;
                    slot_num = 0;
                    j3 = str_num_get(app, menustr, app.str_num_idx, "(");

                    if (j3 == 202) {
                        j3 = app.eve_chr_num; // 実行主は最後に常に設定しとく
                    }

                    flg_pron = true;
                    while (flg_pron) {
                        // Step 0 starts from the character's current state. 210 to 219 are battle
                        // members looked up through btl_narabi_idx_get, and 220 to 223 take index
                        // j3-220 directly, both at speed 8. 200 and 201 move the view from v2
                        // scroll slot 0 and also snap the view and view target there. Any other
                        // number uses the gchr position and base speed.
                        if (top == 0) {
                            if (210 <= j3 && j3 <= 223) {
                                if (j3 < 220) {
                                    noask = btl_narabi_idx_get(app, j3 - 210);
                                } else {
                                    noask = j3 - 220;
                                }
                                app.wk_move_pos_x[top] = app.btl_chr_cen_x[noask];
                                app.wk_move_pos_y[top] = app.btl_chr_cen_y[noask];
                                app.wk_move_spd[top] = 8;
                            }
                            else if (j3 == 200 || j3 == 201) {
                                app.wk_move_pos_x[top] = (short)app.v2_scr_x[0];
                                app.view_object_x = app.wk_move_pos_x[top];
                                app.view_x = app.wk_move_pos_x[top];
                                app.wk_move_pos_y[top] = (short)app.v2_scr_y[0];
                                app.view_object_y = app.wk_move_pos_y[top];
                                app.view_y = app.wk_move_pos_y[top];
                                app.wk_move_spd[top] = (short)(60 / cel_move_cnt);
                            } else {
                                app.wk_move_pos_x[top] = app.gchr_x[j3];
                                app.wk_move_pos_y[top] = app.gchr_y[j3];
                                app.wk_move_spd[top] = app.gchr_bas_spd[j3];
                            }
                        } else {
                            // Later steps start from the previous step's target and speed, so
                            // relative moves in a row add up.
                            app.wk_move_pos_x[top] = app.wk_move_pos_x[top - 1];
                            app.wk_move_pos_y[top] = app.wk_move_pos_y[top - 1];
                            app.wk_move_spd[top] = app.wk_move_spd[top - 1];

                        }
                        // Every other step field is reset. Facing 127, alpha -1, blend -1 and
                        // sound 99 are the values kept when a step names none of these.
                        app.wk_move_muki[top] = 127;
                        app.wk_move_ang[top] = 0;
                        app.wk_move_wait[top] = 0;
                        app.wk_move_jmp[top] = 0;
                        app.wk_move_flg_set[top] = app.wk_move_flg_clr[top] = 0;
                        app.wk_move_pyon_cnt[top] = 0;
                        app.wk_move_pyon_rot[top] = 0;
                        app.wk_move_pyon_rot_frame[top] = 0;
                        app.wk_move_draw_ofx[top] = 0;
                        app.wk_move_draw_ofy[top] = 0;
                        app.wk_move_ang_cnt[top] = 0;
                        app.wk_move_pru_cnt[top] = 0;
                        app.wk_move_efe_para[top][0] = 0;
                        app.wk_move_snd_para[top][0] = 99;
                        app.wk_move_alpha[top] = -1;
                        app.wk_move_alpha_time[top] = 0;
                        app.wk_move_blend_add[top] = -1;
                        app.wk_move_blend_add_cnt[top] = 0;
                        app.wk_move_blend_add_time[top] = 0;
                        app.wk_move_pos_z[top] = 0;
                        app.wk_move_zspd[top] = 1;

                        for (j = 0; j < 1; j++) {
                            app.wk_move_fset_para[top][j][0] = -1;
                            app.wk_move_hset_para[top][j][0] = -1;
                        }

                        for (j = 0; j < 2; j++) {
                            wk[j] = 0;
                        }

                        for (j = 0; j < 1; j++) {
                            app.wk_move_cmd_para[top][j][0] = 0;
                        }
                        wChk = 0;


                        app.wk_move_ptn_num[top] = -1;

                        // A PC in the previous step asks for one more step. The new step starts at
                        // 0,0 with the jump flag set. Since str_end_cod is not reset here, it
                        // reads further commands only if the PC was followed by a comma.
                        if (slot_num != 0) {
                            slot_num = 0;
                            app.wk_move_pos_x[top] = 0;
                            app.wk_move_pos_y[top] = 0;
                            app.wk_move_jmp[top] = 1;
                        } else {
                            app.str_end_cod = '\0'; // ) が来たときのために
                        }

                        // Each command letter is read and its arguments consumed; the step ends
                        // when a terminator read is ')'.
                        while (app.str_end_cod != ')') {
                            setCod = tst[app.str_num_idx];
                            app.str_num_idx++;
                            switch (setCod) { // コマンドごとに引数を取得
                            // V places the step against the visible screen. VR n puts x n tiles
                            // past the right edge (scr_x + scr_put_dot_size_x + n*60), VL n tiles
                            // before scr_x - 60, and VU and VD work the same way vertically, each
                            // with the fraction added.
                            case 'V': // 指定キャラからの経過座標
                                setCod = tst[app.str_num_idx];
                                app.str_num_idx++;
                                j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                switch (setCod) {
                                case 'R':
                                    app.wk_move_pos_x[top] = (short)(app.scr_x + app.scr_put_dot_size_x);
                                    app.wk_move_pos_x[top] += (short)(j2 * 60);
                                    app.wk_move_pos_x[top] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                case 'U':
                                    app.wk_move_pos_y[top] = (short)(app.scr_y - 60);
                                    app.wk_move_pos_y[top] -= (short)(j2 * 60);
                                    app.wk_move_pos_y[top] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                case 'L':
                                    app.wk_move_pos_x[top] = (short)(app.scr_x - 60);
                                    app.wk_move_pos_x[top] -= (short)(j2 * 60);
                                    app.wk_move_pos_x[top] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                case 'D':
                                    app.wk_move_pos_y[top] = (short)(app.scr_y + app.scr_put_dot_size_y);
                                    app.wk_move_pos_y[top] += (short)(j2 * 60);
                                    app.wk_move_pos_y[top] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                }
                                break;
                            // G sets the angle: U 0, R 1, D 2, L 3, or 4 to 7 with M in front. A
                            // number after the letter is kept as the angle count; otherwise the
                            // next character is taken as the terminator.
                            case 'G': // 向きを取得
                                setCod = tst[app.str_num_idx];
                                app.str_num_idx++;
                                switch (setCod) {
                                case 'R':
                                    app.wk_move_ang[top] = 1;
                                    break;
                                case 'U':
                                    app.wk_move_ang[top] = 0;
                                    break;
                                case 'L':
                                    app.wk_move_ang[top] = 3;
                                    break;
                                case 'D':
                                    app.wk_move_ang[top] = 2;
                                    break;

                                case 'M':
                                    setCod = tst[app.str_num_idx];
                                    app.str_num_idx++;
                                    switch (setCod) {
                                    case 'R':
                                        app.wk_move_ang[top] = 5;
                                        break;
                                    case 'U':
                                        app.wk_move_ang[top] = 4;
                                        break;
                                    case 'L':
                                        app.wk_move_ang[top] = 7;
                                        break;
                                    case 'D':
                                        app.wk_move_ang[top] = 6;
                                        break;
                                    }
                                    break;
                                }

                                if (tst[app.str_num_idx] != ',' && tst[app.str_num_idx] != ')') {
                                    app.wk_move_ang_cnt[top] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                } else {
                                    app.str_end_cod = tst[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;

                            // For battle characters the value is a raw coordinate; for others it
                            // is tiles times 60 plus the fraction. 255 means the battle centre or
                            // the player's position instead.
                            case 'X': // 絶対座標指定 移動先X座標
                                j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (210 <= j3 && j3 <= 223) {
                                    if (j2 != 255) {
                                        app.wk_move_pos_x[top] = (short)j2;
                                    } else {
                                        app.wk_move_pos_x[top] = app.btl_chr_cen_x[noask];
                                    }
                                } else if (j2 != 255) {
                                    app.wk_move_pos_x[top] = (short)(j2 * 60);
                                    app.wk_move_pos_x[top] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_pos_x[top] = app.gchr_x[app.plyIdx];
                                }
                                break;

                            case 'Y': // 絶対座標指定 移動先Y座標
                                j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (210 <= j3 && j3 <= 223) {
                                    if (j2 != 255) {
                                        app.wk_move_pos_y[top] = (short)j2;
                                    } else {
                                        app.wk_move_pos_y[top] = app.btl_chr_cen_y[noask];
                                    }
                                } else if (j2 != 255) {
                                    app.wk_move_pos_y[top] = (short)(j2 * 60);
                                    app.wk_move_pos_y[top] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_pos_y[top] = app.gchr_y[app.plyIdx];
                                }
                                break;

                            case 'S': // 移動速度
                                app.wk_move_spd[top] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            case 'W': // 待ち時間
                                app.wk_move_wait[top] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;

                            // R, U, L and D with a number move relative to the step's start,
                            // adding view_in_hosei_get's correction plus n tiles. Without a number
                            // they only set the walk facing R 0, U 1, L 2, D 3, which is not the
                            // same order as the G angles.
                            case 'R': // 右
                                if (tst[app.str_num_idx] != ',' && tst[app.str_num_idx] != ')') {
                                    app.wk_move_pos_x[top] += view_in_hosei_get(app, app.wk_move_pos_x[top], 0);
                                    j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_x[top] += (short)(j2 * 60);
                                    app.wk_move_pos_x[top] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[top] = 0;
                                    app.str_end_cod = tst[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;

                            case 'U': // 上
                                if (tst[app.str_num_idx] != ',' && tst[app.str_num_idx] != ')') {
                                    app.wk_move_pos_y[top] -= view_in_hosei_get(app, app.wk_move_pos_y[top], 1);
                                    j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_y[top] -= (short)(j2 * 60);
                                    app.wk_move_pos_y[top] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[top] = 1;
                                    app.str_end_cod = tst[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;

                            case 'L': // 左
                                if (tst[app.str_num_idx] != ',' && tst[app.str_num_idx] != ')') {
                                    app.wk_move_pos_x[top] -= view_in_hosei_get(app, app.wk_move_pos_x[top], 2);
                                    j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_x[top] -= (short)(j2 * 60);
                                    app.wk_move_pos_x[top] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[top] = 2;
                                    app.str_end_cod = tst[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;

                            case 'D': // 下
                                if (tst[app.str_num_idx] != ',' && tst[app.str_num_idx] != ')') {
                                    app.wk_move_pos_y[top] += view_in_hosei_get(app, app.wk_move_pos_y[top], 3);
                                    j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_y[top] += (short)(j2 * 60);
                                    app.wk_move_pos_y[top] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[top] = 3;
                                    app.str_end_cod = tst[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            // F takes its position from scr_hensu 1111 and 1112 and its facing
                            // from 316, then carries on as J: the jump flag is set, quick_save_flg
                            // becomes 2, and the next character is read as the terminator.
                            case 'F':
                                app.wk_move_pos_x[top] = app.scr_hensu[1111];
                                app.wk_move_pos_y[top] = app.scr_hensu[1112];
                                app.wk_move_muki[top] = (sbyte)app.scr_hensu[316];
                                goto case 'J';

                            case 'J': // ジャーンプ
                                app.wk_move_jmp[top] = 1;
                                app.str_end_cod = tst[app.str_num_idx];
                                app.str_num_idx++;

                                app.quick_save_flg = 2;
                                break;
                            case 'T': // タイマーを切り替える
                                // T, Q, C and H follow one rule: 1 puts their bit in
                                // wk_move_flg_set and any other number puts it in wk_move_flg_clr,
                                // so one step can turn some bits on and others off.
                                j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (j2 == 1) {
                                    app.wk_move_flg_set[top] |= SYS_KEY_BUTTON_ON;
                                } else {
                                    app.wk_move_flg_clr[top] |= SYS_KEY_BUTTON_ON;
                                }
                                break;
                            case 'P':
                                // PT sets a pattern number. PC moves to the player (PCN keeps the
                                // position) and asks for an extra step. PO moves to the player
                                // with a jump. PR sets wk_move_pru_cnt, and P followed by anything
                                // else sets wk_move_pyon_cnt.
                                setCod = tst[app.str_num_idx];
                                if (setCod == 'T') { // 特別なパターンを指定
                                    app.str_num_idx++;
                                    app.wk_move_ptn_num[top] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                } else if (setCod == 'C') { // 指定キャラまで移動
                                    slot_num = 1;
                                    if (tst[app.str_num_idx + 1] == 'N') {
                                        app.str_num_idx++;
                                    } else {
                                        app.wk_move_pos_x[top] = app.gchr_x[app.plyIdx];
                                        app.wk_move_pos_y[top] = app.gchr_y[app.plyIdx];
                                    }

                                    app.str_num_idx++;
                                    app.str_end_cod = tst[app.str_num_idx];
                                    app.str_num_idx++;
                                } else if (setCod == 'O') {
                                    app.wk_move_pos_x[top] = app.gchr_x[app.plyIdx];
                                    app.wk_move_pos_y[top] = app.gchr_y[app.plyIdx];
                                    app.wk_move_jmp[top] = 1;
                                    app.str_num_idx++;
                                    app.str_end_cod = tst[app.str_num_idx];
                                    app.str_num_idx++;
                                } else if (setCod == 'R') { // プルのサイクルを再指定
                                    app.str_num_idx++;
                                    app.wk_move_pru_cnt[top] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                } else { // プニョのサイクルを再指定
                                    app.wk_move_pyon_cnt[top] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                }
                                break;

                            case 'K': // 回転角度再指定
                                app.wk_move_pyon_rot[top] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;

                            case 'k':
                                app.wk_move_pyon_rot_frame[top] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;

                            case 'Q': // フリップオンオフ
                                j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (j2 == 1) {
                                    app.wk_move_flg_set[top] |= USER_KEY_BUTTON_MAX;
                                } else {
                                    app.wk_move_flg_clr[top] |= USER_KEY_BUTTON_MAX;
                                }
                                break;

                            case 'C': // センタリングオンオフ
                                j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (j2 == 1) {
                                    app.wk_move_flg_set[top] |= KEY_DIR_18;
                                } else {
                                    app.wk_move_flg_clr[top] |= KEY_DIR_18;
                                }
                                break;

                            case 'A': // 透明度指定
                                // AL sets alpha and AAN sets the blend amount, both clamped to
                                // 0..100. AS, AAC and AAS set times or counts and are clamped only
                                // from below, at 0.
                                setCod = tst[app.str_num_idx];
                                if (setCod == 'L') {
                                    app.str_num_idx++;
                                    j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    if (j2 > 100) {
                                        j2 = 100;
                                    } else if (j2 < 0) {
                                        j2 = 0;
                                    }

                                    app.wk_move_alpha[top] = (sbyte)j2;
                                } else if (setCod == 'S') { // スピード
                                    app.str_num_idx++;
                                    j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    if (j2 < 0) {
                                        j2 = 0;
                                    }
                                    app.wk_move_alpha_time[top] = (sbyte)j2;
                                } else if (setCod == 'A') { // ブレンド 実行
                                    app.str_num_idx++;
                                    setCod = tst[app.str_num_idx];
                                    if (setCod == 'N') {
                                        app.str_num_idx++;
                                        j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        if (j2 > 100) {
                                            j2 = 100;
                                        } else if (j2 < 0) {
                                            j2 = 0;
                                        }
                                        app.wk_move_blend_add[top] = (sbyte)j2;
                                    } else if (setCod == 'C') {
                                        app.str_num_idx++;
                                        j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        if (j2 < 0) {
                                            j2 = 0;
                                        }
                                        app.wk_move_blend_add_cnt[top] = (sbyte)j2;
                                    } else if (setCod == 'S') {
                                        app.str_num_idx++;
                                        j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        if (j2 < 0) {
                                            j2 = 0;
                                        }
                                        app.wk_move_blend_add_time[top] = (sbyte)j2;
                                    }
                                }
                                break;

                            case 'H':
                                j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (j2 == 1) {
                                    app.wk_move_flg_set[top] |= 0x40000000;
                                } else {
                                    app.wk_move_flg_clr[top] |= 0x40000000;
                                }
                                break;

                            case '*':
                                // '*M' splits one number into two sound fields, so 1203 gives 12
                                // and 3. '*D', '*U' and '*F' share counter wk[0] and '*H' uses
                                // wk[1], so each takes the next parameter slot. '*V' stores its
                                // letter code and number in wk_move_cmd_para.
                                setCod = tst[app.str_num_idx];
                                app.str_num_idx++;
                                switch (setCod) {
                                case 'E': // エフェクト パラメータは先頭二つ 再指定が五つ
                                    scr_eve_move_para_set(app, menustr, tst, setCod, top, 0, 5);
                                    break;
                                case 'M': // 音楽
                                    j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_snd_para[top][0] = (sbyte)(j2 / 100);
                                    app.wk_move_snd_para[top][1] = (sbyte)(j2 % 100);
                                    break;
                                case 'D': // 下向き歩行
                                case 'U': // 上向き歩行
                                    scr_eve_move_para_set(app, menustr, tst, setCod, top, wk[0], 1);
                                    wk[0]++;
                                    break;
                                case 'F': // キャラ強制再配置
                                    scr_eve_move_para_set(app, menustr, tst, setCod, top, wk[0], 2);
                                    wk[0]++;
                                    break;
                                case 'H':
                                    scr_eve_move_para_set(app, menustr, tst, setCod, top, wk[1], 2);
                                    wk[1]++;
                                    break;
                                case 'V': // よこづけ
                                    j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_cmd_para[top][wChk][0] = (short)setCod;
                                    app.wk_move_cmd_para[top][wChk][1] = (short)j2;
                                    wChk++;
                                    break;
                                }
                                break;
                            case 'O': // 表示オフセットX
                                app.wk_move_draw_ofx[top] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            case 'o': // 表示オフセットY
                                app.wk_move_draw_ofy[top] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            case 'z': // ツェット座標関係の
                                // za and zs are fixed point, shifted by KEY_DIR_SC_UP, with the
                                // fraction scaled the same way.
                                numStr = tst[app.str_num_idx].ToString();
                                app.str_num_idx++;
                                if (numStr == "a") { // zaxis
                                    app.wk_move_pos_z[top] = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_z[top] <<= KEY_DIR_SC_UP;
                                    app.wk_move_pos_z[top] += (app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car;
                                } else if (numStr == "s") { // zaxisspeed
                                    app.wk_move_zspd[top] = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_zspd[top] <<= KEY_DIR_SC_UP;
                                    app.wk_move_zspd[top] += (app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car;
                                }
                                break;
                            }
                        }

                        // Characters below 200 get a default speed of KEY_DIR_SC_UP when a step's
                        // target differs from where the character stands now and no speed was
                        // given.
                        if (j3 < 200) { // 主人公以外の場合は
                            if (app.wk_move_pos_x[top] != app.gchr_x[j3] || app.wk_move_pos_y[top] != app.gchr_y[j3]) {
                                if (app.wk_move_spd[top] == 0) {
                                    app.wk_move_spd[top] = KEY_DIR_SC_UP;
                                }
                            }
                        }
                        top++;

                        // Between steps, '+(' opens the next step. '+E', '+A' and '+L' each skip
                        // four characters: E sets hChk and aChk, A sets only aChk, and L sets
                        // uChk. More '+' items may follow. Anything else, or the end of the
                        // string, ends the script.
                        next_flg = true;
                        while (next_flg) {
                            if (slot_num != 0) {
                                next_flg = false;
                            } else if (app.str_num_idx >= len1) {
                                flg_pron = next_flg = false;
                            } else {
                                setCod = tst[app.str_num_idx];
                                if (setCod == '+') {
                                    // 「+」の次の文字で判断しよう
                                    setCod = tst[app.str_num_idx + 1];
                                    switch (setCod) {
                                    case '(': // 次の動作
                                        app.str_num_idx += 2;
                                        next_flg = false;
                                        break;
                                    case 'E':
                                        hChk = 1; // エフェクト再生終了を待機するよん
                                        app.str_num_idx += 4;
                                        aChk = 1;
                                        break;
                                    case 'A':
                                        app.str_num_idx += 4;
                                        aChk = 1;
                                        break;
                                    case 'L':
                                        app.str_num_idx += 4;
                                        uChk = 1;
                                        break;
                                    }
                                } else {
                                    flg_pron = next_flg = false;
                                }
                            }
                        }
                    }

                    // Same as setting strPutIdx to str_num_idx - 1.
                    strPutIdx += app.str_num_idx - strPutIdx - 1;


                    // move_chr_make_idx_get gives the movement slot, and a negative result drops
                    // the script. hChk records the character in move_aft_eve, aChk is ORed into
                    // move_act_flg, and uChk sets the slot's loop flag and move_lop_chr. The step
                    // count is top, and each step's fields are copied from the work arrays.
                    if (put_cnt >= 65534) {
                        j2 = move_chr_make_idx_get(app, j3);
                        if (j2 >= 0) {
                            if (hChk != 0) {
                                app.move_aft_eve = j3;
                            }

                            app.move_act_flg |= aChk;
                            app.move_lop_flg[j2] = uChk;

                            if (uChk != 0) {
                                app.move_lop_chr = j3;
                            }

                            app.move_wait_time[j2] = 0;
                            app.move_pos_idx[j2] = 0;
                            app.move_pos_cnt[j2] = top;

                            // Characters below 200 keep their current speed in move_chr_spd_mem; a
                            // view move sets the screen lock flag instead.
                            if (j3 < 200) { // 主人公以外の場合は
                                app.move_chr_spd_mem[j2] = app.gchr_spd[j3];
                            } else if (j3 == 200 || j3 == 201) {
                                app.scr_flg[KEY_DIR_SC_DN] = 1;    // 視点キャラ移動
                            }


                            for (i = 0; i < top; i++) {
                                app.move_pos_x[j2][i] = app.wk_move_pos_x[i];
                                app.move_pos_y[j2][i] = app.wk_move_pos_y[i];
                                app.move_spd[j2][i] = app.wk_move_spd[i];
                                app.move_ang[j2][i] = app.wk_move_ang[i];
                                app.move_ang_cnt[j2][i] = app.wk_move_ang_cnt[i];
                                app.move_muki[j2][i] = app.wk_move_muki[i];
                                app.move_wait[j2][i] = app.wk_move_wait[i];
                                app.move_jmp[j2][i] = app.wk_move_jmp[i];
                                app.move_flg_set[j2][i] = app.wk_move_flg_set[i];
                                app.move_flg_clr[j2][i] = app.wk_move_flg_clr[i];
                                app.move_pyon_cnt[j2][i] = app.wk_move_pyon_cnt[i];
                                app.move_pyon_rot[j2][i] = app.wk_move_pyon_rot[i];
                                app.move_pyon_rot_frame[j2][i] = app.wk_move_pyon_rot_frame[i];
                                app.move_draw_ofx[j2][i] = app.wk_move_draw_ofx[i];
                                app.move_draw_ofy[j2][i] = app.wk_move_draw_ofy[i];
                                app.move_pru_cnt[j2][i] = app.wk_move_pru_cnt[i];
                                app.move_ptn_num[j2][i] = app.wk_move_ptn_num[i];
                                app.move_alpha[j2][i] = app.wk_move_alpha[i];
                                app.move_alpha_time[j2][i] = app.wk_move_alpha_time[i];
                                app.move_blend_add[j2][i] = app.wk_move_blend_add[i];
                                app.move_blend_add_cnt[j2][i] = app.wk_move_blend_add_cnt[i];
                                app.move_blend_add_time[j2][i] = app.wk_move_blend_add_time[i];
                                app.move_pos_z[j2][i] = app.wk_move_pos_z[i];
                                app.move_zspd[j2][i] = app.wk_move_zspd[i];
                                for (j = 0; j < 7; j++) {
                                    app.move_efe_para[j2][i][j] = app.wk_move_efe_para[i][j];
                                }
                                for (j = 0; j < 2; j++) {
                                    app.move_snd_para[j2][i][j] = app.wk_move_snd_para[i][j];
                                }
                                for (j = 0; j < 1; j++) {
                                    for (next_put = 0; next_put < 2; next_put++) {
                                        app.move_fset_para[j2][i][j][next_put] = app.wk_move_fset_para[i][j][next_put];
                                    }
                                    for (next_put = 0; next_put < 2; next_put++) {
                                        app.move_hset_para[j2][i][j][next_put] = app.wk_move_hset_para[i][j][next_put];
                                    }
                                }
                                for (j = 0; j < 1; j++) {
                                    for (next_put = 0; next_put < 2; next_put++) {
                                        app.move_cmd_para[j2][i][j][next_put] = app.wk_move_cmd_para[i][j][next_put];
                                    }
                                }
                            }
                        }
                    }
                    break;

                case 'y': // お金加算
                    // Money is added once per mes_gold_flg through hen_gold_add.
                    setCod = tst[strPutIdx];

                    if (setCod == '(') { // ( があったら
                        app.str_num_idx = strPutIdx + 1;
                        i = str_num_get(app, menustr, app.str_num_idx, ",)");

                        strPutIdx = app.str_num_idx - 1;

                        if (put_cnt >= 65534 && app.mes_gold_flg == 0) {
                            hen_gold_add(app, i);
                            app.mes_gold_flg = 1;
                        }
                    }
                    break;

                case 'T': // トップ表示
                    // Any 'T' makes the method return 1. Seven numbers are read. On an effects
                    // pass, once per guard bit and only when get_top_msg_idx finds a slot, they go
                    // into top_msg_tbl: entry 2 holds the slot's own index, and the last number
                    // fills entries 6 and 7. The key idle counters are reset too.
                    effect_wait_flg = true;
                    setCod = tst[strPutIdx];

                    if (setCod == '(') { // ( があったら
                        app.str_num_idx = strPutIdx + 1;
                        j = str_num_get(app, menustr, app.str_num_idx, ",)");
                        i = str_num_get(app, menustr, app.str_num_idx, ",)");
                        next_put = str_num_get(app, menustr, app.str_num_idx, ",)");
                        j2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        j3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        top = str_num_get(app, menustr, app.str_num_idx, ",)");
                        draw_num = str_num_get(app, menustr, app.str_num_idx, ",)");

                        strPutIdx = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && (app.top_msg_set_flg & (1 << (app.top_msg_set_cnt))) == 0) {
                            noask = get_top_msg_idx(app);
                            if (noask >= 0) {
                                app.top_msg_tbl[noask][0] = (short)j;
                                app.top_msg_tbl[noask][1] = (short)i;
                                app.top_msg_tbl[noask][2] = (short)noask;
                                app.top_msg_tbl[noask][3] = (short)j2;
                                app.top_msg_tbl[noask][4] = (short)j3;
                                app.top_msg_tbl[noask][5] = (short)top;
                                app.top_msg_tbl[noask][6] = app.top_msg_tbl[noask][7] = (short)draw_num;
                                app.top_msg_tbl_cnt++;

                                app.top_msg_set_flg |= (1 << (app.top_msg_set_cnt & KEY_DIR_17));
                                app.top_msg_set_cnt++;

                                app.key_zero_cnt_time = 0;
                                app.not_key_zero_cnt_time = 200;
                            }
                        }
                    }
                    break;

                case 'd': // ダメエンド
                    // Sets gamPha to 5 on every pass, drawing passes included.
                    app.gamPha = 5;
                    break;

                case 'O': // 読みやすくフォントをＵＰさせる
                    // The font changes only on passes that draw, never on the effects-only pass.
                    setCod = tst[strPutIdx];
                    if (setCod == '(') { // ( があったら
                        app.str_num_idx = strPutIdx + 1;
                        j = str_num_get(app, menustr, app.str_num_idx, ",)");
                        if (put_cnt != 65534) {
                            setFont(0, j);
                        }
                        strPutIdx = app.str_num_idx - 1;
                    }
                    break;

                case 'p': // メッセージ表示位置調整コマンド
                    // On effects passes this stores the window offset and moves x to j and y to
                    // 456 + screen_ofy + i for the text that follows. sp is not changed, so a
                    // later newline returns to the old margin.
                    setCod = tst[strPutIdx];
                    if (setCod == '(') { // ( があったら
                        app.str_num_idx = strPutIdx + 1;
                        j = str_num_get(app, menustr, app.str_num_idx, ",)");
                        i = str_num_get(app, menustr, app.str_num_idx, ",)");
                        if (put_cnt >= 65534) {
                            app.scr_msg_user_x = j;
                            app.scr_msg_user_y = i;
                            x = 0 + j;
                            y = 456 + screen_ofy + i;
                        }
                        strPutIdx = app.str_num_idx - 1;
                    }
                    break;

                case 'o': // ボイスリクエスト
                    // Requests a voice through voice_req_trans with the number, once per
                    // scr_voice_req_flg.
                    setCod = tst[strPutIdx];
                    if (setCod == '(') { // ( があったら
                        app.str_num_idx = strPutIdx + 1;
                        j = str_num_get(app, menustr, app.str_num_idx, ",)");
                        if (put_cnt >= 65534 && app.scr_voice_req_flg == 0) {
                            voice_req_trans("evoi", j);
                            app.scr_voice_req_flg = 1;
                        }

                        strPutIdx = app.str_num_idx - 1;
                    }
                    break;
                }
                // Leaves the '%' case once the command switch is done.
                break;

            default:
                // Plain characters are only buffered here. They are drawn at a newline, at a 'C'
                // or 'B' mark, by the step draw below, or after the loop.
                drawStr += menuCod;
                ++cnt;
                break;
            }


            // もし送りせずに文章を出している時はこちらを宣言する
            if ((put_flg > 0 && draw_blue == 0) ||
                (put_cnt < 65534 && draw_blue == 0)) {
                if (put_cnt != 65534 && drawStr.Length > 0) {
                    // Text is drawn while cnt is at most put_cnt, and the loop stops exactly on
                    // the put_cnt-th character: put_cnt 5 draws five characters and leaves
                    // strPutIdx on the fifth. Going past the count drops the text and also stops.
                    if (put_cnt == 65535 || cnt <= put_cnt) {
                        allStr += drawStr;

                        code_string_draw(app, drawStr, x, y + efe_flg, col, draw_blue, draw_col);

                        x += get_str_width(drawStr);
                        drawStr = string.Empty;
                        if (put_cnt != 65535 &&
                            cnt == put_cnt) {
                            break;
                        }
                    } else if (cnt > put_cnt) {
                        drawStr = string.Empty;
                        break;
                    }
                }
            }

        }

        // Draws whatever is left after the loop, on any pass that draws.
        if (put_cnt != 65534 && drawStr.Length > 0) {
            code_string_draw(app, drawStr, x, y + efe_flg, col, draw_blue, draw_col);
        }

        // A 1 from an effect command takes priority over -1. A -1 needs the loop to have run past
        // the end; a stop on the reveal count, even on the last character, returns 0 because the
        // break skips the loop step.
        if (effect_wait_flg) {
            return 1;
        }
        if (strPutIdx >= len1) {
            return -1;
        }
        return 0;
    }
}
