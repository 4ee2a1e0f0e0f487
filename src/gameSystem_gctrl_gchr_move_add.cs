public partial class gameSystem {
    /// <summary>
    /// Moves game characters toward their target positions and tests whether a planned position is
    /// open. gctrl_gchr_move_add advances the player in 16.16 fixed point through ply_fmov_* and
    /// other characters in whole units. When the player arrives while the key still points the same
    /// way, it uses talk_chk, map_fal_chk, mov_hit_chk and the lock and button state to decide
    /// whether to extend the walk by another 60/cel_move_cnt grid step. land_hit_chk tests a box's
    /// corners against 60-unit map cells and squ_hit_chk tests it against other characters' boxes;
    /// presence_chk and chr_nuru_move_chk combine the two, the latter walking the rows of
    /// nuru_chk_tbl. ply_act_chk picks an action code and ply_act_init sets up that action's state.
    /// The functions share state through the GameLib instance and through bit flags in
    /// scr_hensu[1434].
    /// </summary>
    public int old_select_out_flg;
    /// <summary>
    /// Set to 2 whenever gctrl_gchr_move_add runs a free move (eve -1) for the player character.
    /// </summary>
    public int player_old_mov;
    /// <summary>
    /// Distance values passed to chr_throw_chk in ply_act_chk, indexed by gchr_weight % 10, so ten
    /// entries cover every non-negative weight.
    /// </summary>
    public int[] ply_act_kyori_tbl;
    /// <summary>
    /// Probe rows per direction: entries [0] and [1] are x/y offsets from the character and [2] is
    /// a direction copied into nuru_vec; a row whose first entry is -1 is a marker whose second
    /// value (-2, -1 or other) steers the scan in chr_nuru_move_chk.
    /// </summary>
    public int[][][] nuru_chk_tbl;
    // All four corners of a character's box (as in move_point_tbl) for each facing, the leading ones first.
    public sbyte[][] move_point_tbl2 = { new sbyte[] { 1, 3, 0, 2 }, new sbyte[] { 0, 1, 2, 3 }, new sbyte[] { 0, 2, 1, 3 }, new sbyte[] { 2, 3, 0, 1 } };
    /// <summary>
    /// Advances character num one step toward gchr_object_x/y and returns 255 while it is still
    /// moving, 2 when it has arrived, or 0 when an arrived player is refused a continuation step.
    /// Any eve other than -1 returns right after the step and skips all arrival handling; mode 2
    /// stops the player from continuing past the target, and mode 1 runs the slip and boots checks
    /// on arrival.
    /// </summary>
    private int gctrl_gchr_move_add(gameSystem.GameLib app, int num, int mode, int eve) {
        int a;
        int b;
        short d;
        short e;
        short f;
        short g;
        int h;
        int i;
        int l;
        int m;
        int p = 0;
        int r = 0;
        int s;
        int u;
        int v = 0;
        int w = 0;
        if (eve == -1 && num == app.plyIdx) {
            this.player_old_mov = 2;
        }
        l = m = 0;
        // h is the per-step speed in whole units; for free moves it can be replaced below.
        h = app.gchr_spd[num];
        if (eve == -1) {
            if (app.plyIdx == num) {
                app.old_speed = h;
            }
            // While the partner follows freely with no script lock, no moving characters and
            // neither low bit of scr_hensu[1434] set, it reuses old_speed (set by the player's own
            // call), or half a grid step (60/cel_move_cnt/2) when old_speed is -1.
            if (app.ply_sub_num == num && !Scr_lock_chk(app) && app.move_chr_cnt == 0 && (app.scr_hensu[1434] & 3) == 0) {
                if (app.old_speed != -1) {
                    h = app.old_speed;
                }
                else {
                    h = 60/gameSystem.cel_move_cnt/2;
                }
            }
            // A nonzero ply_spd_chg overrides every other speed for the two player slots.
            if (num < 2 && app.ply_spd_chg[num] != 0) {
                h = app.ply_spd_chg[num];
            }
        }
        a = 2;
        // The character in pshChr waits out gchr_think_cnt steps without moving, reporting 255 as
        // if still moving.
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0) {
            app.gchr_think_cnt[num]--;
            return 255;
        }
        // d/e keep the signed offset to the target and f/g its size; both are cut to short.
        f = d = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        g = e = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
        if (f < 0) {
            f *= -1;
        }
        if (g < 0) {
            g *= -1;
        }
        // s/u are the target and p/r the current position scaled by 65536, and v/w the signed
        // distance left.
        if (num == app.plyIdx && eve == -1) {
            s = app.gchr_object_x[num] * 65536;
            u = app.gchr_object_y[num] * 65536;
            p = app.ply_fmov_x[num];
            r = app.ply_fmov_y[num];
            int x = v = s - app.ply_fmov_x[num];
            int y = w = u - app.ply_fmov_y[num];
            // i is the step length in fixed point: either an explicit ply_fmov_spd or h whole
            // units.
            if (app.ply_fmov_spd[num] != 0) {
                i = app.ply_fmov_spd[num];
            }
            else {
                i = h * 65536;
            }
            // Diagonal steps are rescaled by 49152/_KEY_DIR_2 unless chg_key_flg is set or effect
            // 3 to 5 is running; they never fall below 49152 (three quarters of a unit), and this
            // path also clears ply_buf_chk.
            if (app.chg_key_flg != 0 || (app.ply_efe_num >= 3 && app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0) {
            }
            else {
                if (v != 0 && w != 0) {
                    long wk;
                    int diag = 49152;
                    wk = i;
                    wk *= diag;
                    wk /= _KEY_DIR_2;
                    i = (int)wk;
                    if (i < diag) i = diag;
                    app.ply_buf_chk = 0;
                }
            }
            // l/m are a full signed step on each moving axis; they are added to ply_fmov without
            // clamping, so ply_fmov can run past the target and later shows that the step
            // overshot.
            if (v > 0) {
                l = i;
            }
            else if (v < 0) {
                l = i*-1;
            }
            if (w > 0) {
                m = i;
            }
            else if (w < 0) {
                m = i*-1;
            }
            app.ply_fmov_x[num] = app.ply_fmov_x[num] + l;
            app.ply_fmov_y[num] = app.ply_fmov_y[num] + m;
            // x/y are the same step clamped to the distance left, so p/r land exactly on s/u.
            // Example: 1.5 units left (98304) with i at 4 units (262144) gives x = 98304, while
            // ply_fmov_x moves the full 262144.
            if (x < 0) {
                x *= -1;
            }
            if (y < 0) {
                y *= -1;
            }
            if (x > i) {
                x = i;
            }
            if (y > i) {
                y = i;
            }
            if (v < 0) {
                x *= -1;
            }
            if (w < 0) {
                y *= -1;
            }
            p += x;
            r += y;
            // The drawn position is the integer part of the clamped fixed-point position.
            app.gchr_x[num] = (short)(p/65536);
            app.gchr_y[num] = (short)(r/65536);
            // Not yet on the target, so the character is still moving (255); when atrWlk[5] is
            // positive a slip check runs at the new position.
            if (p != s || r != u) {
                shared_data.sys_window_flg |= gameSystem.KEY_DIR_2;
                a = 255;
                if (app.atrWlk[5] > 0) {
                    b = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
                    if (b > app.atrWlk[3] && b <= app.atrWlk[5] && !spike_chk(app)) {
                        srip_spc_key_set(app);
                    }
                }
            }
            else {
                // Mode 2 resets ply_fmov to the reached position, which makes p equal ply_fmov
                // below and so suppresses the continuation step.
                if (mode == 2) {
                    app.ply_fmov_x[num] = app.gchr_x[num]*65536;
                    app.ply_fmov_y[num] = app.gchr_y[num]*65536;
                }

                // Arrival while chg_key_flg is set records -1 in chg_key_flgw.
                if (app.chg_key_flg != 0) {
                    app.chg_key_flgw = -1;
                }
            }
        }
        else {
            // Other characters, and the player in event moves, move in whole units: each axis
            // moves at most h toward the target, e.g. offset (-10, 3) with h = 4 gives a step of
            // (-4, 3).
            if (f > h) {
                f = (short)h;
            }
            if (g > h) {
                g = (short)h;
            }
            if (d < 0) {
                f *= -1;
            }
            if (e < 0) {
                g *= -1;
            }
            app.gchr_x[num] = (short)(app.gchr_x[num] + f);
            app.gchr_y[num] = (short)(app.gchr_y[num] + g);
            // Distance still left means still moving; a partner free move that has not arrived
            // sets old_speed to -1, which the partner's next free step treats as unset unless the
            // player's call sets it again first.
            if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]) {
                if (num == app.ply_sub_num && eve == -1) {
                    app.old_speed = -1;
                }
                a = 255;
            }
            // The two player slots keep ply_fmov in step with the integer position, so a later
            // fixed-point move starts from here.
            if (num < 2) {
                app.ply_fmov_x[num] = app.gchr_x[num]*65536;
                app.ply_fmov_y[num] = app.gchr_y[num]*65536;
            }
        }
        // Event moves stop here; everything below handles the end of a free move.
        if (eve != -1) {
            return a;
        }
        if (a == 2) {
            // On arrival the partner hands control to player_main_sub when move_masu_flg is 2.
            if (num == app.ply_sub_num && app.move_masu_flg == 2) {
                player_main_sub(app, app.ply_sub_num);
            }
            if (num == app.plyIdx) {
                // Bit value 4 of player_walk_end_flg marks a finished step; a granted continuation
                // clears it again.
                app.player_walk_end_flg = (sbyte)(app.player_walk_end_flg | 4);
                if (app.scr_hensu[304] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0) {
                    app.dmg_yuka_chk = 1;
                }
                // ply_fmov differs from p/r only when the last full step overshot the target and
                // mode 2 did not resync it; only then is one more grid step considered.
                if (p != app.ply_fmov_x[num] || r != app.ply_fmov_y[num]) {
                    int k;
                    sbyte mve;
                    int vect = -1;

                    // The wanted direction comes from the joystick when sys_save[KEY_DIR_14]
                    // exceeds 1 or a move key is held (which also clears a pending next position),
                    // otherwise from ply_next_pos_key_get; with SYS_KEY_BUTTON_MOVE_END set, vect
                    // stays -1.
                    if ((app.gchr_flg[num] & gameSystem.SYS_KEY_BUTTON_MOVE_END) == 0) {
                        if (app.sys_save[gameSystem.KEY_DIR_14] > 1 || (app.joy & gameSystem.DEF_KEY_MOVE) != 0) {
                            vect = key_vect_get(app.joy);
                            if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
                                ply_next_pos_init(app);
                            }
                        }
                        else {
                            vect = key_vect_get(ply_next_pos_key_get(app));
                        }
                    }

                    k = vect;
                    mve = app.ply_fmov_muki[num];

                    // Only a direction equal to the player's current ply_fmov_muki extends the
                    // walk.
                    if (k == mve) {
                        int xw;
                        int yw;
                        int ix;
                        bool chkf;
                        int ox = app.ply_fmov_x[num];
                        int oy = app.ply_fmov_y[num];
                        // xw/yw is the point one more full step ahead and ox/oy the overshot
                        // point; both are rounded to the 60/cel_move_cnt grid, up on an axis
                        // moving positive and down on one moving negative. With a grid of 30, 47
                        // becomes 60 moving right and 30 moving left.
                        xw = (ox + l)/65536;
                        yw = (oy + m)/65536;

                        ox = ox/65536;
                        oy = oy/65536;

                        if (v > 0) {
                            xw = ((xw+(60/cel_move_cnt-1))/(60/gameSystem.cel_move_cnt))*(60/gameSystem.cel_move_cnt);
                            ox = ((ox+(60/cel_move_cnt-1))/(60/gameSystem.cel_move_cnt))*(60/gameSystem.cel_move_cnt);
                        }
                        else if (v < 0) {
                            xw = (xw/(60/cel_move_cnt))*(60/cel_move_cnt);
                            ox = (ox/(60/cel_move_cnt))*(60/cel_move_cnt);
                        }
                        if (w > 0) {
                            yw = ((yw+(60/cel_move_cnt-1))/(60/gameSystem.cel_move_cnt))*(60/gameSystem.cel_move_cnt);
                            oy = ((oy+(60/cel_move_cnt-1))/(60/gameSystem.cel_move_cnt))*(60/gameSystem.cel_move_cnt);
                        }
                        else if (w < 0) {
                            yw = (yw/(60/gameSystem.cel_move_cnt))*(60/gameSystem.cel_move_cnt);
                            oy = (oy/(60/gameSystem.cel_move_cnt))*(60/gameSystem.cel_move_cnt);
                        }

                        // chkf collects any reason to refuse: a character at the probe point whose
                        // move type is KEY_DIR_2 or that passes Scr_event_go_chk_sub, a nonzero
                        // map_fal_chk, or a talk_chk mode 99 result from 0 to atrWlk[3].
                        chkf = false;
                        ix = talk_chk(app, num, (short)xw, (short)yw, (sbyte)k, 0);
                        if (ix != -1) {
                            if (app.gchr_move_type[ix] == gameSystem.KEY_DIR_2) {
                                chkf = true;
                            }
                            else {
                                chkf = Scr_event_go_chk_sub(app, (short)ix, 1);
                            }
                        }
                        if (!chkf) {
                            if (map_fal_chk(app, num) != 0) {
                                chkf = true;
                            }
                            else {
                                ix = talk_chk(app, num, (short)xw, (short)yw, (sbyte)k, 99);
                                if (ix >= 0 && app.atrWlk[3] > 0 && ix <= app.atrWlk[3]) {
                                    chkf = true;
                                }
                            }
                        }
                        if (!chkf) {
                            // A map result below atrWlk[1] without bit 8192 counts as open.
                            b = mov_hit_chk(app, num, (short)xw, (short)yw, app.ply_fmov_muki[num], 0);
                            // For facings with bit value 4 set, the cell at that facing's first
                            // nuru_chk_tbl offset is also tested, and a blocked cell there becomes
                            // 8192 so the test below fails.
                            if ((app.ply_fmov_muki[num] & 4) != 0 && b < app.atrWlk[1] && (b & 8192) == 0) {
                                int dx;
                                int dy;
                                sbyte ed = app.ply_fmov_muki[num];
                                dx = ((app.gchr_x[num]+this.nuru_chk_tbl[ed][0][0])/(60/cel_move_cnt))*(60/cel_move_cnt);
                                dy = ((app.gchr_y[num]+this.nuru_chk_tbl[ed][0][1])/(60/cel_move_cnt))*(60/cel_move_cnt);
                                b = mov_hit_chk(app, num, (short)dx, (short)dy, ed, 0);
                                if (b >= app.atrWlk[1]) {
                                    b = 8192;
                                }
                            }
                            // The walk continues only when open and either the script lock is on,
                            // or there is no skill button, no old_select_out_flg and, for player
                            // index 1, no joyTrg bit 26 or 27.
                            if (b < app.atrWlk[1] && (b & 8192) == 0 && (Scr_lock_chk(app) || (app.ply_nor_skill_button == 0 && this.old_select_out_flg == 0 && !(app.plyIdx == 1 && (app.joyTrg & ((1L<<26)|(1L<<27))) != 0)))) {
                                // The player is placed at the overshot position and given the
                                // grid-aligned ox/oy as its new target, so the next call keeps
                                // moving without a stop.
                                app.gchr_x[num] = (short)(app.ply_fmov_x[num]/65536);
                                app.gchr_y[num] = (short)(app.ply_fmov_y[num]/65536);
                                app.gchr_object_x[num] = (short)ox;
                                app.gchr_object_y[num] = (short)oy;
                                app.player_walk_end_flg = (sbyte)(app.player_walk_end_flg & -5);
                                shared_data.sys_window_flg |= KEY_DIR_2;
                                a = 255;
                                if (app.atrWlk[5] > 0) {
                                    b = talk_chk(app, num, (short)xw, (short)yw, app.ply_fmov_muki[num], 3);
                                    if (b > app.atrWlk[3] && b <= app.atrWlk[5] && !spike_chk(app)) {
                                        srip_spc_key_set(app);
                                    }
                                }
                                boots_ctrl(app);
                            }
                        }
                        else {
                            // A refusal returns 0 rather than 2.
                            a = 0;
                        }
                    }
                }
                // An arrival that is not continued drops the overshoot by resyncing ply_fmov to
                // the integer position.
                if (a != 255) {
                    app.ply_fmov_x[num] = app.gchr_x[num]*65536;
                    app.ply_fmov_y[num] = app.gchr_y[num]*65536;
                    if (mode == 1) {
                        if (app.atrWlk[5] > 0) {
                            b = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
                            if (b > app.atrWlk[3] && b <= app.atrWlk[5] && !spike_chk(app)) {
                                srip_spc_key_set(app);
                            }
                        }
                        boots_ctrl(app);
                    }
                }
            }
            else if (app.gchr_char_type[num] == 4 && (app.gchr_flg[num] & (1<<25)) != 0) {
                b = hit_chk(app, app.gchr_x[num], app.gchr_y[num], 0, 0);
                if (b >= app.atrWlk[5]) {
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] = app.gchr_flg[num] & ~((1<<25)|(1<<7));
                }
            }
        }
        // While the player moves with both bit values 2 and 128 set in scr_hensu[1434], its speed
        // and facing are copied to chr_ind_spd and chr_ind_muki.
        if (a == 255 && num == app.plyIdx && (app.scr_hensu[1434] & 130) == 130) {
            app.chr_ind_spd = h;
            app.chr_ind_muki = app.ply_fmov_muki[num];
        }
        if (app.gchr_move_type[num] == 0 && num == app.plyIdx) {
            ply_buf_update(app);
            app.ply_buf_chk = 0;
        }
        return a;
    }
    /// <summary>
    /// Returns 1 when a probe sequence in nuru_chk_tbl[vec] finds an open spot, 2 when the player's
    /// probe meets a type 1 character with image 1 that char_atr_chk accepts, and 0 otherwise; the
    /// last probe stays in nuru_xw, nuru_yw and nuru_vec.
    /// </summary>
    private int chr_nuru_move_chk(gameSystem.GameLib app, int num, int vec, int speed) {
        // Nothing is probed with a pending next position while sys_save[KEY_DIR_14] is 0, for a
        // nonzero character type, with SYS_KEY_BUTTON_MOVE_END set, or while worpWalkOld is
        // positive.
        if ((app.sys_save[gameSystem.KEY_DIR_14] == 0 && app.ply_next_pos_x != -1) || app.gchr_char_type[num] != 0 || (app.gchr_flg[num] & gameSystem.SYS_KEY_BUTTON_MOVE_END) != 0 || app.worpWalkOld > 0) {
            return 0;
        }
        if (app.gchr_char_type[num] == 0) {
            // A ply_fal_flg of 2 or more, or bit value 128 in scr_hensu[1434], also stops the
            // probe, as does bit 18 of gchr_flg below.
            if (app.ply_fal_flg >= 2 || (app.scr_hensu[1434] & 128) != 0) {
                return 0;
            }
        }
        if ((app.gchr_flg[num] & (1<<18)) != 0) {
            return 0;
        }
        int a;
        int b;
        int d = 0;
        app.nuru_vec = 0;
        int e;
        int f = 0;
        // Speeds above one grid step start at row 0; slower ones start at row 2.
        if (speed > 60/cel_move_cnt) {
            e = 0;
        }
        else {
            e = 2;
        }
        while (true) {
            // A nonzero f (a -1 kept from squ_hit_chk when gctrl_ex_worp_hit_chk reported a hit)
            // skips the probes until the next marker row.
            if (f == 0) {
                // Each row's offset is added to the position and rounded down to the grid; row 0
                // only records this point, later rows are tested.
                app.nuru_xw = (short)((app.gchr_x[num]+this.nuru_chk_tbl[vec][e][0])/(60/cel_move_cnt)*(60/gameSystem.cel_move_cnt));
                a = app.nuru_xw;
                app.nuru_yw = (short)((app.gchr_y[num]+this.nuru_chk_tbl[vec][e][1])/(60/cel_move_cnt)*(60/gameSystem.cel_move_cnt));
                b = app.nuru_yw;
                app.nuru_vec = this.nuru_chk_tbl[vec][e][2];
                if (e > 0) {
                    // For move facings 0 to 3 the tested point is shifted one grid step in that
                    // facing.
                    if (app.gchr_move_muki[num] <= 3) {
                        a = muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num], 60/cel_move_cnt);
                        b = muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num], 60/cel_move_cnt);
                    }
                    // On open land the box is checked for characters: with none found (-1) and
                    // gctrl_ex_worp_hit_chk returning 0, the whole check ends with 0.
                    if (land_hit_chk(app, num, a, b) != 0) {
                        f = squ_hit_chk(app, num, a, b, 0);
                        if (f == -1 && gctrl_ex_worp_hit_chk(app, num, (short)a, (short)b) == 0) {
                            return 0;
                        }
                        if (f >= 0) {
                            // A character found there ends the check with 0 if it is type 4 or
                            // scr_flg[KEY_DIR_1] is set, and decides the result when its image
                            // number is 1; any other character is passed over by resetting f.
                            if (app.gchr_char_type[f] == 4 || app.scr_flg[gameSystem.KEY_DIR_1] != 0) {
                                return 0;
                            }
                            {
                                sbyte h = app.gchr_image_num[f];

                                if (h == 1) {
                                    if (app.gchr_char_type[num] == 0 && app.gchr_char_type[f] == 1 && char_atr_chk(app, app.plyIdx, app.nuru_vec, f)) {
                                        return 2;
                                    }
                                    else {
                                        return 0;
                                    }
                                }
                            }
                            f = 0;
                        }
                    }
                }
            }
            e++;
            // At a -2 marker the last recorded probe is tested with mov_hit_chk unless f already
            // holds a value: blocked moves on, open returns 1. Any other marker returns 1 if f is
            // negative, ends with 0 if its second entry is -1, and otherwise moves on.
            if (this.nuru_chk_tbl[vec][e][0] == -1) {
                if (this.nuru_chk_tbl[vec][e][1] == -2) {
                    if (f == 0) {
                        f = mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec&3), 0);
                    }
                    if (f < 0 || f >= app.atrWlk[1] || (f & 8192) != 0) {
                        e++;
                        f = 0;
                    }
                    else {
                        d = 1;
                        break;
                    }
                }
                else {
                    if (f < 0) {
                        d = 1;
                        break;
                    }
                    else {
                        if (this.nuru_chk_tbl[vec][e][1] == -1)
                            break;
                        else {
                            e++;
                            f = 0;
                        }
                    }
                }
            }
        }
        return d;
    }
    /// <summary>
    /// Returns the index of a character whose box overlaps num's box placed at (x, y), or -1 if
    /// none; mod 2 instead counts every overlap in squ_hit_cnt and returns the highest-index one.
    /// The probe box is shrunk by one unit on each side, so a 60-wide box at x 120 covers 121 to
    /// 178 and misses a box starting at 179.
    /// </summary>
    private int squ_hit_chk(gameSystem.GameLib app, int num, int x, int y, int mod) {
        int a;
        int b;
        int d;
        int e;
        int f;
        int g;
        int h;
        int i;
        int l;
        int m;
        int p = -1;
        b = x + (app.gchr_atr_size_x[num] - 2);
        d = y + (app.gchr_atr_size_y[num] - 2);
        x++;
        y++;
        m = 0;
        if (num == app.plyIdx && (app.scr_hensu[1434] & gameSystem.KEY_DIR_SC_UP) != 0) {
            m = 1;
        }
        app.squ_hit_cnt = 0;
        // The scan runs from the highest index down, so the highest index wins; when nothing hits,
        // a ends at -1.
        a = app.eveChrCnt - 1;
        while (a >= 0) {
            // Skipped: num itself, ply_act_num, ply_sub_num, characters outside chk_scr_area, dead
            // ones and those with flag KEY_DIR_18.
            if (a != num && a != app.ply_act_num && a != app.ply_sub_num) {
                e = b;
                f = d;
                if (chk_scr_area(app, a, app.gchr_x[a], app.gchr_y[a], 0, 0) && gchr_chk_life(app, a) && (app.gchr_flg[a] & gameSystem.KEY_DIR_18) == 0) {
                    // Types 2, 9, 11 and KEY_DIR_SC_UP count only when mod is nonzero, and then
                    // use a fixed 60-unit box.
                    if (mod != 0 || (app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 9 && app.gchr_char_type[a] != 11 && app.gchr_char_type[a] != KEY_DIR_SC_UP)) {
                        g = app.gchr_x[a];
                        h = app.gchr_y[a];
                        if (app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 9 && app.gchr_char_type[a] != 11 && app.gchr_char_type[a] != KEY_DIR_SC_UP) {
                            i = app.gchr_x[a] + (app.gchr_atr_size_x[a] - 1);
                            l = app.gchr_y[a] + (app.gchr_atr_size_y[a] - 1);
                        }
                        else {
                            i = app.gchr_x[a] + 59;
                            l = app.gchr_y[a] + 59;
                        }
                        // Inclusive overlap test on both axes.
                        if (x <= i && e >= g && y <= l && f >= h) {
                            if (mod == 2) {
                                if (app.squ_hit_cnt == 0) {
                                    p = a;
                                }
                                app.squ_hit_cnt++;
                            }
                            else
                                break;
                        }
                    }
                }
            }
            a--;
        }
        // With mod 2 a has run to -1, so the first hit kept in p is returned.
        if (mod == 2) {
            a = p;
        }
        return a;
    }
    /// <summary>
    /// Returns 1 when num's box placed at (x, y) may stand on the map and 0 otherwise. It visits
    /// the four corners in the order move_point_tbl2 gives for gchr_muki &amp; 3 and stops at the
    /// first corner whose value reaches atrWlk[1]; a == 4 after the loop means every corner passed.
    /// </summary>
    private int land_hit_chk(gameSystem.GameLib app, int num, int x, int y) {
        int a;
        int b;
        int d;
        int e;
        int f;
        int up;
        int uv;
        int g;
        int h;
        int i;
        int l;
        int m;
        int p;
        int r;
        int s;
        int u = 0;
        // p/r are the box's right and bottom offsets: corner code 1 adds p, 2 adds r, 3 both and 0
        // neither. b/d is the corner at the new position and e/f the same corner at the current
        // position.
        p = app.gchr_atr_size_x[num] - 1;
        r = app.gchr_atr_size_y[num] - 1;
        g = app.gchr_muki[num]&3;
        a = 0;
        while (a < 4) {
            b = x;
            d = y;
            e = app.gchr_x[num];
            f = app.gchr_y[num];
            switch (this.move_point_tbl2[g][a]) {
            case 1:
                {
                    b += p;
                    e += p;
                    break;
                }
            case 2:
                {
                    d += r;
                    f += r;
                    break;
                }
            case 3:
                {
                    b += p;
                    d += r;
                    e += p;
                    f += r;
                    break;
                }
            
            }
            // Map cells are 60 units wide, so a corner at x 179 lies in column 2.
            l = b/60;
            m = d/60;
            // A negative coordinate, or one that map_over_chk rejects, is blocked at once.
            if (b < 0 || d < 0 || map_over_chk(app, num, l, m)) {
                h = app.atrWlk[1];
                break;
            }
            h = map_hit_get(app, num, l, m);
            i = app.map_dat_height[l][m] & gameSystem.KEY_DIR_1;
            s = map_hit_get(app, num, e/60, f/60);
            // When both the current and the new cell are at least atrWlk[KEY_DIR_9], the new
            // cell's height bits must match the height stored for this corner in gchr_height, or
            // the move is blocked.
            if (s >= app.atrWlk[gameSystem.KEY_DIR_9] && h >= app.atrWlk[gameSystem.KEY_DIR_9] && i != app.gchr_height[num][this.move_point_tbl2[g][a]]) {
                h = app.atrWlk[1];
                break;
            }
            // Cells above atrWlk[KEY_DIR_8] whose height bits are below KEY_DIR_1 get a shape test
            // chosen by value range: hedge_hit_chk up to atrWlk[11], L_hit_chk up to
            // atrWlk[KEY_DIR_1], blk_hit_chk up to atrWlk[KEY_DIR_5]. A negative result makes the
            // corner open.
            if (h > app.atrWlk[gameSystem.KEY_DIR_8] && i < gameSystem.KEY_DIR_1) {
                if (h <= app.atrWlk[11]) {
                    if (hedge_hit_chk(app, h, this.move_point_tbl2[g][a], e, f, b, d, l, m) < 0) {
                        h = 0;
                    }
                }
                else if (h <= app.atrWlk[gameSystem.KEY_DIR_1]) {
                    if (L_hit_chk(app, h, this.move_point_tbl2[g][a], e, f, b, d, l, m) < 0) {
                        h = 0;
                    }
                }
                else if (h <= app.atrWlk[gameSystem.KEY_DIR_5]) {
                    if (blk_hit_chk(app, h, this.move_point_tbl2[g][a], x, y, p, r, l, m) < 0) {
                        h = 0;
                    }
                }
            }
            else if (i >= gameSystem.KEY_DIR_1) {
                if (toti_kaidan_chk(app, h)) {
                    u = 1;
                }
            }
            if (h >= app.atrWlk[1]) {
                break;
            }
            a++;
        }
        if (a == 4) {
            if (u != 0) {
                return 0;
            }
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Returns 1 if the spot one full 60-unit step ahead in gchr_muki is open land with no
    /// overlapping character.
    /// </summary>
    private int presence_chk(gameSystem.GameLib app, int num) {
        int a = muki_pos_get(app, 0, app.gchr_x[num], app.gchr_muki[num], 60);
        int b = muki_pos_get(app, 1, app.gchr_y[num], app.gchr_muki[num], 60);
        if (land_hit_chk(app, num, a, b) != 0 && squ_hit_chk(app, num, a, b, 0) < 0) {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Returns pos with its size clamped to spd and its sign kept: pos -7 with spd 4 gives -4, and
    /// pos 3 with spd 4 gives 3.
    /// </summary>
    private int ply_mov_add_get(gameSystem.GameLib app, int pos, int spd) {
        int a;
        int b;
        a = b = pos;
        if (a < 0) {
            a *= -1;
        }
        if (a > spd) {
            a = spd;
        }
        if (b < 0) {
            a *= -1;
        }
        return a;
    }
    /// <summary>
    /// Acts only for characters with bit 0 of gchr_flg set. The slot in scr_hensu[269+pidx], when 0
    /// or 1, picks where hp is stored in scr_hensu[1452+slot]; while bit value 2 of scr_hensu[1434]
    /// is set, the partner also writes its position to scr_hensu[1448/1450+pidx] and clears
    /// ply_sub_mov_flg.
    /// </summary>
    private void ply_status_set(gameSystem.GameLib app, int pidx, int mode) {
        int a = app.scr_hensu[269+pidx];
        if ((app.gchr_flg[pidx] & 1) != 0) {
            if (a >= 0 && a < 2) {
                app.scr_hensu[1452+a] = app.gchr_hp[pidx];
            }
            if (pidx == app.ply_sub_num && (app.scr_hensu[1434] & 2) != 0) {
                app.scr_hensu[1448+pidx] = app.gchr_x[pidx];
                app.scr_hensu[1450+pidx] = app.gchr_y[pidx];
                app.ply_sub_mov_flg = 0;
            }
        }
    }
    /// <summary>
    /// Returns 1 for every input.
    /// </summary>
    private int gchr_shadow_disp(gameSystem.GameLib app, int num, int ChrX, int ChrY) {
        return 1;
    }
    private void ply_buf_update(gameSystem.GameLib app) {
    }
    private void ply_buf_chg(gameSystem.GameLib app, int x, int y, int mod) {
    }
    /// <summary>
    /// Returns an action code: -1 for none, 2 when player 0 is beside character 1, 3 for another
    /// character of nonzero type, and 4 in place of 2 or 3 when the player faces 1. While bit
    /// KEY_DIR_SC_UP of scr_hensu[1434] is set, it returns 5 if a throw check succeeds and 100 if
    /// not.
    /// </summary>
    private int ply_act_chk(gameSystem.GameLib app, int num) {
        int a;
        int b;
        int d;
        int e = -1;
        if (num < 2) {
            a = (num+1)*2;
        }
        else {
            a = 0;
        }
        if ((app.scr_hensu[1434] & KEY_DIR_SC_UP) == 0 && app.ply_fal_flg != 2) {
            if (app.plyIdx == 0) {
                if (num == 1) {
                    // The angle from the player to character 1 is split into eight steps, shifted
                    // by one and halved, giving a facing from 0 to 3 that the player is turned to
                    // when close enough.
                    b = sub_deg_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
                    d = ((b/gameSystem.KEY_DIR_31+1)&7)/2;
                    // Close enough means chr_dis_get at most 68 and x positions less than 60 apart
                    // (the KEY_DIR_16 terms cancel); success also clears bit value 2 of
                    // scr_hensu[1434].
                    if (chr_dis_get(app, app.plyIdx, num, 1) <= 68) {
                        int f = app.gchr_x[app.plyIdx]+gameSystem.KEY_DIR_16-(app.gchr_x[num]+gameSystem.KEY_DIR_16);
                        if (f < 0) {
                            f *= -1;
                        }
                        if (f < 60) {
                            app.scr_hensu[1434] &= ~(1<<1);
                            e = 2;
                            app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.ply_fmov_muki[app.plyIdx] = (sbyte)d;
                        }
                    }
                }
                else if (app.gchr_char_type[num] != 0) {
                    e = 3;
                }
                if (app.gchr_muki[app.plyIdx] == 1) {
                    if (e == 2 || e == 3) {
                        e = 4;
                    }
                }
            }
        }
        else if ((app.scr_hensu[1434] & KEY_DIR_SC_UP) != 0) {
            ply_status_init(app);
            // The throw is first tried with the distance for the carried character's weight, then
            // for non-players with a negative one-grid-step offset, then with distance 0 for the
            // partner or the bomb character.
            e = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num]%10], 0);
            if (e <= 0) {
                if (app.ply_act_num >= 2) {
                    e = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num]%10], -(60/gameSystem.cel_move_cnt));
                }
                if (e <= 0) {
                    if (app.ply_act_num == app.ply_sub_num || app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx) {
                        e = chr_throw_chk(app, app.ply_act_num, 0, 0);
                    }
                }
            }
            // Success clears bits 10, 3 and 2 of scr_hensu[1434].
            if (e > 0) {
                e = 5;
                app.scr_hensu[1434] &= ~((1<<10)+(1<<3)+(1<<2));
            }
            else {
                e = 100;
            }
        }
        return e;
    }
    /// <summary>
    /// Starts action act for character num and writes targets into the pair at index h of
    /// ply_act_mov_pos or ply_act_mov_sub (x at h, y at h+1), where h is 2 for slot 0, 4 for slot 1
    /// and 0 for others. syswindow_key_on_wait grows by 4 even when the call returns early, which
    /// happens for act 10 on a partner with bit value 4 set or for a player with hp 0.
    /// </summary>
    private void ply_act_init(gameSystem.GameLib app, int num, int act) {
        shared_data.syswindow_key_on_wait += 4;
        int a;
        int b;
        int d;
        int e;
        int up;
        int f;
        short g;
        int h;
        if (num < 2) {
            if (act == 10 && num == app.ply_sub_num && (app.scr_hensu[1434] & 4) != 0) {
                return;
            }
            h = (num+1)*2;
            if (num == app.plyIdx && app.gchr_hp[num] == 0) {
                return;
            }
        }
        else {
            h = 0;
        }
        app.ply_act_time_out = 0;
        // Act 4 only records the action and a target y a quarter of num's height above the
        // player's target y.
        if (act == 4) {
            app.ply_act_flg = act;
            app.ply_act_num = num;
            app.gchr_flg[num] |= gameSystem.USER_KEY_BUTTON_MAX;
            app.ply_act_mov_pos[h+1] = (short)(app.gchr_object_y[app.plyIdx]-app.gchr_atr_size_y[num]/4);
        }
        else if (act == 2 || act == 3) {
            // Acts 2 and 3 need bit KEY_DIR_SC_UP clear. They set bit value 4 or 8 and send num
            // from its bottom centre toward the player's target x centre, 8 below its top, at
            // speed 10 * KEY_DIR_18.
            if ((app.scr_hensu[1434] & KEY_DIR_SC_UP) == 0) {
                app.ply_act_flg = act;
                app.ply_act_num = num;
                if (act == 2) {
                    app.scr_hensu[1434] |= 4;
                }
                else {
                    app.scr_hensu[1434] |= 8;
                }
                a = app.gchr_object_x[num]+app.gchr_atr_size_x[num]/2;
                b = app.gchr_object_y[num]+(app.gchr_atr_size_y[num]-1);
                app.ply_act_mov_pos[h] = (short)(app.gchr_object_x[app.plyIdx]+app.gchr_atr_size_x[app.plyIdx]/2);
                app.ply_act_mov_pos[h+1] = (short)(app.gchr_object_y[app.plyIdx]+8);
                g = sub_deg_get(app, a, b, app.ply_act_mov_pos[h], app.ply_act_mov_pos[h+1]);
                f = 10;
                chr_spd_set(app, num, g, f*gameSystem.KEY_DIR_18);
                app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx];
                app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num];
            }
        }
        else if (act == 5 || act == 10) {
            // Acts 5 and 10 keep at least KEY_DIR_8 of key wait and branch on the player's facing:
            // odd facings give flag 6 with a target above the player and an upward speed, even
            // facings give flag 7 with a horizontal speed.
            if (shared_data.syswindow_key_on_wait < gameSystem.KEY_DIR_8) {
                shared_data.syswindow_key_on_wait = gameSystem.KEY_DIR_8;
            }
            snd_req_sub(app, gameSystem.KEY_DIR_17, 1);
            e = app.gchr_muki[app.plyIdx];
            app.throw_ofs = 0;
            if ((e&1) == 1) {
                app.ply_act_flg = 6;
                if (e == 1) {
                    if (act == 10) {
                        app.ply_act_mov_sub[h+1] = (short)(app.gchr_y[app.plyIdx]-60-60/cel_move_cnt*2);
                        app.ply_act_mov_sub[h] = app.gchr_x[app.plyIdx];
                        app.gchr_spd_y[num] = -10;
                    }
                    else if (num == app.ply_sub_num) {
                        // For the partner, a stored target more than 8 units from the player on
                        // either axis gives the far target with speed -10; otherwise it gets the
                        // near one-grid target with speed -5.
                        int i = app.ply_act_mov_pos[(num+1)*2]-app.gchr_x[app.plyIdx];
                        int l = app.ply_act_mov_pos[(num+1)*2+1]-app.gchr_y[app.plyIdx];
                        if (i < 0) {
                            i *= -1;
                        }
                        if (l < 0) {
                            l *= -1;
                        }
                        if (i > 8 || l > 8) {
                            app.ply_act_mov_sub[h+1] = (short)(app.gchr_y[app.plyIdx]-gameSystem.KEY_ALL_WORK_IDX-60/gameSystem.cel_move_cnt);
                            app.ply_act_mov_sub[h] = app.gchr_x[app.plyIdx];
                            app.gchr_spd_y[num] = -10;
                        }
                        else {
                            app.ply_act_mov_sub[h] = app.gchr_x[app.plyIdx];
                            app.ply_act_mov_sub[h+1] = (short)(app.gchr_y[app.plyIdx]-60/cel_move_cnt);
                            app.gchr_spd_y[num] = -5;
                        }
                    }
                    else {
                        app.ply_act_mov_sub[h+1] = (short)(app.gchr_y[app.plyIdx]-gameSystem.KEY_ALL_WORK_IDX-60/cel_move_cnt);
                        app.ply_act_mov_sub[h] = app.gchr_x[app.plyIdx];
                        app.gchr_spd_y[num] = -10;
                    }
                }
                else if (e == 3) {
                    app.ply_act_mov_sub[h] = app.gchr_x[app.plyIdx];
                    app.ply_act_mov_sub[h+1] = (short)(app.gchr_y[app.plyIdx]-60/cel_move_cnt);
                    app.gchr_spd_y[num] = -5;
                }
            }
            else {
                app.throw_ofs = app.gchr_y[app.plyIdx]-app.gchr_y[num];
                app.ply_act_flg = 7;
                app.ply_act_ach_cnt = 0;
                if (num == app.plyIdx) {
                    app.ply_act_ach_max = 4;
                }
                else {
                    // The step count grows with the distance in 60-unit cells: under 3 cells gives
                    // 5 steps, 3 cells gives 6, and 4 or more gives 7; the player itself uses 4.
                    d = app.gchr_x[num]-app.ply_act_mov_pos[h];
                    if (d < 0) {
                        d *= -1;
                    }
                    d /= 60;
                    app.ply_act_ach_max = 5;
                    if (d >= 4) {
                        app.ply_act_ach_max = 7;
                    }
                    else if (d >= 3) {
                        app.ply_act_ach_max = 6;
                    }
                }
                // The per-step x speed splits the distance evenly, e.g. target 300 with player
                // target x 60 and 6 steps gives 40; integer division drops any remainder.
                app.gchr_spd_x[num] = (short)((app.ply_act_mov_pos[h]-app.gchr_object_x[app.plyIdx])/app.ply_act_ach_max);
            }
        }
        else if (act == 9) {
            app.ply_act_flg = act;
        }
        else if (act == 8) {
            // Act 8 sets bit value 2 and stores for both players (scr_hensu[299] & 63) shifted
            // left 2, ORed with scr_hensu[300], e.g. 5 and 2 give 22; it also saves the partner's
            // hp and target position.
            int m = app.scr_hensu[269+app.ply_sub_num];
            app.scr_hensu[1434] |= 2;
            app.scr_hensu[1464+app.plyIdx] = (short)((app.scr_hensu[299]&63)<<2 | app.scr_hensu[300]);
            app.scr_hensu[1464+app.ply_sub_num] = app.scr_hensu[1464+app.plyIdx];
            if (m >= 0 && m < 2) {
                app.scr_hensu[1452+m] = app.gchr_hp[app.ply_sub_num];
            }
            app.scr_hensu[1448+app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
            app.scr_hensu[1450+app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
        }
        else if (act >= 11 && act <= gameSystem.KEY_DIR_SC_DN) {
            // Acts 11 to KEY_DIR_SC_DN are set up again only for a new character or a new act.
            if (num != app.ply_act_num || app.ply_act_flg != act) {
                shared_data.sys_key_req_wait = gameSystem.KEY_DIR_1;
                // A player joining a running act 11 sets bit 12 instead of playing the sound, and
                // takes its own fall position as its target, which also overwrites chr_eve_pos.
                if (num < 2 && app.ply_act_flg == 11) {
                    if (num != app.ply_act_num) {
                        app.scr_hensu[1434] |= (1<<12);
                    }
                }
                else {
                    snd_req_sub(app, gameSystem.KEY_DIR_SC_DN, 1);
                }
                app.ply_act_mov_pos[h] = app.chr_eve_pos_x;
                app.ply_act_mov_pos[h+1] = app.chr_eve_pos_y;
                if (num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num) {
                    app.chr_eve_pos_x = app.ply_act_mov_pos[h] = app.chr_eve_pos_fall_x[num];
                    app.chr_eve_pos_y = app.ply_act_mov_pos[h+1] = app.chr_eve_pos_fall_y[num];
                }
                app.ply_act_flg = act;
                // num is then sent toward chr_eve_pos at one grid step times KEY_DIR_18, and the
                // draw zoom and fall values are reset.
                g = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y);
                chr_spd_set(app, num, g, 60/cel_move_cnt*gameSystem.KEY_DIR_18);
                app.draw_chr_zoom = 100;
                app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
                app.draw_fall_line = 0;
                app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
                app.chr_eve_fal_siz = -1;
                app.inhala_dis = 100;
                // Without bit 12, the previous actor is kept in old_ply_act_num only while bit
                // value 8 is set, num becomes the actor and bit KEY_DIR_18 is set. With bit 12, a
                // non-player takes over as actor, while the player only sets the bit.
                if ((app.scr_hensu[1434] & (1<<12)) == 0) {
                    if ((app.scr_hensu[1434] & 8) != 0) {
                        app.old_ply_act_num = app.ply_act_num;
                    }
                    else {
                        app.old_ply_act_num = -1;
                    }
                    app.ply_act_num = num;
                    app.scr_hensu[1434] |= gameSystem.KEY_DIR_18;
                }
                else if (num != app.plyIdx) {
                    app.ply_act_num = num;
                }
                else {
                    app.scr_hensu[1434] |= gameSystem.KEY_DIR_18;
                }
            }
        }
    }
}
