/*
 * Draws the main field menu: ten animated icon buttons, an optional tweet button, the party status
 * and the time and gold panels. The same code runs the moving-floor and ice-floor logic for up to
 * two tracked characters, and does equipment, stat and quest lookups. The floor code shares two
 * slots in mov_yuka_chk_chr, where 200 marks an empty slot, with a per-slot step vector in
 * mov_yuka_x/mov_yuka_y. mov_yuka_chk_init must run first so the player sits in slot 0, and
 * mov_yuka_ctrl_chr_set/clr add and remove other characters. The jidou_ and ice_ checkers then
 * push each character that has arrived one 60-pixel tile further by moving its target
 * gchr_object_x/y. chr_soubi_keep snapshots equipment, which ijyou_soubi_chk later uses to restore
 * any slot whose item number lies outside its category's range.
 */
using UnityEngine;
using System;


public partial class gameSystem
{
    /// <summary>
    /// Direction codes stored in gchr_move_muki: 0 to 3 are the straight directions and 4 to 7 the
    /// diagonals. The ice code tests for a diagonal with one range check from MOVE_RIGHT_UP to
    /// MOVE_RIGHT_DOWN, so the diagonals must stay contiguous.
    /// </summary>
    public const int MOVE_DOWN = 3;
    public const int MOVE_LEFT = 2;
    public const int MOVE_LEFT_DOWN = 6;
    public const int MOVE_LEFT_UP = 5;
    public const int MOVE_RIGHT = 0;
    public const int MOVE_RIGHT_DOWN = 7;
    public const int MOVE_RIGHT_UP = 4;
    public const int MOVE_UP = 1;
    // Per tile set: {ice tile pattern or -1 for none, layer}.
    public int[][] KyukaTbl = { new int[] { -1, 0 } };
    // Per tile set: {first and last moving-floor tile pattern (-1 none), layer}.
    public int[][] MyukaTbl = { new int[] { -1, -1, 0 } };
    /// <summary>
    /// Per character, a row of weapon type codes: get_wep_type returns entry 0, and
    /// get_wep_type_tbl_idx searches entries 0 to 2.
    /// </summary>
    public int[][] chr_soubi_wep_tbl;
    /// <summary>
    /// Draws one frame of the main menu. flg bits 524288, 8192 and 16 suppress the button grid, and
    /// bit 16 also switches the party panel to its selection variant. mode must be 0 for any status
    /// panels to be drawn.
    /// </summary>
    private void menu_main_draw(GameLib app, int mode, int flg)
    {
        int idx, tmp, tmp2, sft_y, sft2_y, dsp_flg, i, j, y, g, x, k;
        int tmp3 = 0;
        int xx, yy;
        int[] max_par = new[] { 0, 0 };


        int[] btn_p_tbl = { 1, -1, -1, 3, -1, -1, 0, KEY_DIR_19, -1, -1, -1, KEY_DIR_11 };

        yy = xx = 0;
        sft_y = 0;
        // The background goes first so that the buttons and panels below are drawn over it.
        draw_menu_back(app);

        // The ten buttons and the tweet button appear only when none of the three suppressing flg
        // bits is set and character selection is not showing.
        if ((flg & (524288 | 8192 | 16)) == 0 && app.show_chr_sel == 0)
        {
            for (idx = 0; idx < 10; idx++)
            {
                // Buttons sit in two rows of five, 180 pixels apart: idx 7 lands in column 2 at
                // KEY_DIR_SHARP + 360 and, being 5 or more, in the second row at y 284.
                x = KEY_DIR_SHARP + ((idx % 5) * 180);


                y = 104;

                if (idx >= 5)
                {
                    y += 180;
                }

                g = y;

                tmp = 100;

                // While menu_act_time is non-zero the buttons animate. Each button's own delay
                // menu_move_time[idx] gives it a step tmp2, whose square times 4 (capped at 100)
                // is its vertical offset.
                if (app.menu_act_time != 0)
                {
                    if (idx < 5)
                    {
                        // With a negative act time, tmp2 is act time plus delay, clamped to 0 or
                        // below. For example, act -4 and delay 1 give -3, an offset of 36.
                        if (app.menu_act_time < 0)
                        {
                            tmp2 = app.menu_act_time + app.menu_move_time[idx];

                            if (tmp2 > 0)
                            {
                                tmp2 = 0;
                            }
                        }
                        else
                        {
                            // With a positive act time, tmp2 counts down from 5 as act time passes
                            // the delay, floored at 0. Act 2 and delay 0 give 3, an offset of 36;
                            // act 5 gives 0, the button at rest.
                            tmp2 = 5 - (app.menu_act_time - app.menu_move_time[idx]);

                            if (tmp2 < 0)
                            {
                                tmp2 = 0;
                            }
                        }

                        yy = (tmp2 * tmp2) * 4;

                        if (yy > 100)
                        {
                            yy = 100;
                        }

                        // The top row is pushed down by the offset, while the bottom-row branch
                        // below pulls its buttons up by the same amount.
                        y += yy;
                    }
                    else
                    {
                        if (app.menu_act_time < 0)
                        {
                            tmp2 = app.menu_act_time + app.menu_move_time[idx];

                            if (tmp2 > 0)
                            {
                                tmp2 = 0;
                            }
                        }
                        else
                        {
                            tmp2 = 5 - (app.menu_act_time - app.menu_move_time[idx]);

                            if (tmp2 < 0)
                            {
                                tmp2 = 0;
                            }
                        }

                        yy = (tmp2 * tmp2) * 4;

                        if (yy > 100)
                        {
                            yy = 100;
                        }

                        y -= yy;
                    }

                    // Values of -2 and below are made positive so both directions share the fade
                    // rule. Only steps of 3 or more then reduce the button's alpha tmp, to (5 -
                    // tmp2) * KEY_DIR_16, reaching 0 at step 5 and beyond.
                    if (tmp2 < -1)
                    {
                        tmp2 *= -1;
                    }

                    if (tmp2 >= 3)
                    {
                        tmp = tmp - (100 - ((5 - tmp2) * KEY_DIR_16));

                        if (tmp < 0)
                        {
                            tmp = 0;
                        }
                    }
                }

                // tmp2 now becomes the button's brightness percentage. It is raised for the
                // selected button only when no animation is running.
                tmp2 = 100;

                if (idx == app.selMnu && app.menu_act_time == 0)
                {
                    // With the option at sys_save[KEY_DIR_17] on and the tweet button not focused,
                    // the selected button takes its pulsing percentage from icade_col_par_get.
                    if (app.sys_save[KEY_DIR_17] != 0 && twitter_button_flg == 0)
                    {
                        tmp2 = icade_col_par_get();
                    }

                    if (app.show_chr_sel == 1)
                    {
                        tmp2 = 150;
                    }
                }

                // Button 9 gets a fixed brightness while crack_flg is set, still scaled by the
                // pulse when it is the focused selection.
                if (shared_data.crack_flg != 0 && idx == 9)
                {
                    tmp2 = KEY_DIR_ANA_ALL;

                    if (idx == app.selMnu && app.sys_save[KEY_DIR_17] != 0 && twitter_button_flg == 0)
                    {
                        tmp2 = (tmp2 * icade_col_par_get()) / 100;
                    }
                }

                // tmp3 is the button's id passed to draw_menu_icon_button, offset by 14 in the
                // menu and by KEY_DIR_6 during character selection. It is forced to 0 while a
                // dialog is open or a tweet request is pending.
                tmp3 = (((app.show_chr_sel == 0) ? 14 : KEY_DIR_6) + idx);

                if (app.dialogFlg != 0)
                {
                    tmp3 = 0;
                }

                if (twitter_req_stat != 0)
                {
                    tmp3 = 0;
                }

                draw_menu_icon_button(app, fld_menu_idx_tbl[idx], x + 9, y, 100, tmp3, tmp, tmp2, 0, 0, 0, 0);
            }

            // The tweet button is drawn only when sys_save[74] is set. It is highlighted in yellow
            // and gets bit 14 added to its window flags when it has focus and no tweet request is
            // outstanding.
            if (app.sys_save[74] != 0)
            {
                tmp = 8;
                tmp2 = 0;

                __setColor(app, 0xFFFFFF);

                setShadowColor(app, 0);

                if (twitter_button_flg != 0 && app.sys_save[KEY_DIR_17] != 0 && twitter_req_stat == 0)
                {
                    __setColor(app, 0xFFFF00);

                    tmp |= (1 << 14);
                }

                draw_win_cur_area(app, 370, 460, 220, 64, tmp, tmp2, 100, 34);


                // The label is chosen by the japan language flag, as in the other text drawn here.
                if (japan == true)
                {
                    drawString_sub(app, "ツイートする", 480, 478, 9);
                }
                else
                {
                    drawString_sub(app, "Tweet", 480, 478, 9);
                }
            }
        }

        // tmp and tmp2 select which party members party_stat_draw marks, and -1 means none.
        tmp = tmp2 = -1;

        if (app.show_chr_sel != 0)
        {
            tmp = app.show_chr;

            // On menu entry 1, tmp2 keeps the shown character. tmp keeps it only when selSys is 2
            // with sys_save[KEY_DIR_17] on.
            if (app.selMnu == 1)
            {
                tmp2 = tmp;

                if (app.selSys != 2 || app.sys_save[KEY_DIR_17] == 0)
                {
                    tmp = -1;
                }
            }
        }

        // Status panels are skipped entirely when mode is non-zero or sub_cock_draw_cancel_flg is
        // set.
        if (mode == 0 && app.sub_cock_draw_cancel_flg == 0)
        {
            // The time and gold panel shows in the plain menu, and also on menu entry 8 even
            // during character selection.
            if (((flg & 16) == 0 && app.show_chr_sel == 0) || app.selMnu == 8)
            {
                time_gold_draw(app, 0, 430);
            }

            if ((flg & 16) == 0)
            {
                // Once character selection is active and the menu has stopped animating, the party
                // panel is replaced by a header window plus a single-character panel for show_chr.
                if (app.menu_act_time != 0 || app.show_chr_sel == 0)
                {
                    party_stat_draw(app, tmp, tmp2, 0, 0, sft_y);
                }
                else
                {
                    window_draw(app, 0, 54, 960, 136, 1, 3, 100);


                    setFont(0, KEY_DIR_16);

                    __setColor(app, 0xFFFFFF);

                    setShadowColor(app, 0);

                    // The header string index defaults to 3, and menu entries 2, 5 and 6 map to
                    // 33, 0 and 1 respectively.
                    tmp2 = 3;

                    if (app.selMnu == 2)
                    {
                        tmp2 = 33;
                    }
                    else if (app.selMnu == 5)
                    {
                        tmp2 = 0;
                    }
                    else if (app.selMnu == 6)
                    {
                        tmp2 = 1;
                    }

                    if (japan == true)
                    {
                        drawString_sub(app, menu_sel_str_tbl[tmp2][0], 480, 106, 9);
                    }
                    else
                    {
                        drawString_sub(app, e_menu_sel_str_tbl[tmp2][0], 480, 106, 9);
                    }

                    party_stat_draw(app, app.show_chr, -1, 3, 0, 0);
                }
            }
            else
            {
                // mnuFlg bits 13 and 7 mark an item-use state: item_use_mode 6 or 2 passes 99, and
                // otherwise the chosen user selUse is passed.
                if ((app.mnuFlg & ((1 << 13) | (1 << 7))) != 0 && app.dialogFlg == 0)
                {
                    if (app.item_use_mode == 6 || app.item_use_mode == 2)
                    {
                        tmp = 99;
                    }
                    else
                    {
                        tmp = app.selUse;
                    }
                }
                else if (app.selMnu == 1 && app.dialogFlg == 0)
                {
                    tmp3 = 1;
                }

                // In the item-use states the party panel is not drawn here at all.
                if ((app.mnuFlg & ((1 << 13) | (1 << 7))) == 0)
                {
                    party_stat_draw(app, tmp, tmp2, 0, tmp3, 0);
                }

            }
        }

        String tmps;

    }

