public partial class gameSystem {
    /// <summary>
    /// Web regions scanned by the position lookups and by cobweb_draw; only the first
    /// cobweb_ctrl_cnt entries are looked at.
    /// </summary>
    COBWEB_CTRL[] cobweb_ctrl_work;
    /// <summary>
    /// Tile recorded by cobweb_chr_chk or cobweb_speed_down_chk, both of which set it to null
    /// before they look. cobweb_mag_chk leaves this one tile's pattern in place and clears the
    /// pattern on any other tile it hits.
    /// </summary>
    COBWEB_TCB cobweb_mag_lock;
    /// <summary>
    /// Pattern animation controllers, indexed by the idx passed to gchr_ptn_ctrl_tbl_set and
    /// gchr_ptn_ctrl_draw.
    /// </summary>
    GCHR_PTN_CTRL[] gchr_ptn_ctrl_work;
    public int cobweb_ctrl_cnt;
    /// <summary>
    /// spc_key_st is the read index and spc_key_ed the write index of a ring over the 8 slots of
    /// spc_key_buff, wrapping at 8. When the two are equal the queue is empty.
    /// </summary>
    public int spc_key_ed;
    public int spc_key_st;
    /// <summary>
    /// Read with index sysTim &amp; 1, so it gives a horizontal shake offset that alternates every
    /// tick.
    /// </summary>
    public int[] cobweb_yure_tbl;
    /// <summary>
    /// The first index is a direction 0..7 from key_vect_get and the second is a vector component 0
    /// or 1.
    /// </summary>
    public int[][] vect_spd_tbl;
    /// <summary>
    /// Each slot is read at [0] key, [1] remaining frame count, [2] repeat count of a changed
    /// direction, [3] last direction key, and [4],[5] accumulated vector components.
    /// </summary>
    public long[][] spc_key_buff = new long[8][];
    /// <summary>
    /// Takes the first free slot among the 8 item display slots, where a count of 0 means free, and
    /// returns 1. Returns 0 when all 8 are busy. Cell coordinates are turned into pixels at 16 per
    /// cell, so x = 3 becomes 48.
    /// </summary>
    private int bos_war_item_parts_make(GameLib app, int x, int y, int item) {
        int ret_val = 0;
        int n;
        for (n = 0; n < 8; n++) {
            if (app.itemDspCnt[n] == 0) break;
        }
        if (n < 8) {
            app.itemDspIdx[n] = (short)(16384 + item);
            app.itemDspCnt[n] = 127;
            app.itemDspEfe[n] = bos_war_item_stat_tbl[item][11];
            app.itemDspBseX[n] = app.itemDspPosX[n] = x * 16;
            app.itemDspBseY[n] = app.itemDspPosY[n] = y * 16;
            ret_val = 1;
        }
        return ret_val;
    }
    /// <summary>
    /// Returns -1 when there are no entries and 0 as soon as one entry fails. Returns 1 when every
    /// entry passes, or 2 when every entry passes but an image differs or an item repeats. An entry
    /// passes when its character is active (flag bit 1), is not the acting player, gives an item
    /// through talk_chk, and that item appears in hako_nose_chr[0].
    /// </summary>
    private short hako_nose_chk(GameLib app) {
        int i;
        int j;
        int k;
        int chr;
        int mismatch;
        int[] found = new int[9];
        short result;
        if (app.hako_nose_cnt <= 0) {
            result = -1;
        } else {
            // found holds up to nine items, one per entry in check order, and is used to spot an
            // item that is reported twice.
            for (k = 0; k < 9; k++) {
                found[k] = 0;
            }
            result = 0;
            mismatch = 0;
            for (i = 0; i < app.hako_nose_cnt; i++) {
                // Only the low byte of the stored value is used as the character index.
                chr = app.hako_nose_chr[1][i] & 255;
                int item = -1;
                if ((app.gchr_flg[chr] & 1) != 0 && app.ply_act_num != chr) {
                    item = talk_chk(app, chr, app.gchr_x[chr], app.gchr_y[chr], app.gchr_move_muki[chr], 0);
                }
                if (item < 0) {
                    break;
                }
                for (j = 0; j < app.hako_nose_cnt; j++) {
                    // The cast keeps only the low byte of item, as a signed byte, so it can be
                    // compared with the sbyte list.
                    if (app.hako_nose_chr[0][j] == (sbyte)item) {
                        break;
                    }
                }
                if (j >= app.hako_nose_cnt) {
                    break;
                }
                // The character listed alongside the matched item must share the image of the
                // checked character; otherwise the result becomes 2 rather than 1.
                if (app.gchr_image_num[app.hako_nose_chr[1][j]] != app.gchr_image_num[app.hako_nose_chr[1][i]]) {
                    mismatch = 1;
                } else {
                    found[i] = item;
                    for (k = 0; k < i; k++) {
                        if (found[k] == item) {
                            mismatch = 1;
                            break;
                        }
                    }
                }
            }
            // i reaches hako_nose_cnt only when no entry broke out of the loop early.
            if (i == app.hako_nose_cnt) {
                if (mismatch != 0) {
                    result = 2;
                } else {
                    result = 1;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// -1 in both fields means no pull request is pending.
    /// </summary>
    private void scr_eve_move_suikomi_init(GameLib app) {
        app.scr_eve_move_suikomi_eve = -1;
        app.scr_eve_move_suikomi_chr = -1;
    }
    private void scr_eve_move_suikomi_req(GameLib app, int eve, int idx) {
        app.scr_eve_move_suikomi_eve = (short)eve;
        app.scr_eve_move_suikomi_chr = (short)idx;
    }
    /// <summary>
    /// Clears the pending request only when it belongs to character idx; a request for any other
    /// character is kept.
    /// </summary>
    private void scr_eve_move_suikomi_clr(GameLib app, int idx) {
        if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx) {
            scr_eve_move_suikomi_init(app);
        }
    }
    /// <summary>
    /// When a request is pending for idx, the move target in slot pcnt is snapped to the event's
    /// position on each axis where the event is one 60-pixel cell wide. A snap clears the request.
    /// Returns 0 in every case.
    /// </summary>
    private int scr_eve_move_suikomi_chk(GameLib app, int idx, int pcnt, int vec) {
        int ret_val = 0;
        int eve;
        if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx) {
            eve = app.scr_eve_move_suikomi_eve;
            if (app.gchr_atr_size_x[eve] == 60 && app.wk_move_pos_x[pcnt] != app.gchr_x[eve]) {
                app.wk_move_pos_x[pcnt] = app.gchr_x[eve];
                scr_eve_move_suikomi_init(app);
            }
            if (app.gchr_atr_size_y[eve] == 60 && app.wk_move_pos_y[pcnt] != app.gchr_y[eve]) {
                app.wk_move_pos_y[pcnt] = app.gchr_y[eve];
                scr_eve_move_suikomi_init(app);
            }
        }
        return ret_val;
    }
    private short monster_status_get(GameLib app, int statIdx, int typ) {
        short val = 0;
        return val;
    }
    /// <summary>
    /// Sets the script flag of the first of 10 lift slots that holds character num. Nothing happens
    /// when no slot matches.
    /// </summary>
    private void lift_chr_flg_set(GameLib app, int num) {
        int n;
        for (n = 0; n < 10; n++) {
            if (app.lift_chr_num[n] == num) {
                app.scr_flg[app.lift_chr_flg[n]] = 1;
                return;
            }
        }
    }
    private int soubi_status_chk(GameLib app, int pidx, int status) {
        int ret_val = 0;
        return ret_val;
    }
    /// <summary>
    /// Only party members 0 and 1 count. Each attribute has two counters, one per player slot, at
    /// 1654 + pidx + zokusei * 2; pidx 1 with zokusei 3 reads 1661. Returns the counter when it is
    /// positive, otherwise 0.
    /// </summary>
    private int chk_ply_spc(GameLib app, int pidx, int zokusei) {
        int member = app.scr_hensu[269 + pidx];
        if (member >= 0 && member < 2) {
            int spc_idx = 1654 + (pidx + zokusei * 2);
            if (app.scr_hensu[spc_idx] > 0) {
                return app.scr_hensu[spc_idx];
            }
        }
        return 0;
    }
    private void chk_ply_spc_ctrl(GameLib app) {
        int pidx;
        int zokusei;
        int member = app.scr_hensu[269 + app.plyIdx];
        // Regeneration runs only on every tenth tick, and only while none of the joy bits in 1225
        // are held, movKey is 0 and worpWalk is 0.
        if (app.sysTim % 10 == 0 && (app.joy & 1225L) == 0L && app.movKey == 0 && app.worpWalk == 0) {
            var rate = soubi_status_chk(app, app.plyIdx, 32768);
            if (rate > 0) {
                int max_hp = app.scr_hensu[1454 + member];
                // The heal is rounded up to a whole point: max 250 at rate 3 gives (750 + 99) /
                // 100 = 8.
                int heal = (max_hp * rate + 99) / 100;
                app.gchr_hp[app.plyIdx] += (short)heal;
                if (app.gchr_hp[app.plyIdx] > max_hp) {
                    app.gchr_hp[app.plyIdx] = (short)max_hp;
                }
                // The clamped HP is copied back into the member's script variable so both stores
                // agree.
                app.scr_hensu[1452 + member] = app.gchr_hp[app.plyIdx];
            }
            rate = soubi_status_chk(app, app.plyIdx, 40960);
            if (rate > 0) {
                int max_mp = app.scr_hensu[1458 + member];
                int mp_heal = (max_mp * rate + 99) / 100;
                // MP is held only in script variables, so it is raised and capped there directly.
                app.scr_hensu[1456 + member] += (short)mp_heal;
                if (app.scr_hensu[1456 + member] > max_mp) {
                    app.scr_hensu[1456 + member] = (short)max_mp;
                }
            }
        }
        // Each call lowers every positive attribute counter by 1 for each slot whose member has HP
        // above 0. A slot whose member has no HP has its counters zeroed at once. Slots with a
        // negative member are skipped.
        for (zokusei = 0; zokusei < 9; zokusei++) {
            var base_idx = 1654 + zokusei * 2;
            for (pidx = 0; pidx < 2; pidx++) {
                var chr_member = app.scr_hensu[269 + pidx];
                if (chr_member >= 0) {
                    if (app.scr_hensu[1452 + chr_member] > 0) {
                        if (app.scr_hensu[base_idx + pidx] > 0) {
                            app.scr_hensu[base_idx + pidx] -= 1;
                        }
                    } else {
                        app.scr_hensu[base_idx + pidx] = 0;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Empties the key queue and clears speed change, pattern lock and slide key for both player
    /// slots.
    /// </summary>
    private void spc_key_init(GameLib app) {
        this.spc_key_st = (this.spc_key_ed = 0);
        app.ply_spd_chg[0] = (app.ply_spd_chg[1] = 0);
        app.chr_ptn_lock[0] = (app.chr_ptn_lock[1] = 0L);
        app.suberi_key[0] = (app.suberi_key[1] = 0L);
    }
    /// <summary>
    /// Returns the head key and takes one frame off its count. Returns -1 when the queue is empty
    /// or the head has no frames left. On the frame that uses up the last entry the result is -2
    /// instead of the key, which marks the end of the queue.
    /// </summary>
    private long spc_key_chk(GameLib app) {
        int spc_key_st = this.spc_key_st;
        int spc_key_ed = this.spc_key_ed;
        long key = -1L;
        if (spc_key_st != spc_key_ed && this.spc_key_buff[spc_key_st][1] > 0L) {
            key = this.spc_key_buff[spc_key_st][0];
            this.spc_key_buff[spc_key_st][1] -= 1L;
            if (this.spc_key_buff[spc_key_st][1] <= 0L) {
                this.spc_key_buff[spc_key_st][1] = 0L;
                spc_key_st++;
                if (spc_key_st >= 8) {
                    spc_key_st = 0;
                }
                if (spc_key_st == spc_key_ed) {
                    key = -2L;
                }
            }
        }
        // Only the read index is written back; the write index is never changed here.
        this.spc_key_st = spc_key_st;
        return key;
    }
    /// <summary>
    /// Returns 1 while the head entry still has frames left, otherwise 0, and changes nothing.
    /// </summary>
    private int spc_key_info(GameLib app) {
        int spc_key_st = this.spc_key_st;
        int spc_key_ed = this.spc_key_ed;
        if (spc_key_st != spc_key_ed && this.spc_key_buff[spc_key_st][1] > 0L) {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Mode 2, or the player being moved by chr_mov, clears everything. Mode 4 on an empty queue is
    /// ignored. Mode 0, or any mode on an empty queue, starts a new entry. Otherwise the head entry
    /// is changed in place and may still be restarted.
    /// </summary>
    private void spc_key_set(GameLib app, long key, int cnt, int mode) {
        int st = this.spc_key_st;
        int ed = this.spc_key_ed;
        int reset = 0;
        if (mode == 2 || (app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx)) {
            app.chr_ptn_lock[0] = (app.chr_ptn_lock[1] = 0L);
            app.ply_spd_chg[0] = (app.ply_spd_chg[1] = 0);
            app.suberi_key[0] = (app.suberi_key[1] = 0L);
            this.spc_key_st = (this.spc_key_ed = 0);
            return;
        }
        if (mode == 4 && st == ed) {
            return;
        }
        if (mode == 0) {
            reset = 1;
        } else if (st == ed) {
            reset = 1;
        } else {
            if (mode == 4) {
                // Mode 4 caps the head count at 2 and then takes one off, keeping at least 1. A
                // count of 5 ends up at 1.
                if (this.spc_key_buff[st][1] > 2L) {
                    this.spc_key_buff[st][1] = 2L;
                }
                this.spc_key_buff[st][1] -= 1L;
                if (this.spc_key_buff[st][1] <= 0L) {
                    this.spc_key_buff[st][1] = 1L;
                }
            }
            // Base speed is 60 / cel_move_cnt. It is doubled when script value 1651 is positive
            // and halved while the head count is below the cap 360 / base minus 2. If cel_move_cnt
            // is 6, the base is 10, the cap 36 and the threshold 34.
            var spd = 60 / gameSystem.cel_move_cnt;
            if (app.scr_hensu[1651] > 0) {
                spd *= 2;
            }
            if (this.spc_key_buff[st][1] < 360 / (60 / gameSystem.cel_move_cnt) - 2) {
                spd /= 2;
            }
            app.ply_spd_chg[app.plyIdx] = (short)spd;
            // Bits 2 and 128 of script value 1434 together make the second player slot follow the
            // same speed.
            if ((app.scr_hensu[1434] & 2) != 0 && (app.scr_hensu[1434] & 128) != 0) {
                app.ply_spd_chg[app.ply_sub_num] = (short)spd;
            }
            // 201 is the mask of the four direction bits 1, 8, 64 and 128 that key_vect_get tests,
            // so only direction input takes this path.
            if ((key & 201L) != 0L) {
                long old_key = this.spc_key_buff[st][0] & 201L;
                key &= 201L;
                // A change of direction locks the pattern to the new key at half the base speed.
                // With bits 2 and 128 of 1434 set, it locks both players and also cuts the head
                // count by half of 60 / base, keeping at least 1.
                if (key != old_key) {
                    app.chr_ptn_lock_wait[0] = (app.chr_ptn_lock_wait[1] = -1);
                    app.ply_spd_chg[app.plyIdx] = (short)(60 / gameSystem.cel_move_cnt / 2);
                    app.chr_ptn_lock[app.plyIdx] = key;
                    if ((app.scr_hensu[1434] & 4) != 0) {
                        app.suberi_key[app.ply_sub_num] = key;
                    }
                    if ((app.scr_hensu[1434] & 2) != 0 && (app.scr_hensu[1434] & 128) != 0) {
                        app.ply_spd_chg[app.ply_sub_num] = (short)(60 / gameSystem.cel_move_cnt / 2);
                        app.gchr_spd[app.ply_sub_num] = (short)(60 / gameSystem.cel_move_cnt / 2);
                        app.chr_ptn_lock[0] = key;
                        app.chr_ptn_lock[1] = key;
                        this.spc_key_buff[st][1] -= 60 / (60 / gameSystem.cel_move_cnt) / 2;
                        if (this.spc_key_buff[st][1] <= 0L) {
                            this.spc_key_buff[st][1] = 1L;
                        }
                    }
                    // Counts repeated changes to the same direction. The tenth repeat restarts the
                    // entry with half the frame count.
                    if (key == this.spc_key_buff[st][3]) {
                        this.spc_key_buff[st][2] += 1L;
                    } else {
                        this.spc_key_buff[st][2] = 0L;
                        this.spc_key_buff[st][3] = key;
                    }
                    if (this.spc_key_buff[st][2] > 9L) {
                        reset = 1;
                        cnt /= 2;
                    }
                } else {
                    app.chr_ptn_lock[0] = (app.chr_ptn_lock[1] = 0L);
                    // Holding the same direction adds one base step to the count up to the cap.
                    // The first time the cap is reached while first_suberi_flg is 0, sound 13 is
                    // requested and the flag is set to 4.
                    this.spc_key_buff[st][1] += 60 / (60 / gameSystem.cel_move_cnt);
                    if (this.spc_key_buff[st][1] > 360 / (60 / gameSystem.cel_move_cnt)) {
                        if (app.first_suberi_flg == 0) {
                            snd_req_sub(app, 13, 1);
                        }
                        app.first_suberi_flg = 4;
                        this.spc_key_buff[st][1] = 360 / (60 / gameSystem.cel_move_cnt);
                    }
                    this.spc_key_buff[st][2] = 0L;
                    this.spc_key_buff[st][3] = key;
                    app.suberi_key[app.plyIdx] = key;
                    // The slide key is copied to the second player slot only while bit 2 of 1434
                    // is clear.
                    if ((app.scr_hensu[1434] & 2) == 0) {
                        app.suberi_key[app.ply_sub_num] = key;
                    }
                }
                if (this.spc_key_buff[st][1] <= 0L) {
                    reset = 1;
                }
            }
        }
        // A restart always rebuilds the queue as the single entry in slot 0 with key, cnt and a
        // repeat count of 0. The stored vector in [4],[5] is kept and the new movement is added to
        // it. The write index then becomes 1.
        if (reset != 0) {
            app.chr_ptn_lock_wait[0] = (app.chr_ptn_lock_wait[1] = -1);
            app.ply_spd_chg[0] = (app.ply_spd_chg[1] = 0);
            this.spc_key_st = (this.spc_key_ed = 0);
            ed = 0;
            this.spc_key_buff[ed][3] = (this.spc_key_buff[ed][0] = key);
            this.spc_key_buff[ed][1] = cnt;
            this.spc_key_buff[ed][2] = 0L;
            long[] vect = new long[2];
            vect[0] = this.spc_key_buff[ed][4];
            vect[1] = this.spc_key_buff[ed][5];
            this.spc_key_vect_get(app, key, cnt, vect);
            this.spc_key_buff[ed][4] = vect[0];
            this.spc_key_buff[ed][5] = vect[1];
            ed++;
            if (ed >= 8) {
                ed = 0;
            }
            this.spc_key_ed = ed;
        }
    }
    /// <summary>
    /// Diagonals are tested before single directions: 128+1 gives 5, 128+8 gives 6, 64+1 gives 4,
    /// 64+8 gives 7, then 128 gives 2, 64 gives 0, 1 gives 1 and 8 gives 3. Key 129 gives 5. With
    /// no direction bit, jidou_muki is used unless it is -1.
    /// </summary>
    private int key_vect_get(long key) {
        int result = -1;
        if ((key & 128L) != 0L && (key & 1L) != 0L) {
            result = 5;
        } else if ((key & 128L) != 0L && (key & 8L) != 0L) {
            result = 6;
        } else if ((key & 64L) != 0L && (key & 1L) != 0L) {
            result = 4;
        } else if ((key & 64L) != 0L && (key & 8L) != 0L) {
            result = 7;
        } else if ((key & 128L) != 0L) {
            result = 2;
        } else if ((key & 64L) != 0L) {
            result = 0;
        } else if ((key & 1L) != 0L) {
            result = 1;
        } else if ((key & 8L) != 0L) {
            result = 3;
        }
        if (result == -1 && gameLibWork.jidou_muki != -1) {
            result = gameLibWork.jidou_muki;
        }
        return result;
    }
    /// <summary>
    /// Adds cnt times the table speed for the key's direction to each component in place. cnt 3
    /// with a table value of 4 adds 12. When the key has no direction the vector is left as it is.
    /// </summary>
    private void spc_key_vect_get(GameLib app, long key, int cnt, long[] _p_vect) {
        int i;
        int vec = this.key_vect_get(key);
        if (vec != -1) {
            for (i = 0; i < 2; i++) {
                long v = cnt;
                v *= this.vect_spd_tbl[vec][i];
                v += _p_vect[i];
                _p_vect[i] = v;
            }
        }
    }
    /// <summary>
    /// Returns the first region whose box holds the point, with the left and top edges inside and
    /// the right and bottom edges outside. Returns null when no region holds it.
    /// </summary>
    private COBWEB_CTRL pos_cobweb_ctrl_get(GameLib app, int x, int y) {
        if (this.cobweb_ctrl_cnt > 0) {
            COBWEB_CTRL[] ctrl = this.cobweb_ctrl_work;
            for (int n = 0; n < this.cobweb_ctrl_cnt; n++) {
                if (x >= ctrl[n].posX && x < (ctrl[n].posX + ctrl[n].sizX) && y >= ctrl[n].posY && y < (ctrl[n].posY + ctrl[n].sizY)) {
                    return ctrl[n];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Only the first region that holds the point is asked. Pixels become map cells at 60 each, so
    /// x = 130 is cell 2. The result can still be null when that cell has no tile.
    /// </summary>
    private COBWEB_TCB pos_cobweb_tcb_get(GameLib app, int x, int y) {
        COBWEB_TCB result = null;
        if (this.cobweb_ctrl_cnt > 0) {
            COBWEB_CTRL[] ctrl = this.cobweb_ctrl_work;
            for (int i = 0; i < this.cobweb_ctrl_cnt; i++) {
                if (x >= ctrl[i].posX && x < (ctrl[i].posX + ctrl[i].sizX) && y >= ctrl[i].posY && y < (ctrl[i].posY + ctrl[i].sizY)) {
                    int mx = x / 60;
                    int my = y / 60;
                    result = this.cobweb_tcb_get(app, ctrl[i], mx, my);
                    break;
                }
            }
        }
        return result;
    }
    private COBWEB_TCB chr_cobweb_tcb_get(GameLib app, int x, int y) {
        // The probe point is shifted by KEY_DIR_16 across and 59 down from the given position
        // before the lookup.
        x += KEY_DIR_16;
        y += 59;
        COBWEB_TCB result = this.pos_cobweb_tcb_get(app, x, y);
        return result;
    }
    /// <summary>
    /// Returns 0 when the probed tile is in act 1 and still has a pattern, otherwise -1.
    /// </summary>
    private int cobweb_pos_chk(GameLib app, int x, int y) {
        int ret_val = -1;
        x += KEY_DIR_16;
        y += 59;
        COBWEB_TCB tcb = this.pos_cobweb_tcb_get(app, x, y);
        if (tcb != null && tcb.act == 1 && tcb.ptn != -1) {
            ret_val = 0;
        }
        return ret_val;
    }
    /// <summary>
    /// Same test as cobweb_pos_chk, but also remembers the matched tile in cobweb_mag_lock. That
    /// field is set to null first, so a failed test leaves no lock behind.
    /// </summary>
    private int cobweb_chr_chk(GameLib app, int x, int y) {
        x += KEY_DIR_16;
        y += 59;
        int ret_val = -1;
        this.cobweb_mag_lock = null;
        COBWEB_TCB tcb = this.pos_cobweb_tcb_get(app, x, y);
        if (tcb != null && tcb.act == 1 && tcb.ptn != -1) {
            this.cobweb_mag_lock = tcb;
            ret_val = 0;
        }
        return ret_val;
    }
    /// <summary>
    /// Like cobweb_chr_chk, but only regions with ptntyp 1 can match.
    /// </summary>
    private int cobweb_speed_down_chk(GameLib app, int x, int y) {
        x += KEY_DIR_16;
        y += 59;
        int ret_val = -1;
        this.cobweb_mag_lock = null;
        COBWEB_CTRL ctrl = this.pos_cobweb_ctrl_get(app, x, y);
        if (ctrl != null && ctrl.ptntyp == 1) {
            COBWEB_TCB tcb = this.pos_cobweb_tcb_get(app, x, y);
            if (tcb != null && tcb.act == 1 && tcb.ptn != -1) {
                this.cobweb_mag_lock = tcb;
                ret_val = 0;
            }
        }
        return ret_val;
    }
    /// <summary>
    /// Uses the point as given, with no shift, and skips typ 2 regions. A tile with a pattern loses
    /// it unless it is the locked tile. The result is 0 in both of these cases.
    /// </summary>
    private int cobweb_mag_chk(GameLib app, int x, int y) {
        int ret_val = -1;
        COBWEB_CTRL ctrl = this.pos_cobweb_ctrl_get(app, x, y);
        if (ctrl != null && ctrl.typ != 2) {
            COBWEB_TCB tcb = this.pos_cobweb_tcb_get(app, x, y);
            if (tcb != null && tcb.ptn != -1) {
                if (this.cobweb_mag_lock == null || this.cobweb_mag_lock != tcb) {
                    tcb.ptn = -1;
                }
                ret_val = 0;
            }
        }
        return ret_val;
    }
    /// <summary>
    /// For typ 2 regions only, sets the tile timer to 1 and returns 0; -1 when nothing matches.
    /// </summary>
    private int cobweb_timer_chk(GameLib app, int x, int y) {
        int ret_val = -1;
        COBWEB_CTRL ctrl = this.pos_cobweb_ctrl_get(app, x, y);
        if (ctrl != null && ctrl.typ == 2) {
            COBWEB_TCB tcb = this.pos_cobweb_tcb_get(app, x, y);
            if (tcb != null && tcb.ptn != -1) {
                tcb.timer = 1;
                ret_val = 0;
            }
        }
        return ret_val;
    }
    private void cobweb_draw(GameLib app) {
        if (this.cobweb_ctrl_cnt > 0) {
            COBWEB_CTRL[] ctrl = this.cobweb_ctrl_work;
            for (int i = 0; i < this.cobweb_ctrl_cnt; i++) {
                int endX = ctrl[i].posX + ctrl[i].sizX;
                int endY = ctrl[i].posY + ctrl[i].sizY;
                // Regions outside the scroll window are skipped. Inside, each row is drawn only
                // when it falls between -60 and 640 on screen, and each column only when it falls
                // between -60 and 960.
                if (ctrl[i].posX < app.scr_max_x && app.scr_min_x < endX && ctrl[i].posY < app.scr_max_y && app.scr_min_y < endY) {
                    int baseX = ctrl[i].posX - app.scr_x;
                    int pri = ctrl[i].posY - app.scr_y;
                    int cel_w = 60;
                    int cel_h = 60;
                    int drawY = pri;
                    // The draw priority is the region's top row in screen cells and is shared by
                    // every tile of the region.
                    pri /= 60;
                    for (int j = 0; j < ctrl[i].cntY; j++) {
                        if (drawY > -60 && drawY < 640) {
                            int drawX = baseX;
                            for (int k = 0; k < ctrl[i].cntX; k++) {
                                if (drawX > -60 && drawX < 960) {
                                    var tcb = this.cobweb_tcb_get(app, ctrl[i], ctrl[i].mapX + k, ctrl[i].mapY + j);
                                    if (tcb != null && tcb.ptn != -1) {
                                        int ofsX;
                                        int par;
                                        int ofsY = ofsX = 0;
                                        par = 100;
                                        // A tile in act 2 is scaled to par percent and moved to
                                        // stay centred near its bottom: par 40 gives ofsY 36 and
                                        // ofsX 18. Tiles with timer 4 or more shake sideways
                                        // instead.
                                        if (tcb.act == 2) {
                                            par = tcb.par;
                                            ofsY = 60 * (100 - par) / 100;
                                            ofsX = ofsY / 2;
                                        } else if (tcb.timer >= 4) {
                                            ofsX = this.cobweb_yure_tbl[app.sysTim & 1];
                                        }
                                        if (ctrl[i].ptntyp == 0) {
                                            // The sheet has three 60-pixel cells per row starting
                                            // from pattern 3, so pattern 7 is cel 4 and is cut
                                            // from (60, 60).
                                            var cel = tcb.ptn - 3;
                                            int srcX = cel % 3 * 60;
                                            int srcY = cel / 3 * 60;
                                            par *= 1;
                                            SprReq(shared_data.all_img[KEY_DIR_18], drawX + ofsX, drawY + ofsY, srcX, srcY, cel_w, cel_h, 0, 0, par, par, 0, pri, 0);
                                        } else if (ctrl[i].ptntyp == 1) {
                                            // This type always draws at the cell position with no
                                            // offset, though par still sets its scale.
                                            ofsY = (ofsX = 0);
                                            draw_chr_sub(app, 7, drawX + ofsX, drawY + ofsY, 433, pri, 100, par);
                                        } else {
                                            int ptntyp = ctrl[i].ptntyp;
                                            var ptn = app.image_ptn[ptntyp];
                                            // Only the low 15 bits of the image pattern are used,
                                            // and offsets are halved for this drawing path.
                                            ptn &= 32767;
                                            var img = (int)this.chr_ptn_idx_tbl[ptntyp][1];
                                            ofsX /= 2;
                                            ofsY /= 2;
                                            draw_chr_sub(app, img, drawX + ofsX, drawY + ofsY, ptn, pri, 100, par);
                                        }
                                    }
                                }
                                drawX += 60;
                            }
                        }
                        drawY += 60;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns -1 for a cell outside the region. Without step, a qualifying cell gets 7. With step,
    /// the neighbours' ptn_mem picks a piece: missing left gives 6, 3 or 9; missing right gives 8,
    /// 5 or 11; missing up gives 4; missing down gives 10. Pieces 9, 10 and 11 need atr equal to
    /// KEY_DIR_28.
    /// </summary>
    private short cobweb_ptn_make(GameLib app, COBWEB_CTRL _p_wctrl, short mx, short my, int step) {
        short ptn = -1;
        int ofsX = mx - _p_wctrl.mapX;
        int ofsY = my - _p_wctrl.mapY;
        // Neighbours outside the region come back null from cobweb_tcb_get and count as missing.
        if (ofsX >= 0 && ofsX < _p_wctrl.cntX && ofsY >= 0 && ofsY < _p_wctrl.cntY) {
            if (_p_wctrl.typ == 0) {
                var atr = app.map_data[mx][my];
                atr &= 4095;
                var height = (int)app.map_dat_height[mx][my];
                height &= KEY_DIR_1;
                // typ 0 needs an attribute below atrWlk[1] and a masked height of 1 for this path.
                if (atr < app.atrWlk[1] && height == 1) {
                    ptn = 7;
                    if (step != 0) {
                        var left = this.cobweb_tcb_get(app, _p_wctrl, mx - 1, my);
                        var right = this.cobweb_tcb_get(app, _p_wctrl, mx + 1, my);
                        var up = this.cobweb_tcb_get(app, _p_wctrl, mx, my - 1);
                        var down = this.cobweb_tcb_get(app, _p_wctrl, mx, my + 1);
                        if (left == null || left.ptn_mem == -1) {
                            ptn = 6;
                            if (up == null || up.ptn_mem == -1) {
                                ptn = 3;
                            } else if ((down == null || down.ptn_mem == -1) && atr == KEY_DIR_28) {
                                ptn = 9;
                            }
                        } else if (right == null || right.ptn_mem == -1) {
                            ptn = 8;
                            if (up == null || up.ptn_mem == -1) {
                                ptn = 5;
                            } else if ((down == null || down.ptn_mem == -1) && atr == KEY_DIR_28) {
                                ptn = 11;
                            }
                        } else if (up == null || up.ptn_mem == -1) {
                            ptn = 4;
                        } else if ((down == null || down.ptn_mem == -1) && atr == KEY_DIR_28) {
                            ptn = 10;
                        }
                        // Pieces 3..5 become 0..2 when the attribute lies between KEY_DIR_29 and
                        // KEY_DIR_31.
                        if (ptn >= 3 && ptn <= 5 && atr >= KEY_DIR_29 && atr <= KEY_DIR_31) {
                            ptn = (short)(0 + (ptn - 3));
                        }
                    }
                } else if (atr >= app.atrWlk[8] && atr < app.atrWlk[9]) {
                    var up = this.cobweb_tcb_get(app, _p_wctrl, mx, my - 1);
                    if (up != null && up.ptn_mem != -1) {
                        ptn = 10;
                    }
                } else {
                    ptn = -1;
                }
            } else if (_p_wctrl.typ == 1 || _p_wctrl.typ == 2) {
                var atr = app.map_data[mx][my];
                atr &= 4095;
                if (atr >= app.atrWlk[KEY_DIR_7] && atr <= app.atrWlk[3]) {
                    ptn = 7;
                    if (step != 0) {
                        var left = this.cobweb_tcb_get(app, _p_wctrl, mx - 1, my);
                        var right = this.cobweb_tcb_get(app, _p_wctrl, mx + 1, my);
                        var up = this.cobweb_tcb_get(app, _p_wctrl, mx, my - 1);
                        var down = this.cobweb_tcb_get(app, _p_wctrl, mx, my + 1);
                        if (left == null || left.ptn_mem == -1) {
                            ptn = 6;
                            if (up == null || up.ptn_mem == -1) {
                                ptn = 3;
                            } else if ((down == null || down.ptn_mem == -1) && atr == KEY_DIR_28) {
                                ptn = 9;
                            }
                        } else if (right == null || right.ptn_mem == -1) {
                            ptn = 8;
                            if (up == null || up.ptn_mem == -1) {
                                ptn = 5;
                            } else if ((down == null || down.ptn_mem == -1) && atr == KEY_DIR_28) {
                                ptn = 11;
                            }
                        } else if (up == null || up.ptn_mem == -1) {
                            ptn = 4;
                        } else if ((down == null || down.ptn_mem == -1) && atr == KEY_DIR_28) {
                            ptn = 10;
                        }
                        if (ptn >= 3 && ptn <= 5 && atr >= KEY_DIR_29 && atr <= KEY_DIR_31) {
                            ptn = (short)(0 + (ptn - 3));
                        }
                    }
                } else if (atr >= app.atrWlk[8] && atr < app.atrWlk[9]) {
                    var up = this.cobweb_tcb_get(app, _p_wctrl, mx, my - 1);
                    if (up != null && up.ptn_mem != -1) {
                        ptn = 10;
                    }
                } else {
                    ptn = -1;
                }
            }
        }
        return ptn;
    }
    /// <summary>
    /// Tiles are stored row by row: with cntX 5, the offset (2, 1) is index 7. Returns null when
    /// the region has no tile array or the cell lies outside it.
    /// </summary>
    private COBWEB_TCB cobweb_tcb_get(GameLib app, COBWEB_CTRL _p_wctrl, int mx, int my) {
        COBWEB_TCB result = null;
        if (_p_wctrl.tcb != null) {
            int ofsX = mx - _p_wctrl.mapX;
            int ofsY = my - _p_wctrl.mapY;
            if (ofsX >= 0 && ofsX < _p_wctrl.cntX && ofsY >= 0 && ofsY < _p_wctrl.cntY) {
                result = _p_wctrl.tcb[ofsY * _p_wctrl.cntX + ofsX];
            }
        }
        return result;
    }
    /// <summary>
    /// The loop checks only entry 0, so the result is 0 when that entry's num matches and -1
    /// otherwise.
    /// </summary>
    private int gchr_ptn_ctrl_idx_get(GameLib app, int num) {
        int idx = 0;
        int n = 0;
        GCHR_PTN_CTRL[] ctrl = this.gchr_ptn_ctrl_work;
        while (n < 1) {
            if (ctrl[idx].num == num) {
                return n;
            }
            n++;
            idx++;
        }
        return -1;
    }
    /// <summary>
    /// A negative frame count in the table marks its end. Reaching it sets num to -1 and returns
    /// -1, and the current pattern index is left as it was.
    /// </summary>
    private int gchr_ptn_ctrl_tbl_set(GameLib app, int idx, int ptn_idx) {
        var ctrl = this.gchr_ptn_ctrl_work[idx];
        int ret_val;
        PTN_DRAW draw = ctrl.tbl[ptn_idx];
        if (draw.cnt >= 0) {
            ctrl.ptn_idx = (short)ptn_idx;
            ctrl.ptn_cnt = draw.cnt;
            ret_val = 0;
        } else {
            ctrl.num = -1;
            ret_val = -1;
        }
        return ret_val;
    }
    /// <summary>
    /// The cut table holds six shorts per pattern, so pattern 2 reads entries 12 to 17.
    /// </summary>
    private void gchr_ptn_draw(GameLib app, int img, short[] _p_cut, int ptn, int x, int y, int pri, int alpha, int zoom) {
        short[] cut = new short[6];
        cut[0] = _p_cut[ptn * 6];
        cut[1] = _p_cut[ptn * 6 + 1];
        cut[2] = _p_cut[ptn * 6 + 2];
        cut[3] = _p_cut[ptn * 6 + 3];
        cut[4] = _p_cut[ptn * 6 + 4];
        cut[5] = _p_cut[ptn * 6 + 5];
        draw_chr_cut(app, img, x, y, cut[0], cut[1], cut[2], cut[3], cut[4], cut[5], pri, alpha, zoom);
    }
    /// <summary>
    /// Draws up to two pattern layers, skipping any that are -1. One frame is then taken off the
    /// count, and at zero the controller moves to the next table entry.
    /// </summary>
    private void gchr_ptn_ctrl_draw(GameLib app, int idx, int x, int y, int pri, int alpha, int zoom) {
        var ctrl = this.gchr_ptn_ctrl_work[idx];
        var draw = ctrl.tbl[ctrl.ptn_idx];
        for (int n = 0; n < 2; n++) {
            var ptn = (int)draw.ptn[n];
            if (ptn != -1) {
                this.gchr_ptn_draw(app, ctrl.img, ctrl.cut, ptn, x, y, pri, alpha, zoom);
            }
        }
        ctrl.ptn_cnt--;
        if (ctrl.ptn_cnt <= 0) {
            this.gchr_ptn_ctrl_tbl_set(app, idx, ctrl.ptn_idx + 1);
        }
    }
    /// <summary>
    /// The PNG map is used only when script flag 37 is set and the map appears in the table. The
    /// table ends at the first row whose column 0 is -1. The size comes from image 1 and the scale
    /// from the size table, using column 1.
    /// </summary>
    private void mini_map_png_set(GameLib app, int mapNum) {
        app.mini_map_png_act = 0;
        if (app.scr_flg[37] != 0) {
            for (int n = 0; this.mini_map_png_data_tbl[n][0] != -1; n++) {
                if (this.mini_map_png_data_tbl[n][0] == mapNum) {
                    int siz_idx = this.mini_map_png_data_tbl[n][1];
                    app.mini_map_png_px = this.mini_map_png_data_tbl[n][2];
                    app.mini_map_png_py = this.mini_map_png_data_tbl[n][3];
                    app.mini_map_png_w = (short)(Iget_image_width(this.shared_data.all_img[1]) * 1);
                    app.mini_map_png_h = (short)(Iget_image_height(this.shared_data.all_img[1]) * 1);
                    app.mini_map_png_siz = this.mini_map_png_size_tbl[siz_idx];
                    app.mini_map_png_act = 1;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Turns the PNG map off and frees image slot 1, which mini_map_png_set read its size from.
    /// </summary>
    private void mini_map_png_clr(GameLib app) {
        app.mini_map_png_act = 0;
        this.Iimage_free(1);
    }
    private void mini_map_png_draw(GameLib app) {
        // Centres the image on screen: an image 400 wide on a 960 wide screen starts at 280.
        int px = (this.screen_width - app.mini_map_png_w) / 2;
        int py = (this.screen_height - app.mini_map_png_h) / 2;
        SprReq(this.shared_data.all_img[1], px, py, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
        this.mini_map_pos_draw(app, px, py);
        this.mini_map_waku_draw(app, px, py, app.mini_map_png_w, app.mini_map_png_h);
    }
    private void game_map_show_init(GameLib app) {
        this.mini_map_png_set(app, app.mapNum);
        // The object marker is placed before the PNG check, so it is set in both modes.
        this.mini_map_obj_pos_set(app, app.scr_hensu[1442], app.scr_hensu[1443], app.scr_hensu[1444]);
        if (app.mini_map_png_act != 0) {
            return;
        }
        // The tile map defaults to zoom 3 over 20 cells. It switches to zoom 6 over 40 cells when
        // the visible area is wider or taller than 20 cells.
        int cel_w = (app.scr_max_x - app.scr_min_x) / 60;
        int cel_h = (app.scr_max_y - app.scr_min_y) / 60;
        var zoom = 3;
        int put = 20;
        if (cel_w > put || cel_h > put) {
            zoom *= 2;
            put *= 2;
        }
        app.mini_map_zoom = (short)zoom;
        var put_size = (short)put;
        app.mini_map_put_h = put_size;
        app.mini_map_put_w = put_size;
    }
    private void game_map_show(GameLib app) {
        this.shared_data.sys_2d_ofs_x = 0;
        this.shared_data.sys_2d_ofs_y = 0;
        if (app.mini_map_png_act != 0) {
            this.mini_map_png_draw(app);
        } else {
            int put_w = app.mini_map_put_w;
            int put_h = app.mini_map_put_h;
            // Both settings give 20 * 60 / 3 = 40 * 60 / 6 = 400 pixels, so the map lands at (280,
            // 120) on the 960 by 640 screen.
            int w = put_w * 60 / app.mini_map_zoom;
            int h = put_h * 60 / app.mini_map_zoom;
            int px = (960 - w) / 2;
            int py = (640 - h) / 2;
            this.mini_map_write(app, px, py, put_w, put_h);
            this.mini_map_waku_draw(app, px, py, w, h);
        }
    }
}
