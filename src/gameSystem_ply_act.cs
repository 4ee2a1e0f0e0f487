/*
 * Runs one step per call of a character's special action, chosen by app.ply_act_flg, moving it
 * toward the target pair in ply_act_mov_pos and snapping it there when the step ends. Each move
 * writes both gchr_x/y and gchr_object_x/y, and for characters 0 and 1 also the ply_fmov_x/y
 * copies scaled by 65536, so all three stay in step. When an action finishes, ply_act_end clears
 * that action's bits in the flag word scr_hensu[1434] and sets ply_act_flg to -1. A landing check
 * may then start a script event, a new action or a lift save. ply_main_chg swaps control between
 * characters 0 and 1, saving position, HP and map in scr_hensu slots; the other methods test NPC
 * state, scroll bounds, distance and box overlap.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Rows of per-call y steps for mode 7. The row comes from ply_act_ach_max (5, 6 and 7 give
    /// rows 1, 2 and 3, anything else row 0) and the column from ply_act_ach_cnt, so each row used
    /// must hold at least ply_act_ach_max + 1 entries.
    /// </summary>
    public int[][] ply_act_ach_tbl;
    /// <summary>
    /// Advances character num by one step of the action in ply_act_flg. Returns 0 normally; 1 when
    /// the step is skipped or a mode-6 or mode-7 ending asks for it; 2 when landing started a
    /// script event. Inside the method, 99 marks a finished action that still needs the hit and
    /// talk checks at the end.
    /// </summary>
    private int ply_act_go(GameLib app, int num)
    {
        int wTail;
        int x1, y1, spd, wkVect, wk, mkx, mky, wseFlg, wkdis;
        int cnb, cnc, cnd;

        int ret = 0;
        int jmpNo;

        // jmpNo picks the target pair in ply_act_mov_pos: characters 0 and 1 use entries 2,3 and
        // 4,5, and every other character shares entries 0,1.
        if (num < 2)
        {
            jmpNo = (num + 1) * 2;

            // A controlled character with zero HP takes no action step.
            if ((num == app.plyIdx) && (app.gchr_hp[num] == 0))
            {
                return (1);
            }
        }
        else
        {
            jmpNo = 0;
        }

        wseFlg = 0;

        // Counts calls in the current phase. Modes 6, 7, 9 and the 11-and-up range end early once
        // it passes their limit, so an unreached target cannot hold them.
        app.ply_act_time_out++;

        // Characters above index 2 do not move while any KEY_DIR_2 bit of the flag word is set.
        if (num > 2)
        {
            if ((app.scr_hensu[1434] & KEY_DIR_2) != 0)
                return (1);
        }

        // While bit 4096 is set, only the controlled character moves.
        if ((app.scr_hensu[1434] & 4096) != 0)
        {
            if (num != app.plyIdx)
                return (1);
        }

        // Mode 4 drops the character 10 units per call until its y reaches the target y. It then
        // hands over through ply_act_init to mode 2 for character 1, or mode 3 otherwise.
        if (app.ply_act_flg == 4)
        {
            if (app.gchr_y[num] >= app.ply_act_mov_pos[jmpNo + 1])
            {
                if (num == 1)
                    app.ply_act_flg = 2;
                else
                    app.ply_act_flg = 3;

                ply_act_init(app, num, app.ply_act_flg);
            }
            else
            {
                spd = 10;
                app.gchr_y[num] = app.gchr_object_y[num] +=  (short)spd;
            }
        }
        else if ((app.ply_act_flg == 2) || (app.ply_act_flg == 3))
        {
            // x1,y1 is the foot point: the horizontal centre and bottom row of the attribute box.
            // For example, x 100, width 16, y 50 and height 24 give (108, 73).
            x1 = app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2);
            y1 = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);

            // Being within 8 units of the target on both axes counts as arrival. The box is placed
            // so its foot point sits exactly on the target, speeds are zeroed, and the mode
            // becomes -1 without calling ply_act_end.
            if ((x1 >= app.ply_act_mov_pos[jmpNo] - 8)
            && (x1 <= app.ply_act_mov_pos[jmpNo] + 8)
            && (y1 >= app.ply_act_mov_pos[jmpNo + 1] - 8)
            && (y1 <= app.ply_act_mov_pos[jmpNo + 1] + 8))
            {
                app.gchr_x[num] = app.gchr_object_x[num] =  (short)(app.ply_act_mov_pos[jmpNo] - (app.gchr_atr_size_x[num] / 2));
                app.gchr_y[num] = app.gchr_object_y[num] =  (short)(app.ply_act_mov_pos[jmpNo + 1] - (app.gchr_atr_size_y[num] - 1));

                if (num < 2)
                {
                    // Rebuilds the scaled copies from the snapped position so later movement
                    // starts from it.
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }

                app.gchr_spd_x[num] = app.gchr_spd_y[num] = 0;

                app.ply_act_flg = -1;
            }
            else
            {
                // Each axis moves only while it is outside the ±8 window: x by gchr_spd_x /
                // KEY_DIR_18 and y by gchr_spd_y / 32, with integer division truncating toward
                // zero.
                if ((x1 < app.ply_act_mov_pos[jmpNo] - 8)
                || (x1 > app.ply_act_mov_pos[jmpNo] + 8))
                {
                    app.gchr_x[num] = app.gchr_object_x[num] +=  (short)(app.gchr_spd_x[num] / KEY_DIR_18);

                    // When the speed is too small to give a whole step, the axis jumps straight to
                    // its target instead of stalling. For example, a y speed of 20 gives 20 / 32 =
                    // 0, so y jumps.
                    if ((app.gchr_spd_x[num] / KEY_DIR_18) == 0)
                    {
                        app.gchr_x[num] =  (short)(app.ply_act_mov_pos[jmpNo] - (app.gchr_atr_size_x[num] / 2));
                    }

                    if (num < 2)
                    {
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    }
                }

                if ((y1 < app.ply_act_mov_pos[jmpNo + 1] - 8)
                 || (y1 > app.ply_act_mov_pos[jmpNo + 1] + 8))
                {
                    app.gchr_y[num] = app.gchr_object_y[num] +=  (short)(app.gchr_spd_y[num] / 32);

                    if ((app.gchr_spd_y[num] / 32) == 0)
                    {
                        app.gchr_y[num] =  (short)(app.ply_act_mov_pos[jmpNo + 1] - (app.gchr_atr_size_y[num] - 1));
                    }

                    if (num < 2)
                    {
                        app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                    }
                }
            }
        }
        else if (app.ply_act_flg == 6)
        {
            // Modes 6 and 7 skip the partner character ply_sub_num while flag bit 4 is set.
            if ((num == app.ply_sub_num) && ((app.scr_hensu[1434] & 4) != 0))
            {
                return (1);
            }

            // throw_ofs shrinks by the size of the vertical speed each call and is clamped at
            // zero. For example, 10 with a speed of -4 becomes 6.
            if (app.throw_ofs > 0)
            {
                if (app.gchr_spd_y[num] > 0)
                    app.throw_ofs -= app.gchr_spd_y[num];
                else
                    app.throw_ofs += app.gchr_spd_y[num];
            }

            if (app.throw_ofs < 0)
                app.throw_ofs = 0;

            // Mode 6 is a two-phase arc. y moves by gchr_spd_y on every call, and x closes on the
            // target x by at most KEY_DIR_2 per call.
            app.gchr_y[num] = app.gchr_object_y[num] +=  (short)app.gchr_spd_y[num];

            // A nonzero ply_act_mov_sub[jmpNo + 1] is the turning y of the first phase. When y is
            // at or below that value, or time runs out, y is fixed there and the value is cleared
            // so the second phase starts.
            if (app.ply_act_mov_sub[jmpNo + 1] != 0)
            {
                wk = app.ply_act_mov_pos[jmpNo] - app.gchr_x[num];

                if (wk < 0)
                {
                    wk *= -1;

                    if (wk > KEY_DIR_2)
                        wk = KEY_DIR_2;

                    app.gchr_x[num] -= (short)wk;
                    app.gchr_object_x[num] = app.gchr_x[num];

                    if (num < 2)
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                }
                else if (wk > 0)
                {
                    if (wk > KEY_DIR_2)
                        wk = KEY_DIR_2;

                    app.gchr_x[num] +=  (short)wk;
                    app.gchr_object_x[num] = app.gchr_x[num];

                    if (num < 2)
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                }

                if ((app.ply_act_time_out > KEY_DIR_26) || (app.gchr_y[num] <= app.ply_act_mov_sub[jmpNo + 1]))
                {
                    app.ply_act_time_out = 0;

                    app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_sub[jmpNo + 1];
                    app.ply_act_mov_sub[jmpNo + 1] = 0;

                    // The reversed speed is halved when the controlled character faces direction 1
                    // and doubled otherwise. A speed of -8 becomes 4 or 16.
                    if (app.gchr_muki[app.plyIdx] == 1)
                        app.gchr_spd_y[num] =  (short)(app.gchr_spd_y[num] * -1 / 2);
                    else
                        app.gchr_spd_y[num] =  (short)(app.gchr_spd_y[num] * -1 * 2);
                }
            }
            else
            {
                // Same capped x step as in the first phase.
                wk = app.ply_act_mov_pos[jmpNo] - app.gchr_x[num];

                if (wk < 0)
                {
                    wk *= -1;

                    if (wk > KEY_DIR_2)
                        wk = KEY_DIR_2;

                    app.gchr_x[num] -= (short)wk;
                    app.gchr_object_x[num] = app.gchr_x[num];

                    if (num < 2)
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                }
                else if (wk > 0)
                {
                    if (wk > KEY_DIR_2)
                        wk = KEY_DIR_2;

                    app.gchr_x[num] +=  (short)wk;
                    app.gchr_object_x[num] = app.gchr_x[num];

                    if (num < 2)
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                }

                // The second phase ends after 40 calls or once y reaches the target y. The
                // character is snapped onto the target, and ret 99 requests the landing check
                // below.
                if ((app.ply_act_time_out > 40) || (app.gchr_y[num] >= app.ply_act_mov_pos[jmpNo + 1]))
                {
                    app.ply_act_time_out = 0;

                    // The flag word is copied before ply_act_end, which clears bits in it, so the
                    // branches below see the bits as they were.
                    wTail = app.scr_hensu[1434];

                    app.gchr_x[num] = app.gchr_object_x[num] = app.ply_act_mov_pos[jmpNo];
                    app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_pos[jmpNo + 1];

                    if (num < 2)
                    {
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                        app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                    }

                    ret = 99;

                    ply_act_end(app, num);

                    // For type-0 characters with no KEY_DIR_2 bit, bit 2 is set and control
                    // switches through ply_main_chg. Otherwise ply_buf_update runs three times and
                    // ret becomes 0 or 1 from bit 2, which skips the landing check.
                    if (app.gchr_char_type[num] == 0)
                    {
                        if ((wTail & KEY_DIR_2) == 0)
                        {
                            app.scr_hensu[1434] |= 2;
                            ply_main_chg(app);
                        }
                        else
                        {
                            ply_buf_update(app);
                            ply_buf_update(app);
                            ply_buf_update(app);

                            ply_trace(app);

                            ret = 0;

                            if ((wTail & 2) != 0)
                                ret = 1;
                        }
                    }
                    else if (app.gchr_char_type[num] == 1)
                    {
                        // A type-1 character left with damage -1 is reset to 0; the other endings
                        // do the same.
                        if (app.gchr_dmg[num] == -1)
                            app.gchr_dmg[num] = 0;
                    }
                }
            }
        }

        else if (app.ply_act_flg == 7)
        {
            if ((num == app.ply_sub_num) && ((app.scr_hensu[1434] & 4) != 0))
            {
                return (1);
            }

            if (app.throw_ofs > 0)
            {
                if (app.gchr_spd_y[num] > 0)
                    app.throw_ofs -= app.gchr_spd_y[num];
                else
                    app.throw_ofs += app.gchr_spd_y[num];
            }

            if (app.throw_ofs < 0)
                app.throw_ofs = 0;


            // Mode 7 follows a fixed vertical curve: x moves by gchr_spd_x and y by one table
            // entry per call.
            switch (app.ply_act_ach_max)
            {
                case 5:
                    wkVect = 1;
                    break;
                case 6:
                    wkVect = 2;
                    break;
                case 7:
                    wkVect = 3;
                    break;
                default:
                    wkVect = 0;
                    break;
            }

            app.gchr_x[num] = app.gchr_object_x[num] +=  (short)app.gchr_spd_x[num];
            app.gchr_y[num] = app.gchr_object_y[num] +=  (short)ply_act_ach_tbl[wkVect][app.ply_act_ach_cnt];

            if (num < 2)
            {
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            }

            // Ends once the counter passes ply_act_ach_max or time runs out. With a max of 5, the
            // row is read at indices 0 to 5, six calls in all.
            app.ply_act_ach_cnt++;

            if ((app.ply_act_time_out > KEY_DIR_26) || (app.ply_act_ach_cnt > app.ply_act_ach_max))
            {
                app.ply_act_time_out = 0;

                // Copied before ply_act_end for the same reason as in mode 6. Here the KEY_DIR_2
                // case only sets ret to 0 or 1, without stepping the buffer.
                wTail = app.scr_hensu[1434];

                app.gchr_x[num] = app.gchr_object_x[num] = app.ply_act_mov_pos[jmpNo];
                app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_pos[jmpNo + 1];

                if (num < 2)
                {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }

                ret = 99;

                ply_act_end(app, num);

                if (app.gchr_char_type[num] == 0)
                {
                    if ((wTail & KEY_DIR_2) == 0)
                    {
                        app.scr_hensu[1434] |= 2;
                        ply_main_chg(app);
                    }
                    else
                    {
                        ret = 0;

                        if ((wTail & 2) != 0)
                            ret = 1;
                    }
                }
                else if (app.gchr_char_type[num] == 1)
                {
                    if (app.gchr_dmg[num] == -1)
                        app.gchr_dmg[num] = 0;
                }
            }
        }

        else if (app.ply_act_flg == 9)
        {
            // Mode 9 drops the character by its gchr_spd, or by 5 when that is zero, until it
            // reaches the controlled character's y or times out.
            spd = app.gchr_spd[num];

            if (spd == 0)
                spd = 5;

            app.gchr_y[num] = app.gchr_object_y[num] +=  (short)spd;

            if ((app.ply_act_time_out > KEY_DIR_26) || (app.gchr_y[num] >= app.gchr_object_y[app.plyIdx]))
            {
                app.ply_act_time_out = 0;

                app.gchr_y[num] = app.gchr_object_y[num] = app.gchr_object_y[app.plyIdx];

                ret = 99;

                // wseFlg 9 stops the type-based lift save at the end from running for this ending.
                // ret stays 99 only for characters that are not type 0, not type 1 and not of move
                // type KEY_DIR_4; those get a mode-0 lift save when flag bit 8 is set.
                wseFlg = 9;
                if (app.gchr_char_type[num] == 0)
                {
                    ret = 0;
                }
                else
                {
                    if (app.gchr_char_type[num] == 1)
                    {
                        if (app.gchr_dmg[num] == -1)
                            app.gchr_dmg[num] = 0;

                        ret = 0;
                    }
                    else if (app.gchr_move_type[num] == KEY_DIR_4)
                    {
                        bomb_mag_reset(app, num);

                        ret = 0;
                    }
                }

                if ((ret != 0) && ((app.scr_hensu[1434] & 8) != 0))
                {
                    chr_lift_save(app, app.scr_hensu[299], app.scr_hensu[300], num, 0);
                }

                ply_act_end(app, num);
            }
        }

        else if ((app.ply_act_flg >= 11) && (app.ply_act_flg <= KEY_DIR_SC_DN))
        {
            // The 11-and-up modes pull the character toward the target. wkdis is measured from its
            // top-left corner and compared with the distance kept in inhala_dis from the previous
            // call.
            wkdis = sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.ply_act_mov_pos[jmpNo], app.ply_act_mov_pos[jmpNo + 1]);

            if (num < 2)
                app.draw_fall_line = app.draw_fall_line_fall[num];

            // The pull ends on timeout, within KEY_DIR_2 of the target, when the distance stops
            // shrinking, or while a fall line is active.
            if (((app.ply_act_time_out > KEY_DIR_26) || (wkdis <= KEY_DIR_2) || (wkdis >= app.inhala_dis) || (app.draw_fall_line != 0)))
            {
                // Only the acting character, or character 0 or 1 while bit 4096 is set, runs this
                // ending; other characters do nothing more here.
                if ((app.ply_act_num == num) || ((num < 2) && ((app.scr_hensu[1434] & 4096) != 0)))
                {
                    mky = -1;

                    // Character 0 may carry another: the one in old_ply_act_num, or character 1
                    // when none is recorded. A type-1 carried character is released instead, and
                    // its damage is reset.
                    if (num == 0)
                    {
                        if (((app.scr_hensu[1434] & 4) != 0) || (((app.scr_hensu[1434] & 8) != 0) && (app.old_ply_act_num != -1)))
                        {
                            if (app.old_ply_act_num != -1)
                            {
                                mky = app.old_ply_act_num;

                                if (app.gchr_char_type[mky] == 1)
                                {
                                    if (app.gchr_dmg[mky] == -1)
                                        app.gchr_dmg[mky] = 0;

                                    mky = app.old_ply_act_num = -1;
                                }
                            }
                            else
                            {
                                mky = 1;
                            }

                            // The carried character takes the target x and keeps its vertical
                            // offset to the carrier. For example, carried y 40, carrier y 60 and
                            // target y 200 give 180.
                            if (mky != -1)
                            {
                                mkx = app.ply_act_mov_pos[jmpNo];
                                wk = (app.gchr_y[mky] - app.gchr_y[num]);
                                wk += app.ply_act_mov_pos[jmpNo + 1];

                                app.gchr_x[mky] = app.gchr_object_x[mky] =  (short)mkx;
                                app.gchr_y[mky] = app.gchr_object_y[mky] =  (short)wk;
                            }
                        }
                    }

                    app.ply_act_time_out = 0;

                    app.gchr_x[num] = app.gchr_object_x[num] = app.ply_act_mov_pos[jmpNo];
                    app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_pos[jmpNo + 1];

                    if (num < 2)
                    {
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                        app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                    }

                    // Except in mode KEY_DIR_SC_DN, each call sets a fall line two units below the
                    // character's box. It then drops the character, and any carried one, by a fall
                    // size that grows by one per call; from zero the drops run 1, 2, 3 and so on.
                    if (app.ply_act_flg != KEY_DIR_SC_DN)
                    {
                        app.chr_eve_num = num;

                        app.draw_fall_line = app.gchr_y[num] + app.gchr_atr_size_y[num] + 2;

                        app.chr_eve_fal_siz += 1;
                        app.gchr_y[num] = app.gchr_object_y[num] +=  (short)app.chr_eve_fal_siz;

                        if (mky != -1)
                        {
                            app.chr_eve_num_sub = mky;
                            app.gchr_y[mky] = app.gchr_object_y[mky] +=  (short)app.chr_eve_fal_siz;
                        }

                        // The fall line is kept per player and reloaded on the next call, which
                        // keeps this ending branch running until the fall finishes.
                        if (num < 2)
                            app.draw_fall_line_fall[num] = app.draw_fall_line;
                    }

                    // The fall finishes when no fall line is set or the fall size reaches 10.
                    // Starting from zero, that is ten calls and 55 units in total.
                    if ((app.draw_fall_line == 0) || (app.chr_eve_fal_siz >= 10))
                    {
                        // A carried character of move type KEY_DIR_4 goes through bomb_mag_reset
                        // and is then forgotten.
                        if ((mky != -1) && (app.gchr_move_type[mky] == KEY_DIR_4))
                        {
                            bomb_mag_reset(app, mky);

                            mky = app.old_ply_act_num = -1;
                        }

                        ply_act_end(app, num);

                        if (num == app.plyIdx)
                            app.separate_flg = 1;

                        // With flag bits 2 and 128 both set, both player characters take their
                        // stored positions from scr_hensu[1466+] and [1468+]. A map change is then
                        // requested through scr_hensu[6] and local_map_jmp.
                        if (((num < 2) && ((app.scr_hensu[1434] & 2) != 0)) && ((app.scr_hensu[1434] & 128) != 0))
                        {
                            app.worpPosX = app.scr_hensu[1466 + app.plyIdx];
                            app.worpPosY = app.scr_hensu[1468 + app.plyIdx];

                            app.scr_hensu[1448 + app.plyIdx] =  app.gchr_make_x[app.plyIdx] = (short)app.worpPosX;
                            app.scr_hensu[1450 + app.plyIdx] =  app.gchr_make_y[app.plyIdx] = (short)app.worpPosY;

                            app.scr_hensu[1448 + app.ply_sub_num] =  app.gchr_make_x[app.ply_sub_num] = app.scr_hensu[1466 + app.ply_sub_num];
                            app.scr_hensu[1450 + app.ply_sub_num] =  app.gchr_make_y[app.ply_sub_num] = app.scr_hensu[1468 + app.ply_sub_num];

                            worp_pos_para_set(app, app.plyIdx);

                            // The warp values are read again after worp_pos_para_set, with facing
                            // and map taken from the controlled character.
                            app.worpPosX = app.scr_hensu[1466 + app.plyIdx];
                            app.worpPosY = app.scr_hensu[1468 + app.plyIdx];
                            app.worpMuki = app.gchr_muki[app.plyIdx];
                            app.worpMap = app.scr_hensu[1464 + app.plyIdx];

                            app.scr_hensu[6] = 6;
                            app.local_map_jmp = -1;
                        }
                        else
                        {
                            // Otherwise only this character's warp data is set.
                            if (num == app.plyIdx)
                                app.mapEV_clr_cansel = 2;

                            worp_pos_para_set(app, num);
                        }
                    }
                }
            }
            else
            {
                // While the pull continues, both axes step by their speed / KEY_DIR_18.
                app.gchr_x[num] = app.gchr_object_x[num] +=  (short)(app.gchr_spd_x[num] / KEY_DIR_18);
                app.gchr_y[num] = app.gchr_object_y[num] +=  (short)(app.gchr_spd_y[num] / KEY_DIR_18);

                if (num < 2)
                {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }
            }

            // Stored on every call so the next call can tell whether the distance still shrinks.
            app.inhala_dis = wkdis;
        }

        // While bit KEY_DIR_SC_UP is set, the character in ply_act_num rides on num: it takes
        // num's x, and its y is num's y minus num's height plus 8. This relies on ply_act_num
        // being a valid index while that bit is set.
        if ((num != app.ply_act_num) && ((app.scr_hensu[1434] & KEY_DIR_SC_UP) != 0))
        {
            app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[num];
            app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] =  (short)(app.gchr_y[num] - app.gchr_atr_size_y[num] + 8);

            if (app.ply_act_num < 2)
            {
                app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
                app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
            }
        }

        // Landing check: the character under num found by squ_hit_chk is ignored if it is the warp
        // character, index 0 or 1, -1, or of move type 5.
        if (ret == 99)
        {
            ret = 0;
            mkx = 0;

            cnb = squ_hit_chk(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 2);

            if (cnb == app.worp_chr_idx)
                cnb = -1;

            if ((cnb < 2) || (app.gchr_move_type[cnb] == 5))
                cnb = -1;

            // A remaining hit fires a script event when there are several hits, it does not face
            // 127, or chr_succes_chk is nonzero, provided map_floor_chk returns 0. scr_hensu[11]
            // keeps num only if the event is accepted.
            if ((cnb != -1)
            && ((app.squ_hit_cnt > 1) || (app.gchr_muki[cnb] != 127) || (chr_succes_chk(app, num, cnb, 0) != 0)))
            {
                if (map_floor_chk(app, num, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_muki[num], 2) != 0)
                {
                    cnb = -1;
                }
                else
                {
                    if (app.gchr_char_type[num] == 1)
                        app.scr_hensu[KEY_DIR_SC_DN] = 4;

                    app.scr_hensu[11] =  (short)num;

                    if (Scr_event_go_chk(app, (short)cnb))
                    {
                        ret = 2;
                    }
                    else
                    {
                        app.scr_hensu[11] = 0;
                    }
                }
            }
            else
            {
                // With no event, num takes the facing of the partner when nothing valid was hit
                // (cnb below 2), or of the controlled character otherwise. talk_chk then runs with
                // lif_thw_flg raised only for that call.
                cnd = (cnb <= 1) ? app.ply_sub_num : app.plyIdx;

                app.gchr_move_muki[num] = app.gchr_muki[cnd];

                app.lif_thw_flg = 1;

                cnc = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[cnd], 3);

                app.lif_thw_flg = 0;

                // A talk_chk result from 0 to atrWlk[3] restarts the action in mode 11 for
                // characters that are not type 1 and not of move type KEY_DIR_4. mkx then marks
                // that no lift save is needed.
                if ((cnc >= 0) && (cnc <= app.atrWlk[3]))
                {
                    if ((app.gchr_char_type[num] != 1)
                    && (app.gchr_move_type[num] != KEY_DIR_4))
                    {
                        ply_act_init(app, num, 11);

                        if (num == 1)
                        {
                            ply_efe_draw_clr(app);
                            app.map_name_pha = 0;
                        }

                        mkx = 1;
                    }
                }
            }

            // Characters not of type 0 get a mode-1 lift save, unless mode 9 ended this action or
            // a new action started.
            if (wseFlg != 9)
            {
                if ((app.gchr_char_type[num] != 0) && (mkx == 0))
                {
                    chr_lift_save(app, app.scr_hensu[299], app.scr_hensu[300], num, 1);
                }
            }
        }

        return (ret);
    }

    /// <summary>
    /// Closes num's action. For the controlled character it clears flag bits 16 and 32 (mask -49)
    /// and sets joy_wait when bit 16 was on. For others it clears bits 4, 8 and 1024 (mask -1037),
    /// also clears bit 32 above index 2, and sets ply_act_num to -1. In every case speeds are
    /// zeroed, height is reset, gchr_flg bit 64 is cleared and the mode becomes -1.
    /// </summary>
    private void ply_act_end(GameLib app, int num)
    {
        shared_data.syswindow_key_on_wait += 2;

        if (num == app.plyIdx)
        {
            if ((app.scr_hensu[1434] & 16) != 0)
                app.joy_wait = 3L;

            app.scr_hensu[1434] &= -49;
        }
        else
        {
            app.scr_hensu[1434] &= -1037;

            // Character 1 ending calls ply_buf_chg with the controlled character's position.
            if (num == 1)
                ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);

            if (num > 2)
                app.scr_hensu[1434] &= -33;

            app.ply_act_num = -1;
        }

        app.gchr_spd_x[num] = (short)(app.gchr_spd_y[num] = 0);
        chr_height_set(app, num);

        app.gchr_flg[num] &= -65;
        app.ply_act_flg = -1;

        app.worpWalkOld = app.worpWalk = 0;
    }

    /// <summary>
    /// Swaps control between characters 0 and 1, but only while scr_hensu[305] is 0. If the two
    /// saved maps differ and no continue is pending, it only sets gamPha and continue_flg to 2 and
    /// returns without swapping.
    /// </summary>
    private void ply_main_chg(GameLib app)
    {
        int a;

        int wkx;
        int wky;
        int wkm;
        int al_num;

        int old_chr = app.scr_hensu[269 + app.plyIdx];

        if (app.scr_hensu[305] == 0)
        {
            if ((app.continue_flg == 0) && (app.scr_hensu[1464] != app.scr_hensu[1465]))
            {
                app.gamPha = KEY_DIR_SC_UP;
                app.continue_flg = 2;
                return;
            }

            // Packs the current map: scr_hensu[299] masked to 6 bits and shifted left 2, ORed with
            // scr_hensu[300]. For example, 5 and 2 give 22; the parts stay separable only while
            // scr_hensu[300] is 0 to 3.
            app.scr_hensu[1464 + app.plyIdx] = (short)((app.scr_hensu[299] & 63) << 2 | (int)app.scr_hensu[300]);

            // HP is saved under the index held in scr_hensu[269 + plyIdx], and only when that
            // index is 0 or 1.
            if ((old_chr >= 0) && (old_chr < 2))
            {
                app.scr_hensu[1452 + old_chr] = app.gchr_hp[app.plyIdx];
            }

            app.scr_hensu[1448 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[1450 + app.plyIdx] = app.gchr_object_y[app.plyIdx];

            // When the two characters are on different maps, a warp to the partner's map is
            // requested and the change is marked in ply_chg_flg.
            if (app.scr_hensu[1464] != app.scr_hensu[1465])
            {
                app.scr_hensu[6] = 6;

                app.worpMap = app.scr_hensu[1464 + app.ply_sub_num];
                app.continue_flg = 2;

                app.ply_chg_flg = 1;
                app.ply_sub_mov_flg = 0;
            }

            // Without flag bit 2, the two characters swap positions (current, object and old
            // copies) and facings, and character 0's scaled position is rebuilt from the swapped
            // values.
            if ((app.scr_hensu[1434] & 2) == 0)
            {
                wkx = app.gchr_object_x[0];
                wky = app.gchr_object_y[0];

                app.gchr_x[0] = app.gchr_object_x[0] = app.gchr_old_x[0] = app.gchr_object_x[1];
                app.gchr_y[0] = app.gchr_object_y[0] = app.gchr_old_y[0] = app.gchr_object_y[1];

                app.gchr_x[1] = app.gchr_object_x[1] = app.gchr_old_x[1] =  (short)wkx;
                app.gchr_y[1] = app.gchr_object_y[1] = app.gchr_old_y[1] =  (short)wky;

                wkm = app.gchr_muki[app.plyIdx];

                app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.ply_sub_num];
                app.gchr_muki[app.ply_sub_num] = app.gchr_move_muki[app.ply_sub_num] =  (sbyte)wkm;

                chr_height_set(app, app.ply_sub_num);

                app.ply_fmov_x[0] = app.gchr_x[0] * 65536;
                app.ply_fmov_y[0] = app.gchr_y[0] * 65536;

                app.ply_fmov_muki[0] = app.gchr_muki[0];
            }
            else
            {
                app.gchr_muki[app.plyIdx] = 3;
            }

            // Integer division: a cel_move_cnt of 8 gives 7. cel_move_cnt must not be zero.
            app.gchr_spd[app.ply_sub_num] = (short)(60 / cel_move_cnt);

            // scr_hensu[1435] holds the controlled index. Its old value becomes the partner, and
            // (value + 1) & 1 toggles it between 0 and 1, since + binds tighter than &.
            app.ply_sub_num = (sbyte)app.scr_hensu[1435];
            app.scr_hensu[1435] = (short)(app.scr_hensu[1435] + 1 & 1);

            // Slots scr_hensu[291] and [292]: with scr_hensu[290] at zero, slot 291 just takes the
            // new index. Otherwise, if neither slot holds the new index, it replaces the slot
            // holding the former lead, or slot 0 when neither matched.
            if (app.scr_hensu[290] == 0)
            {
                app.scr_hensu[291] = app.scr_hensu[1435];
            }
            else
            {
                al_num = -1;

                for (a = 0; a < 2; a++)
                {
                    if (app.scr_hensu[291 + a] == app.ply_sub_num)
                    {
                        al_num = a;
                    }
                    else if (app.scr_hensu[291 + a] == app.scr_hensu[1435])
                    {
                        break;
                    }
                }

                if (a == 2)
                {
                    if (al_num == -1)
                    {
                        al_num = 0;
                    }

                    app.scr_hensu[291 + al_num] = app.scr_hensu[1435];
                }
            }

            gctrl_char_view_change(app, app.scr_hensu[1435]);
            app.cptDrw |= 2;

            app.plyIdx = (sbyte)app.scr_hensu[1435];

            app.mag_atk_cnt = 0;
            app.not_mag_cnt = 0;
            app.ply_hit_mst = 0;
            app.ply_jmp_cnt = 0;

            // If either character's saved position lies outside the scroll bounds, next_sroll_init
            // requests a scroll reset.
            if ((scroll_area_chk(app, app.scr_hensu[1448], app.scr_hensu[1450]) == 0)
            || (scroll_area_chk(app, app.scr_hensu[1449], app.scr_hensu[1451]) == 0)
            )
            {
                app.next_sroll_init = 3;
            }
        }
    }

    /// <summary>
    /// Returns 1 when (x, y) lies in the half-open scroll bounds, so x equal to scr_max_x counts as
    /// outside.
    /// </summary>
    private int scroll_area_chk(GameLib app, int x, int y)
    {
        if ((x >= app.scr_min_x) && (x < app.scr_max_x)
        && (y >= app.scr_min_y) && (y < app.scr_max_y)
        )
        {
            return (1);
        }

        return (0);
    }

    private void ply_trace(GameLib app)
    {}

    /// <summary>
    /// Clears the NPC state: no NPC, image 0, facing 3.
    /// </summary>
    private void ply_npc_init(GameLib app)
    {
        app.ply_npc_num = 0;
        app.ply_npc_img = 0;
        app.ply_npc_muki = 3;
    }

    /// <summary>
    /// Returns ply_npc_num only when it is positive and scr_hensu[1439] is positive and equal to
    /// ply_npc_img; otherwise returns 0.
    /// </summary>
    private int ply_npc_get(GameLib app)
    {
        int ret;

        ret = 0;

        if ((app.scr_hensu[1439] > 0) && (app.ply_npc_num > 0))
        {
            if (app.scr_hensu[1439] == app.ply_npc_img)
                ret = app.ply_npc_num;
        }

        return (ret);
    }

    /// <summary>
    /// Same test as ply_npc_get, returning 1 instead of the number.
    /// </summary>
    private int ply_npc_chk(GameLib app)
    {
        int ret;

        ret = 0;

        if ((app.scr_hensu[1439] > 0) && (app.ply_npc_num > 0))
        {
            if (app.scr_hensu[1439] == app.ply_npc_img)
                ret = 1;
        }

        return (ret);
    }

    /// <summary>
    /// Returns 1 when an NPC is present and either flag bit 2 is clear or character 0 is in
    /// control.
    /// </summary>
    private int ply_npc_act_chk(GameLib app)
    {
        int ret;
        int wNum;

        ret = 0;

        wNum = ply_npc_get(app);

        if (wNum > 0)
        {
            if ((app.scr_hensu[1434] & 2) == 0 || app.plyIdx == 0)
            {
                ret = 1;
            }
        }

        return ret;
    }

    /// <summary>
    /// Distance between the box centres of num1 and num2, taken from object positions. Centres
    /// round down, so a width of 15 adds 7. mod 0 uses sub_dis_get; any other value uses
    /// sub_dis_get_light.
    /// </summary>
    private int chr_dis_get(GameLib app, int num1, int num2, int mod)
    {
        int dis;

        int sx1, sy1;

        sx1 = app.gchr_object_x[num1] + app.gchr_atr_size_x[num1] / 2;
        sy1 = app.gchr_object_y[num1] + app.gchr_atr_size_y[num1] / 2;

        if (mod == 0)
            dis = sub_dis_get(app, sx1, sy1, app.gchr_object_x[num2] + app.gchr_atr_size_x[num2] / 2, app.gchr_object_y[num2] + app.gchr_atr_size_y[num2] / 2);
        else
            dis = sub_dis_get_light(app, sx1, sy1, app.gchr_object_x[num2] + app.gchr_atr_size_x[num2] / 2, app.gchr_object_y[num2] + app.gchr_atr_size_y[num2] / 2);

        return (dis);
    }

    /// <summary>
    /// Grows num's inclusive box by siz on the side chosen by vec: 0 the +x edge, 1 the -y edge, 2
    /// the -x edge, 3 the +y edge. Values 4 to 7 grow corners (+x-y, -x-y, -x+y, +x+y), and any
    /// other value grows all four sides. Returns 1 if the result overlaps trg's box.
    /// </summary>
    private int chr_wid_range_chk(GameLib app, int num, int trg, int vec, int siz)
    {
        int sx1, sy1, sx2, sy2;
        int dx1, dy1, dx2, dy2;

        sx1 = app.gchr_x[num];
        sy1 = app.gchr_y[num];
        sx2 = (app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1));
        sy2 = (app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1));

        if (vec == 0)
        {
            sx2 += siz;
        }
        else if (vec == 1)
        {
            sy1 -= siz;
        }
        else if (vec == 2)
        {
            sx1 -= siz;
        }
        else if (vec == 3)
        {
            sy2 += siz;
        }
        else if (vec == 4)
        {
            sx2 += siz;
            sy1 -= siz;
        }
        else if (vec == 5)
        {
            sx1 -= siz;
            sy1 -= siz;
        }
        else if (vec == 6)
        {
            sx1 -= siz;
            sy2 += siz;
        }
        else if (vec == 7)
        {
            sx2 += siz;
            sy2 += siz;
        }
        else
        {
            sx1 -= siz;
            sy1 -= siz;
            sx2 += siz;
            sy2 += siz;
        }

        dx1 = app.gchr_x[trg];
        dy1 = app.gchr_y[trg];
        dx2 = app.gchr_x[trg] + (app.gchr_atr_size_x[trg] - 1);
        dy2 = app.gchr_y[trg] + (app.gchr_atr_size_y[trg] - 1);

        // Strict tests against inclusive corners mean the boxes must share at least two columns
        // and two rows. For example, spans 0..10 and 10..20 give 10 > 10, which is false.
        if ((sx1 < dx2) && (sx2 > dx1) && (sy1 < dy2) && (sy2 > dy1))
        {
            return (1);
        }

        return (0);
    }
}