    /// <summary>
    /// Returns the floor slot (0 or 1) holding character cidx, or -1 when it is not tracked.
    /// </summary>
    private int mov_yuka_ctrl_idx_get(GameLib app, int cidx)
    {
        int i;

        for (i = 0; i < 2; i++)
        {
            if (app.mov_yuka_chk_chr[i] == cidx)
            {
                return i;
            }
        }

        return -1;
    }


    /// <summary>
    /// Registers cidx in a floor slot and returns the slot, or -1 when both slots hold other
    /// characters.
    /// </summary>
    private int mov_yuka_ctrl_chr_set(GameLib app, int cidx)
    {
        int i;
        int idx = -1;

        // A free slot (200) is remembered only if it is the first one seen. A slot already holding
        // cidx wins and ends the search, so a character is never stored twice even when slot 0 is
        // free and slot 1 holds it.
        for (i = 0; i < 2; i++)
        {
            if (app.mov_yuka_chk_chr[i] == 200)
            {
                if (idx == -1)
                {
                    idx = i;
                }
            }
            else
            {
                if (app.mov_yuka_chk_chr[i] == cidx)
                {
                    idx = i;

                    break;
                }
            }
        }

        if (idx != -1)
        {
            app.mov_yuka_chk_chr[idx] = (short)cidx;
        }

        return idx;
    }
    /// <summary>
    /// Frees the slot of cidx and zeroes its step vector so a later occupant starts at rest.
    /// Returns the freed slot or -1.
    /// </summary>
    private int mov_yuka_ctrl_chr_clr(GameLib app, int cidx)
    {
        int i;

        for (i = 0; i < 2; i++)
        {
            if (app.mov_yuka_chk_chr[i] == cidx)
            {
                app.mov_yuka_chk_chr[i] = 200;
                app.mov_yuka_x[i] = 0;
                app.mov_yuka_y[i] = 0;

                return i;
            }
        }

        return -1;
    }
    /// <summary>
    /// Returns 1 while character cidx is on a moving-floor or ice tile at a tile boundary, or while
    /// it is still being carried or walking toward its target. Otherwise it returns 0, including
    /// for untracked non-player characters.
    /// </summary>
    private int mov_yuka_chk(GameLib app, int cidx)
    {
        int i, hit, ptn_no;
        int ctrl_idx = 0;

        // The player is not looked up and uses slot 0, which relies on mov_yuka_chk_init having
        // placed plyIdx there.
        if (cidx != app.plyIdx)
        {
            ctrl_idx = mov_yuka_ctrl_idx_get(app, cidx);

            if (ctrl_idx == -1)
            {
                return 0;
            }
        }

        hit = 0;

        // Floors act only when scr_hensu[299] exceeds 2. For the player, scr_hensu[304] and
        // scr_hensu[1109] must also both be 0.
        if (app.scr_hensu[299] > 2 && (cidx != app.plyIdx || (app.scr_hensu[304] == 0 && app.scr_hensu[1109] == 0)))
        {
            // The row of MyukaTbl and KyukaTbl is chosen by the current map's tile set index.
            int png_no = gctrl_map_png_idx_get(app);

            ptn_no = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], MyukaTbl[png_no][2]);

            // This is entered when the tile is within the configured moving-floor range or the
            // slot already has a step vector.
            if ((MyukaTbl[png_no][0] != -1 && ptn_no >= MyukaTbl[png_no][0] && ptn_no <= MyukaTbl[png_no][1]) || (app.mov_yuka_x[ctrl_idx] != 0 || app.mov_yuka_y[ctrl_idx] != 0))
            {
                // Only grid-aligned positions count: x 120 passes (120 % 60 == 0) while x 130 does
                // not. The tile must be one of the first four patterns from the range start, the
                // four direction tiles.
                if (app.gchr_x[cidx] % 60 == 0 && app.gchr_y[cidx] % 60 == 0)
                {
                    for (i = 0; i < 4; i++)
                    {
                        if (ptn_no == MyukaTbl[png_no][0] + i)
                        {
                            hit = 1;

                            break;
                        }
                    }
                    if (hit != 0)
                    {
                        return hit;
                    }
                }
            }

            // The ice check samples the layer given in KyukaTbl and needs an aligned position
            // exactly on the ice pattern.
            if (KyukaTbl[png_no][0] != -1 || app.mov_yuka_x[ctrl_idx] != 0 || app.mov_yuka_y[ctrl_idx] != 0)
            {
                ptn_no = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], KyukaTbl[png_no][1]);

                if (app.gchr_x[cidx] % 60 == 0 && app.gchr_y[cidx] % 60 == 0 && ptn_no == KyukaTbl[png_no][0])
                {
                    hit = 1;
                }

            }

            // Otherwise the character still counts as moving if its slot has a step vector or its
            // target differs from its current position.
            if (hit == 0)
            {

                if (app.mov_yuka_x[ctrl_idx] != 0 || app.mov_yuka_y[ctrl_idx] != 0 || app.gchr_object_x[cidx] != app.gchr_x[cidx] || app.gchr_object_y[cidx] != app.gchr_y[cidx])
                {
                    hit = 1;
                }

            }
        }

        return hit;
    }

    /// <summary>
    /// Per frame, hands each tracked character that has reached its target to the moving-floor
    /// step. Nothing happens while scr_hensu[299] is 2 or less.
    /// </summary>
    private void jidou_yuka_mov_chk(GameLib app)
    {
        int i, cidx;

        if (app.scr_hensu[299] <= 2)
        {
            return;
        }

        for (i = 0; i < 2; i++)
        {

            cidx = app.mov_yuka_chk_chr[i];

            // Only occupied slots whose index differs from plyIdx, and whose character stands
            // exactly on its target, are processed, so no character is pushed mid-step.
            if (cidx != 200 && i != app.plyIdx && app.gchr_object_x[cidx] == app.gchr_x[cidx] && app.gchr_object_y[cidx] == app.gchr_y[cidx])
            {
                jidou_yuka_mov_chk_sub(app, cidx, i);
            }
        }
    }

    /// <summary>
    /// Applies moving-floor tiles to character cidx in slot midx. Patterns first, first+1, first+2
    /// and first+3 push right, up, left and down by one 60-pixel tile. The push is done by
    /// advancing the target gchr_object_x/y and setting the movement flags.
    /// </summary>
    private void jidou_yuka_mov_chk_sub(GameLib app, int cidx, int midx)
    {
        int ptn_no, png_no, sp, tmp2;
        sbyte ctr_flg_fog = 0;
        sp = 60;

        png_no = gctrl_map_png_idx_get(app);

        // The tile is sampled at the centre of the character's tile (+30, +30) so a partly moved
        // sprite still reads the tile it mostly covers.
        ptn_no = map_ptn_no_get(app, app.gchr_x[cidx] + (sp / 2), app.gchr_y[cidx] + (sp / 2), MyukaTbl[png_no][2]);

        if ((MyukaTbl[png_no][0] != -1 && ptn_no >= MyukaTbl[png_no][0] && ptn_no <= MyukaTbl[png_no][1]) || (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0))
        {
            // Any route in progress is reset before the floor takes over movement.
            GSYS.route_ctrl_init(1);
            ply_next_pos_init(app);

            tmp2 = 0;

            // A new push starts only when the coordinate across the travel direction is aligned.
            // That coordinate is first snapped on the target, so a right/left tile with y 95 gives
            // a target y of (95 + 30) / 60 * 60 = 120.
            if (app.mov_yuka_x[midx] == 0 && app.mov_yuka_y[midx] == 0)
            {
                if (ptn_no == MyukaTbl[png_no][0] || ptn_no == MyukaTbl[png_no][0] + 2)
                {
                    app.gchr_object_y[cidx] = (short)(((app.gchr_y[cidx] + (sp / 2)) / sp) * sp);
                }
                else if (ptn_no == MyukaTbl[png_no][0] + 1 || ptn_no == MyukaTbl[png_no][0] + 3)
                {
                    app.gchr_object_x[cidx] = (short)(((app.gchr_x[cidx] + (sp / 2)) / sp) * sp);
                }

                if ((ptn_no == MyukaTbl[png_no][0] + 1 || ptn_no == MyukaTbl[png_no][0] + 3) && app.gchr_x[cidx] % sp == 0 || (ptn_no == MyukaTbl[png_no][0] || ptn_no == MyukaTbl[png_no][0] + 2) && app.gchr_y[cidx] % sp == 0)
                {
                    tmp2 = 1;
                }
            }
            else
            {
                tmp2 = 1;
            }

            // A slot already moving keeps being updated. Its vector follows the tile now
            // underneath, so a chain of arrows can change direction tile by tile.
            if (tmp2 != 0)
            {
                // Flag bit 2048, which the ice code sets while sliding, is noted in ctr_flg_fog so
                // that an arrow tile can still push a sliding character.
                if (ptn_no == MyukaTbl[png_no][0])
                {
                    app.mov_yuka_x[midx] = (short)sp;
                    app.mov_yuka_y[midx] = 0;

                    app.gchr_move_muki[cidx] = MOVE_RIGHT;

                    if ((app.gchr_flg[cidx] & 2048) != 0)
                    {
                        ctr_flg_fog = 1;
                    }
                }
                else if (ptn_no == MyukaTbl[png_no][0] + 1)
                {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = (short)(-sp);

                    app.gchr_move_muki[cidx] = MOVE_UP;

                    if ((app.gchr_flg[cidx] & 2048) != 0)
                    {
                        ctr_flg_fog = 1;
                    }
                }
                else if (ptn_no == MyukaTbl[png_no][0] + 2)
                {
                    app.mov_yuka_x[midx] = (short)(-sp);
                    app.mov_yuka_y[midx] = 0;

                    app.gchr_move_muki[cidx] = MOVE_LEFT;

                    if ((app.gchr_flg[cidx] & 2048) != 0)
                    {
                        ctr_flg_fog = 1;
                    }
                }
                else if (ptn_no == MyukaTbl[png_no][0] + 3)
                {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = (short)sp;

                    app.gchr_move_muki[cidx] = MOVE_DOWN;

                    if ((app.gchr_flg[cidx] & 2048) != 0)
                    {
                        ctr_flg_fog = 1;
                    }
                }
                else if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) != 0)
                {
                    // Off the arrow tiles and with the SYS_KEY_BUTTON_MOVE_END bit set, the push
                    // ends and the movement bits 1024 and 64 are cleared.
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 0;

                    app.gchr_flg[cidx] &= ~(1024 | 64);
                }
            }
        }

        // The push is applied unless the character is sliding on ice and no arrow tile redirected
        // it this frame.
        if ((app.gchr_flg[cidx] & 2048) == 0 || ctr_flg_fog == 1)
        {
            if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
            {
                app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
                app.gchr_object_y[cidx] += app.mov_yuka_y[midx];

                // Both target coordinates are snapped to the nearest multiple of 60, so rounding
                // never lets a carried character drift off the grid.
                app.gchr_object_x[cidx] = (short)(((app.gchr_object_x[cidx] + (sp / 2)) / sp) * sp);
                app.gchr_object_y[cidx] = (short)(((app.gchr_object_y[cidx] + (sp / 2)) / sp) * sp);

                // Carried speed is twice the normal per-step distance: with a cel_move_cnt of 4 it
                // would be (60 / 4) * 2 = 30.
                app.gchr_spd[cidx] = (short)((60 / cel_move_cnt) * 2);

                app.gchr_flg[cidx] |= (1024 | 64);

                // For the player, pending key direction changes and jidou_muki are cleared so
                // input cannot fight the push.
                if (cidx == app.plyIdx)
                {
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;

                    app.jidou_muki = -1;
                }
            }
        }
    }
    /// <summary>
    /// Per frame, hands each tracked character that has reached its target to the ice step. The
    /// player's slot is skipped while scr_hensu[304] or scr_hensu[1109] is non-zero.
    /// </summary>
    private void ice_yuka_mov_chk(GameLib app)
    {
        int i, cidx;

        if (app.scr_hensu[299] <= 2)
        {
            return;
        }

        for (i = 0; i < 2; i++)
        {
            if ((cidx = app.mov_yuka_chk_chr[i]) != 200)
            {
                if (i != app.plyIdx || (app.scr_hensu[304] == 0 && app.scr_hensu[1109] == 0))
                {
                    if (app.gchr_object_x[cidx] == app.gchr_x[cidx] && app.gchr_object_y[cidx] == app.gchr_y[cidx])
                    {
                        ice_yuka_mov_chk_sub(app, cidx, i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Slides character cidx in slot midx across ice. It is skipped entirely while mnuFlg bit 32 is
    /// set.
    /// </summary>
    private void ice_yuka_mov_chk_sub(GameLib app, int cidx, int midx)
    {

        if ((app.mnuFlg & 32) == 0)
        {
            int hit, ptn_no, x, y, x2, y2, move_cnt, png_no, move_dir, move_dir2;
            int sp = 60;

            if (app.scr_hensu[299] <= 2)
            {

                return;
            }

            png_no = gctrl_map_png_idx_get(app);

            // The ice layer is sampled at the tile centre, as in the moving-floor step.
            ptn_no = map_ptn_no_get(app, app.gchr_x[cidx] + (sp / 2), app.gchr_y[cidx] + (sp / 2), KyukaTbl[png_no][1]);

            if (KyukaTbl[png_no][0] != -1 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
            {
                // On an ice tile the character keeps going in its facing direction, one tile per
                // arrival, until something blocks it.
                if (ptn_no == KyukaTbl[png_no][0])
                {
                    x = y = 0;

                    GSYS.route_ctrl_init(1);
                    ply_next_pos_init(app);

                    // Each of the eight directions maps to a full-tile offset of plus or minus 60
                    // on one or both axes.
                    if (app.gchr_move_muki[cidx] == MOVE_RIGHT)
                    {
                        x = sp;
                        y = 0;
                    }
                    else if (app.gchr_move_muki[cidx] == MOVE_UP)
                    {
                        x = 0;
                        y = -sp;
                    }
                    else if (app.gchr_move_muki[cidx] == MOVE_LEFT)
                    {
                        x = -sp;
                        y = 0;
                    }
                    else if (app.gchr_move_muki[cidx] == MOVE_DOWN)
                    {
                        x = 0;
                        y = sp;
                    }
                    else if (app.gchr_move_muki[cidx] == MOVE_RIGHT_UP)
                    {
                        x = sp;
                        y = -sp;
                    }
                    else if (app.gchr_move_muki[cidx] == MOVE_RIGHT_DOWN)
                    {
                        x = sp;
                        y = sp;
                    }
                    else if (app.gchr_move_muki[cidx] == MOVE_LEFT_UP)
                    {
                        x = -sp;
                        y = -sp;
                    }
                    else if (app.gchr_move_muki[cidx] == MOVE_LEFT_DOWN)
                    {
                        x = -sp;
                        y = sp;
                    }
                    hit = 0;

                    // The offset shrinks by 60 / cel_move_cnt per blocked try until a free spot is
                    // found. With a cel_move_cnt of 4, the tries are 60, 45, 30 and 15 pixels, and
                    // if all are blocked hit stays 1.
                    for (move_cnt = 0; move_cnt < cel_move_cnt; move_cnt++)
                    {
                        hit = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + x), (short)(app.gchr_y[cidx] + y), app.gchr_move_muki[cidx], 0);

                        // A hit value at or above atrWlk[1], or one with bit 8192 set, counts as
                        // blocked.
                        if ((hit >= app.atrWlk[1]) || ((hit & 8192) != 0))
                        {
                            hit = 1;
                        }
                        else
                        {
                            hit = 0;

                            break;
                        }

                        if (hit != 0)
                        {
                            if (x != 0)
                            {
                                if (x > 0)
                                {
                                    x = x - (sp / cel_move_cnt);
                                }
                                else
                                {
                                    x = x + (sp / cel_move_cnt);
                                }
                            }

                            if (y != 0)
                            {
                                if (y > 0)
                                {

                                    y = y - (sp / cel_move_cnt);



                                }
                                else
                                {
                                    y = y + (sp / cel_move_cnt);
                                }
                            }
                        }
                    }

                    // A blocked diagonal slide falls back to one axis. The horizontal part is
                    // tested first with a single small step, then the vertical part, and the first
                    // free one becomes the new straight direction.
                    if (hit != 0 && app.gchr_move_muki[cidx] >= MOVE_RIGHT_UP && app.gchr_move_muki[cidx] <= MOVE_RIGHT_DOWN)
                    {

                        hit = 0;

                        if (app.gchr_move_muki[cidx] == MOVE_RIGHT_UP)
                        {
                            x = sp;
                            y = -sp;

                            x2 = (sp / cel_move_cnt);
                            y2 = -(sp / cel_move_cnt);

                            move_dir = MOVE_UP;
                            move_dir2 = MOVE_RIGHT;
                        }
                        else if (app.gchr_move_muki[cidx] == MOVE_RIGHT_DOWN)
                        {
                            x = sp;
                            y = sp;

                            x2 = (sp / cel_move_cnt);
                            y2 = (sp / cel_move_cnt);

                            move_dir = MOVE_DOWN;
                            move_dir2 = MOVE_RIGHT;
                        }
                        else if (app.gchr_move_muki[cidx] == MOVE_LEFT_UP)
                        {
                            x = -sp;
                            y = -sp;

                            x2 = -(sp / cel_move_cnt);
                            y2 = -(sp / cel_move_cnt);

                            move_dir = MOVE_UP;
                            move_dir2 = MOVE_LEFT;
                        }
                        else
                        {
                            x = -sp;
                            y = sp;

                            x2 = -(sp / cel_move_cnt);
                            y2 = (sp / cel_move_cnt);

                            move_dir = MOVE_DOWN;
                            move_dir2 = MOVE_LEFT;
                        }


                        hit = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + x2), app.gchr_y[cidx], app.gchr_move_muki[cidx], 0);


                        if ((hit >= app.atrWlk[1]) || ((hit & 8192) != 0))
                        {
                            hit = mov_hit_chk(app, cidx, app.gchr_x[cidx], (short)(app.gchr_y[cidx] + y2), app.gchr_move_muki[cidx], 0);



                            if ((hit >= app.atrWlk[1]) || ((hit & 8192) != 0))
                            {
                                hit = 1;
                            }
                            else
                            {
                                hit = 0;

                                // Only vertical is free, so the direction turns up or down and x
                                // is dropped while y keeps its full tile.
                                app.gchr_move_muki[cidx] = (sbyte)move_dir;

                                x = 0;
                            }
                        }
                        else
                        {

                            hit = 0;

                            // Horizontal is free, so the direction turns left or right and y is
                            // dropped.
                            app.gchr_move_muki[cidx] = (sbyte)move_dir2;

                            y = 0;
                        }




                        // The shrinking search is repeated on the straightened vector.
                        if (hit == 0)
                        {
                            for (move_cnt = 0; move_cnt < cel_move_cnt; move_cnt++)
                            {
                                hit = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + x), (short)(app.gchr_y[cidx] + y), app.gchr_move_muki[cidx], 0);

                                if ((hit >= app.atrWlk[1]) || ((hit & 8192) != 0))
                                {
                                    hit = 1;
                                }
                                else
                                {
                                    hit = 0;

                                    break;
                                }

                                if (hit != 0)
                                {
                                    if (x != 0)
                                    {
                                        if (x > 0)
                                        {
                                            x = x - (sp / cel_move_cnt);
                                        }
                                        else
                                        {
                                            x = x + (sp / cel_move_cnt);
                                        }
                                    }

                                    if (y != 0)
                                    {
                                        if (y > 0)
                                        {

                                            y = y - (sp / cel_move_cnt);



                                        }
                                        else
                                        {
                                            y = y + (sp / cel_move_cnt);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A free result becomes the slot's step vector. When nothing is free the slide
                    // stops and bits 2048 and 64 are cleared.
                    if (hit == 0)
                    {
                        app.mov_yuka_x[midx] = (short)x;
                        app.mov_yuka_y[midx] = (short)y;
                    }
                    else
                    {
                        app.mov_yuka_x[midx] = 0;
                        app.mov_yuka_y[midx] = 0;

                        app.gchr_flg[cidx] &= ~(2048 | 64);
                    }
                }
                else
                {
                    // Leaving ice while sliding ends the slide, and the landing target is recorded
                    // as ply_old_x/ply_old_y.
                    if ((app.gchr_flg[cidx] & 2048) != 0)
                    {
                        app.mov_yuka_x[midx] = 0;
                        app.mov_yuka_y[midx] = 0;

                        app.gchr_flg[cidx] &= ~(2048 | 64);




                        app.ply_old_x = app.gchr_object_x[cidx];
                        app.ply_old_y = app.gchr_object_y[cidx];





                    }
                }
            }

            // The step is applied unless the SYS_KEY_BUTTON_MOVE_END bit is set. Only the axis of
            // a straight move is snapped to the grid, so diagonal slides keep their exact offsets.
            if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) == 0)
            {
                if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
                {
                    app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
                    app.gchr_object_y[cidx] += app.mov_yuka_y[midx];

                    if (app.gchr_move_muki[cidx] == MOVE_RIGHT || app.gchr_move_muki[cidx] == MOVE_LEFT)
                    {
                        app.gchr_object_x[cidx] = (short)(((app.gchr_object_x[cidx] + (sp / 2)) / sp) * sp);
                    }
                    else if (app.gchr_move_muki[cidx] == MOVE_UP || app.gchr_move_muki[cidx] == MOVE_DOWN)
                    {
                        app.gchr_object_y[cidx] = (short)(((app.gchr_object_y[cidx] + (sp / 2)) / sp) * sp);
                    }

                    // Bit 2048 marks the character as sliding, which the moving-floor step checks
                    // before pushing.
                    app.gchr_flg[cidx] |= (64 | 2048);

                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                }
            }
        }
        return;
    }
    /// <summary>
    /// Returns the cost of a skill. When sp is -1 it reads the character's stored value: the battle
    /// copy in battle, otherwise scr_hensu[410 + character] through the party slot map at
    /// scr_hensu[269 + idx], raised to at least 1.
    /// </summary>
    private int ace_shouhi_sp_get(GameLib app, int idx, int sp, int skl_idx)
    {
        int tmp;

        if (sp == -1)
        {
            if (app.battle_flg == true)
            {
                sp = app.btl_chr_sp_write[idx];
            }
            else
            {
                sp = app.scr_hensu[410 + app.scr_hensu[269 + idx]];
            }

            if (sp <= 0)
            {
                sp = 1;
            }
        }

        // In battle, a negative skl_idx on a character with btl_chr_flg2 bit 4096 costs nothing,
        // even when an explicit sp was given.
        if (skl_idx < 0 && app.battle_flg == true && (app.btl_chr_flg2[idx] & (4096)) != 0)
        {
            sp = 0;
        }

        return sp;
    }
    /// <summary>
    /// Returns entry 0 of the character's weapon type row; app and mode do not affect the result.
    /// </summary>
    private int get_wep_type(GameLib app, int chr, int mode)
    {

        return (chr_soubi_wep_tbl[chr][0]);
    }

    /// <summary>
    /// Returns where type sits among the first three entries of the character's row. type -1 means
    /// that character's entry 0. For a row {3, 5, 7}, type 7 gives 2, and an absent type such as 9
    /// falls back to 0.
    /// </summary>
    private int get_wep_type_tbl_idx(GameLib app, int chr, int type)
    {
        int i;
        int idx = -1;

        if (type == -1)
        {
            type = get_wep_type(app, chr, 0);
        }

        for (i = 0; i < 3; i++)
        {
            if (chr_soubi_wep_tbl[chr][i] == type)
            {
                break;
            }
        }

        if (i == 3)
        {
            i = 0;
        }

        idx = i;

        return idx;
    }

    /// <summary>
    /// Draws H:MM:SS with the seconds ending at x: hours at x-96, colons at x-80 and x-32, minutes
    /// at x-48. An hour of -1 draws dashes instead of all three fields.
    /// </summary>
    private void time_draw(GameLib app, int x, int y, int hour, int minute, int second)
    {
        int i;

        if (hour == -1)
        {
            for (i = 0; i < 3; i++)
            {
                // Japanese text uses full-width dash and colon characters, and English uses ASCII
                // ones.
                if (japan == true)
                {
                    drawString_sub(app, "－", x - 96 - (i * KEY_DIR_2), y, 8);
                }
                else
                {
                    drawString_sub(app, "-", x - 96 - (i * KEY_DIR_2), y, 8);
                }
            }
        }
        else
        {
            draw_kazu_str_sub(app, hour, 1, x - 96, y, 1, 8, 16);
        }

        if (japan == true)
        {
            drawString_sub(app, "：", x - 80, y, 8);
        }
        else
        {
            drawString_sub(app, ": ", x - 80, y, 8);
        }

        if (hour == -1)
        {
            for (i = 0; i < 2; i++)
            {
                if (japan == true)
                {
                    drawString_sub(app, "－", x - 48 - (i * KEY_DIR_2), y, 8);
                }
                else
                {
                    drawString_sub(app, "-", x - 48 - (i * KEY_DIR_2), y, 8);
                }
            }
        }
        else
        {
            draw_kazu_str_sub(app, minute, 2, x - 48, y, 1, 8, 16);
        }

        if (japan == true)
        {
            drawString_sub(app, "：", x - 32, y, 8);
        }
        else
        {
            drawString_sub(app, ": ", x - 32, y, 8);
        }

        if (hour == -1)
        {
            for (i = 0; i < 2; i++)
            {
                if (japan == true)
                {
                    drawString_sub(app, "－", x - (i * KEY_DIR_2), y, 8);
                }
                else
                {
                    drawString_sub(app, "-", x - (i * KEY_DIR_2), y, 8);
                }
            }
        }
        else
        {
            draw_kazu_str_sub(app, second, 2, x, y, 1, 8, 16);
        }
    }
    /// <summary>
    /// Draws the two currency panels at x, y and the play-time clock, which always sits at the
    /// fixed spot 897, 461 whatever x and y are.
    /// </summary>
    private void time_gold_draw(GameLib app, int x, int y)
    {
        long time;

        window_draw(app, x, y, 152, KEY_DIR_ALL, 1, 4, 100);
        window_draw(app, x, y + KEY_DIR_ANA_ALL2, 210, KEY_DIR_ALL, 1, 4, 100);

        __setColor(app, 0xFFFFFF);

        setShadowColor(app, 0);

        // In battle the first amount adds btl_shouhi_agp_num to the stored kakin_hensu value.
        if (app.battle_flg != true)
        {
            draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, x + 124 - 6, y + KEY_DIR_3 - 2, 1, 8, 16);
        }
        else
        {
            draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num, 1, x + 124 - 6, y + KEY_DIR_3 - 2, 1, 8, 16);
        }

        draw_ptn(app, 97, x + KEY_DIR_1, y + KEY_DIR_1);

        __setColor(app, 0xFFFFFF);

        draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, x + 183 - 6, y + KEY_DIR_ANA_ALL2 + KEY_DIR_3 - 2, 1, 8, 16);
        draw_ptn(app, 96, x + KEY_DIR_1, y + KEY_DIR_ANA_ALL2 + KEY_DIR_1);

        int hour, minute;
        // Game time is taken in milliseconds and split into whole units: 3,725,000 ms gives 3725
        // s, hour 1, remainder 125, minute 2, second 5. Hours are not capped.
        time = now_get_game_time(app) / 1000;


        hour = (int)((time) / 3600);
        time %= 3600;

        minute = (int)((time) / 60);
        time %= 60;

        time_draw(app, 897, 461, hour, minute, (int)time);
        draw_ptn(app, 84, 920, 446);

    }

    /// <summary>
    /// For each of six characters, puts back any equipment whose item number lies outside its
    /// category range. Weapons must be 115 to 194, armor 195 to 244 and accessories 245 to 294. The
    /// snapshot from chr_soubi_keep is used when it is in range, and -1 (empty) otherwise, so
    /// chr_soubi_keep must have run earlier.
    /// </summary>
    private void ijyou_soubi_chk(GameLib app)
    {
        int i, j, wep;

        for (i = 0; i < 6; i++)
        {
            for (j = 0; j < 4; j++)
            {
                wep = get_chr_wep_item_no(app, i, j);

                // A negative weapon number is left alone.
                if (wep >= 0)
                {
                    if (wep < 115 || wep >= 195)
                    {
                        if (app.keep_wep_tbl[i, j] < 115 || app.keep_wep_tbl[i, j] >= 195)
                        {
                            app.scr_hensu[soubi_idx_tbl[soubi_idx_sub_tbl[j]] + i] = -1;
                        }
                        else
                        {
                            app.scr_hensu[soubi_idx_tbl[soubi_idx_sub_tbl[j]] + i] = app.keep_wep_tbl[i, j];
                        }
                    }
                }
            }

            // Armor lives at scr_hensu[522 + character] and accessories at scr_hensu[530 +
            // character]. Each is checked only when not negative.
            if (app.scr_hensu[522 + i] >= 0)
            {
                if (app.scr_hensu[522 + i] < 195 || app.scr_hensu[522 + i] >= 245)
                {
                    if (app.keep_amr_tbl[i] < 195 || app.keep_amr_tbl[i] >= 245)
                    {
                        app.scr_hensu[522 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[522 + i] = app.keep_amr_tbl[i];
                    }
                }
            }

            if (app.scr_hensu[530 + i] >= 0)
            {
                if (app.scr_hensu[530 + i] < 245 || app.scr_hensu[530 + i] >= 295)
                {
                    if (app.keep_ace_tbl[i] < 245 || app.keep_ace_tbl[i] >= 295)
                    {
                        app.scr_hensu[530 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[530 + i] = app.keep_ace_tbl[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Snapshots the four weapon slots, armor and accessory of six characters from the same
    /// scr_hensu positions that ijyou_soubi_chk restores into.
    /// </summary>
    private void chr_soubi_keep(GameLib app)
    {
        int i, j;

        for (i = 0; i < 6; i++)
        {
            for (j = 0; j < 4; j++)
            {
                app.keep_wep_tbl[i, j] = app.scr_hensu[soubi_idx_tbl[soubi_idx_sub_tbl[j]] + i];
            }

            app.keep_amr_tbl[i] = app.scr_hensu[522 + i];
            app.keep_ace_tbl[i] = app.scr_hensu[530 + i];
        }
    }

    /// <summary>
    /// Returns a character's parameter for mode 0 to 9. Most modes sum a base, bonus and extra
    /// entry from blocks spaced 8 apart by character, and an unknown mode returns 0.
    /// </summary>
    private int chr_para_get(GameLib app, int chr, int mode)
    {
        int para = 0;

        // Modes 6 and 8 read values spread over two scr_hensu entries through sint_get2, and are
        // the only modes capped at 99999 rather than 9999.
        if (mode == 6)
        {
            para = sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr);
        }
        else if (mode == 8)
        {
            para = sint_get2(app, app.scr_hensu, 402 + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, 546 + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, 722 + chr, 1139 + chr);
        }
        else if (mode == 7)
        {
            para = app.scr_hensu[410 + chr];
        }
        else if (mode == 9)
        {
            para = app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr];
        }
        else if (mode == 0 || mode == 2)
        {
            para = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr];
        }
        else if (mode == 1 || mode == 3)
        {
            para = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr];

            // Mode 1 adds the equipped armor's defense from amr_def_tbl, indexed from 195: armor
            // 197 reads entry 2. Mode 3 is the same sum without it.
            if (mode == 1)
            {
                if (app.scr_hensu[522 + chr] >= 195)
                {
                    para += amr_def_tbl[app.scr_hensu[522 + chr] - 195];
                }
            }
        }
        else if (mode == 4)
        {
            para = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
        }
        else if (mode == 5)
        {
            para = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
        }

        // Only an upper cap is applied; negative sums pass through unchanged.
        if (mode == 2 || mode == 3 || mode == 4 || mode == 5)
        {
            if (para > 9999)
            {
                para = 9999;
            }


        }
        else if (mode == 6 || mode == 8)
        {
            if (para > 99999)
            {
                para = 99999;
            }
        }
        else
        {
            if (para > 9999)
            {
                para = 9999;
            }


        }

        return para;
    }

    /// <summary>
    /// Draws a status icon at full (100) scale with option 0, returning what the sub-call returns.
    /// </summary>
    private int sys_stat_ico_draw(GameLib app, int x, int y, int stat)
    {
        return (sys_stat_ico_draw_sub(app, x, y, stat, 0, 100));
    }

    /// <summary>
    /// Counts a treasure box toward a place's total in a four-entry table of {place number, count}.
    /// A place of -1 means the current place from scr_hensu[260].
    /// </summary>
    private void map_item_max_add(GameLib app, int tbox_pla_no, int tbox_idx)
    {
        int i;

        if (tbox_pla_no == -1)
        {
            tbox_pla_no = app.scr_hensu[260];
        }

        for (i = 0; i < 4; i++)
        {
            // The first entry that is empty (place 0) or already holds this place is used. When
            // all four hold other places, the box is neither counted nor mapped.
            if (app.map_item_max_keep_tbl[i][0] == 0 || app.map_item_max_keep_tbl[i][0] == tbox_pla_no)
            {
                if (tbox_pla_no == -1)
                {
                    tbox_pla_no = app.scr_hensu[260];
                }

                app.tbox_map_idx_tbl[tbox_idx] = ((sbyte)tbox_pla_no);
                app.map_item_max_keep_tbl[i][0] = (sbyte)tbox_pla_no;
                app.map_item_max_keep_tbl[i][1]++;

                break;
            }
        }
    }

    /// <summary>
    /// Returns the box count stored for a place, or 0 when the place is not in the table.
    /// </summary>
    private int map_item_max_get(GameLib app, int sav_pla_no)
    {
        int i, half_num = 0;

        for (i = 0; i < 4; i++)
        {
            if (app.map_item_max_keep_tbl[i][0] == sav_pla_no)
            {
                half_num = app.map_item_max_keep_tbl[i][1];

                break;
            }
        }

        return half_num;
    }


    /// <summary>
    /// Returns the position in have_item_list of the first entry whose state flag at scr_flg[400 +
    /// item] is 1. If there is none it looks for state 3, then state 2, and returns -1 when no
    /// entry matches.
    /// </summary>
    private short get_top_quest_no(GameLib app)
    {
        int i;
        short ret = -1;

        for (i = 0; i < app.have_item_list_max; i++)
        {
            if (app.scr_flg[400 + app.have_item_list[i]] == 1)
            {
                ret = (short)i;

                break;
            }
        }

        if (ret == -1)
        {
            for (i = 0; i < app.have_item_list_max; i++)
            {
                if (app.scr_flg[400 + app.have_item_list[i]] == 3)
                {
                    ret = (short)i;

                    break;
                }
            }

            if (ret == -1)
            {
                for (i = 0; i < app.have_item_list_max; i++)
                {
                    if (app.scr_flg[400 + app.have_item_list[i]] == 2)
                    {
                        ret = (short)i;

                        break;
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns the quest number, not its index, of the first quest in quest_narabi_tbl order whose
    /// flag is 1, or -1. Mode 0 scans entries 0 to 67 and any other mode scans from entry 110 to
    /// the end.
    /// </summary>
    private short get_now_quest(GameLib app, sbyte[] flg, int mode)
    {
        int i;

        int start_to_end = 0;

        int end = 68;

        if (mode != 0)
        {
            start_to_end = 110;

            end = quest_narabi_tbl.Length;
        }

        short ret = -1;

        for (i = start_to_end; i < end; i++)
        {
            if (flg[400 + quest_narabi_tbl[i]] == 1)
            {
                ret = quest_narabi_tbl[i];

                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Resets both floor slots to empty and at rest, then puts the player in slot 0. mov_yuka_chk
    /// assumes that placement for the player.
    /// </summary>
    private void mov_yuka_chk_init(GameLib app)
    {
        int i;

        for (i = 0; i < 2; i++)
        {
            app.mov_yuka_x[i] = 0;
            app.mov_yuka_y[i] = 0;
            app.mov_yuka_chk_chr[i] = 200;
        }

        app.mov_yuka_chk_chr[0] = app.plyIdx;

        return;
    }
}
