public partial class gameSystem
{
    /// <summary>
    /// Rows read by bomb_chr_think from table 0: each row gives an x offset, a y offset, a value
    /// passed on to time_tama_make, an angle and a speed, and a row whose first entry is -1 ends
    /// the list.
    /// </summary>
    public short[][][] mag_bom_tbl;
    /// <summary>
    /// Walks from the thrower oya along its facing direction, one step at a time for up to masu
    /// cells of 60 pixels. At each step it tests the two leading corners of object num's box
    /// against the map edge, the walk attributes, other characters and height changes. On success
    /// it stores the landing position in app.throw_chk_pos and returns 1. It returns -1 when the
    /// first step leaves the map, -4 on a blocked one-level rise, and -5 when the throw is too
    /// short or ends where it started.
    /// </summary>
    int chr_throw_chk_sub(gameSystem.GameLib app, int num, int masu, int ofsy, int oya)
    {
        int muki, px, py, base_x, base_y, pos_x, pos_y, last_x, last_y, ofs_w, ofs_h, map_x, map_y,
            wlk, step_ofs, pt, dist, result, step, flat_cnt, step_max, hgt_diff, blocked;
        int[] hgt = new int[2], old_hgt = new int[2], atr = new int[2], state = new int[2];

        pos_x = pos_y = 0;
        result = 0;
        wlk = flat_cnt = step_ofs = blocked = hgt_diff = 0;
        muki = app.gchr_muki[oya];

        // Offsets from the box origin to its far column and row, so the corner points stay inside
        // the box; a 60-pixel box gives 59.
        ofs_w = app.gchr_atr_size_x[num] - 1;
        ofs_h = app.gchr_atr_size_y[num] - 1;

        int dx, dy, ed;

        int ox = app.gchr_object_x[oya];
        int oy = app.gchr_object_y[oya];
        int mox = KEY_DIR_16;

        // dx is the distance down to the previous multiple of mox and dy the distance up to the
        // next one. ox snaps to whichever is nearer, and a tie rounds up. An exact multiple gives
        // dx 0 and dy mox, so it stays unchanged.
        dx = ox - ox / mox * mox;
        if (dx < 0)
        {
            dx *= -1;
        }
        dy = (ox / mox + 1) * mox - ox;
        if (dy < 0)
        {
            dy *= -1;
        }
        if (dx < dy)
        {
            if (dx < mox)
            {
                ox = ox / mox * mox;
            }
        }
        else if (dy < mox)
        {
            ox = (ox + mox - 1) / mox * mox;
        }

        // last_x/last_y hold the last accepted position; whenever a step is rejected, the result
        // falls back to them.
        last_x = ox;
        // The vertical offset is applied before snapping, so the snapped row already includes
        // ofsy.
        oy += ofsy;

        dx = oy - oy / mox * mox;
        if (dx < 0)
        {
            dx *= -1;
        }
        ed = (oy / mox + 1) * mox - oy;
        if (ed < 0)
        {
            ed *= -1;
        }
        if (dx < ed)
        {
            if (dx < mox)
            {
                oy = oy / mox * mox;
            }
        }
        else if (ed < mox)
        {
            oy = (oy + mox - 1) / mox * mox;
        }

        last_y = oy;

        // A zero-cell throw by a player (num below 2) or by the bomb character skips every check.
        // It lands on the thrower's current gchr_x/gchr_y.
        if (masu == 0 && (num < 2 || app.bomb_chr_idx != -1 && num == app.bomb_chr_idx))
        {
            app.throw_chk_pos[0] = app.gchr_x[oya];
            app.throw_chk_pos[1] = app.gchr_y[oya];
            return 1;
        }

        // The budget is six steps per cell plus two, so masu 2 allows up to 14 iterations. Later
        // code shrinks step_max to stop the walk at the current step.
        step_max = masu * 6 + 2;
        for (step = 0; step < step_max; step++)
        {
            // step_ofs pushes the distance ahead while the step index stays put. The clamp stops
            // the distance at the full throw length, 120 pixels for masu 2, so the final extra
            // steps repeat the end point.
            dist = 60 / cel_move_cnt * (step + step_ofs);
            if (dist >= masu * 60)
            {
                dist = masu * 60;
            }
            pos_x = muki_pos_get(app, 0, (short)ox, (sbyte)muki, dist);
            pos_y = muki_pos_get(app, 1, (short)oy, (sbyte)muki, dist);
            blocked = 0;
            state[0] = state[1] = 0;
            // Each direction tests two corners picked by move_point_tbl: 0 is the origin, 1 adds
            // the width, 2 the height and 3 both. The same indices select gchr_height entries, as
            // written by chr_height_set.
            for (pt = 0; pt < 2; pt++)
            {
                px = pos_x;
                py = pos_y;
                base_x = last_x;
                base_y = last_y;
                switch (move_point_tbl[muki][pt])
                {
                    case 1:
                        px += ofs_w;
                        base_x += ofs_w;
                        break;
                    case 2:
                        py += ofs_h;
                        base_y += ofs_h;
                        break;
                    case 3:
                        px += ofs_w;
                        py += ofs_h;
                        base_x += ofs_w;
                        base_y += ofs_h;
                        break;
                }

                map_x = px / 60;
                map_y = py / 60;
                // Leaving the map on a normal pass breaks out with pt still below 2, which makes
                // the code after the corner loop return -1. Once a climb has raised step_ofs,
                // leaving the map only ends the walk at this step.
                if (px < 0 || py < 0 || map_over_chk(app, num, map_x, map_y))
                {
                    if (step_ofs == 0)
                    {
                        state[pt] = result = -1;
                        break;
                    }
                    step_max = step;
                    blocked = -1;
                }
                else
                {
                    // Only the low 12 bits of a map cell are compared with the app.atrWlk
                    // thresholds.
                    atr[pt] = app.map_data[map_x][map_y] & 0x0FFF;
                    // Attributes above atrWlk[KEY_DIR_6] block by default with state -2. Hedge,
                    // L-shaped and block cells get a shape test, and a negative result from that
                    // test clears the block for this corner.
                    if (atr[pt] > app.atrWlk[KEY_DIR_6])
                    {
                        state[pt] = -2;
                        if (atr[pt] > app.atrWlk[KEY_DIR_8])
                        {
                            if (atr[pt] <= app.atrWlk[11])
                            {
                                if (hedge_hit_chk(app, atr[pt], move_point_tbl[muki][pt], base_x, base_y, px, py, map_x, map_y) < 0)
                                {
                                    state[pt] = 0;
                                }
                            }
                            else
                            {
                                if (atr[pt] <= app.atrWlk[KEY_DIR_1])
                                {
                                    if (L_hit_chk(app, atr[pt], move_point_tbl[muki][pt], base_x, base_y, px, py, map_x, map_y) < 0)
                                    {
                                        state[pt] = 0;
                                    }
                                }
                                else if (atr[pt] <= app.atrWlk[KEY_DIR_5])
                                {
                                    if (blk_hit_chk(app, atr[pt], move_point_tbl[muki][pt], pos_x, pos_y, ofs_w, ofs_h, map_x, map_y) < 0)
                                    {
                                        state[pt] = 0;
                                    }
                                }
                            }
                        }
                        // Setting step_max to the current step makes this iteration the last one.
                        if (state[pt] < 0)
                        {
                            step_max = step;
                            blocked = -1;
                        }
                    }
                    // Non-player objects ignore the thrower, the sub player and characters of type
                    // 1. Step 0 is skipped because the object still overlaps its start position
                    // there.
                    if (num >= 2)
                    {
                        if (step > 0)
                        {
                            int hit = chr_hit_chk_throw(app, num, (short)px, (short)py, 1);
                            if (hit >= 0 && hit != oya && hit != app.ply_sub_num && app.gchr_char_type[hit] != 1)
                            {
                                step_max = step;
                                blocked = -2;
                            }
                        }
                    }
                    else
                    {
                        // For a player object, any character hit after the first step stops the
                        // walk.
                        if (step > 0 && chr_hit_chk_throw(app, num, (short)px, (short)py, 1) >= 0)
                        {
                            step_max = step;
                            blocked = -2;
                        }
                    }
                    hgt[pt] = app.map_dat_height[map_x][map_y] & KEY_DIR_1;
                    // The height under this corner is compared with the height stored for the
                    // thrower's matching corner. Once hgt_diff is 888, a one-level rise has been
                    // recorded and no new height difference is taken.
                    if (hgt[pt] != app.gchr_height[oya][move_point_tbl[muki][pt]] && hgt_diff != 888 && state[pt] >= 0 && blocked >= 0)
                    {
                        hgt_diff = hgt[pt] - app.gchr_height[oya][move_point_tbl[muki][pt]];
                        if (hgt_diff > 0)
                        {
                            // A rise onto a walkable cell becomes a climb (state 99), but only on
                            // an odd direction with at least six steps left; otherwise the walk
                            // stops with -3. Other rises stop with -4, except a one-level rise at
                            // step 0 or 1.
                            if (atr[pt] >= app.atrWlk[1] && atr[pt] <= app.atrWlk[KEY_DIR_6])
                            {
                                if (step_max - step >= 6 && (muki & 1) == 1)
                                {
                                    state[pt] = 99;
                                }
                                else
                                {
                                    step_max = step;
                                    blocked = -3;
                                }
                            }
                            else if (step > 1 || hgt_diff != 1)
                            {
                                step_max = step;
                                blocked = -4;
                            }
                            // A one-level rise is tagged 888, which the per-step code below turns
                            // into a cap of seven steps or a -4 result.
                            if (hgt_diff == 1)
                            {
                                state[pt] = 888;
                            }
                        }
                        else
                        {
                            // A drop is checked only when the corner enters a new cell. A height
                            // change with fewer than six steps left stops the walk with -5. The
                            // cell memory lives in app and is cleared by ply_status_init.
                            if (app.oldMapX[pt] != map_x || app.oldMapY[pt] != map_y)
                            {
                                if (old_hgt[pt] != hgt[pt] && step_max - step < 6)
                                {
                                    step_max = step;
                                    blocked = -5;
                                }

                                app.oldMapX[pt] = map_x;
                                app.oldMapY[pt] = map_y;
                                old_hgt[pt] = hgt[pt];
                                flat_cnt = 0;
                            }
                            // State 999 marks a downward step, which restarts the flat-step count.
                            state[pt] = 999;
                        }
                    }
                }
            }
            // pt is below 2 only after the out-of-map break, and state[pt] is then -1.
            if (pt < 2)
            {
                return state[pt];
            }
            wlk = app.atrWlk[KEY_DIR_9];
            if (blocked >= 0)
            {
                // wlk drops by one when either corner's attribute is below atrWlk[KEY_DIR_9], but
                // only when nothing blocked this step.
                if (atr[0] < app.atrWlk[KEY_DIR_9] || atr[1] < app.atrWlk[KEY_DIR_9])
                {
                    wlk = app.atrWlk[KEY_DIR_9] - 1;
                }
            }
            if (blocked >= 0)
            {
                if (state[0] == 888 || state[1] == 888)
                {
                    hgt_diff = 888;
                }
            }
            if (state[0] == 999 || state[1] == 999)
            {
                flat_cnt++;
            }
            bool keep_step = false;
            // Corners on different heights near the end of the walk, or over two low-attribute
            // cells, either roll back and stop or keep this step as it is. A stop with a pending
            // 888 rise reports -4.
            if (hgt[0] != hgt[1])
            {
                if (step_max - step < 6 || atr[0] < app.atrWlk[KEY_DIR_9] && atr[1] < app.atrWlk[KEY_DIR_9])
                {
                    if (wlk == app.atrWlk[KEY_DIR_9] || hgt_diff == 888)
                    {
                        pos_x = last_x;
                        pos_y = last_y;
                        if (hgt_diff == 888)
                        {
                            result = -4;
                        }
                        break;
                    }

                    keep_step = true;
                }
            }
            // A blocked step falls back to the last accepted position, and the shrunken step_max
            // then ends the loop. A pending 888 rise ends it at once with -4.
            if (blocked < 0 && !keep_step)
            {
                pos_x = last_x;
                pos_y = last_y;
                if (hgt_diff == 888)
                {
                    hgt_diff = 0;
                    result = -4;
                    break;
                }
            }
            else if (hgt[0] == hgt[1] && state[0] != 99 && state[1] != 99)
            {
                // After a drop the position is committed again only once six flat steps have
                // passed. Until then a stop falls back to the spot before the drop.
                if (flat_cnt == 0 || flat_cnt >= 6)
                {
                    last_x = pos_x;
                    last_y = pos_y;
                }
            }

            // On directions 1 and 3 a climb repeats the same step index while step_ofs moves the
            // distance on, and each repeat uses up one step of budget.
            if (state[0] == 99 || state[1] == 99)
            {
                if (muki == 1 || muki == 3)
                {
                    step_ofs++;
                    step_max--;
                    step--;
                }
            }
            else if (hgt_diff == 888)
            {
                step_max = 7;
            }
        }
        if (result < 0)
        {
            return result;
        }
        // The accepted walk must cover at least one 60-pixel cell. A walk cut off at a step
        // shorter than that returns -5.
        if (step_max * (60 / cel_move_cnt) < 60)
        {
            return -5;
        }

        // A landing on the thrower's own object position counts as no throw.
        if (pos_x == app.gchr_object_x[oya] && pos_y == app.gchr_object_y[oya])
        {
            return -5;
        }
        app.throw_chk_pos[0] = (short)pos_x;
        app.throw_chk_pos[1] = (short)pos_y;

        return 1;
    }

    /// <summary>
    /// Clears the per-corner cell memory that chr_throw_chk_sub uses to detect drops, plus six
    /// entries of ply_act_mov_sub.
    /// </summary>
    void ply_status_init(gameSystem.GameLib app)
    {
        int it;
        for (it = 0; it < 2; it++)
        {
            app.oldMapX[it] = app.oldMapY[it] = 0;
        }
        for (it = 0; it < 6; it++)
        {
            app.ply_act_mov_sub[it] = 0;
        }
    }

    /// <summary>
    /// Returns true for any arguments.
    /// </summary>
    bool psh_chk(gameSystem.GameLib app, int num)
    {
        return true;
    }

    /// <summary>
    /// Ordinary point hit test: scans characters from index 0 upward with no excluded index.
    /// </summary>
    public int chr_hit_chk(gameSystem.GameLib app, int num, short x, short y, int mod)
    {
        return chr_hit_chk_sub(app, num, x, y, mod, 0, -1);
    }

    /// <summary>
    /// Throw variant: scans from the highest index down and skips characters with move type 9.
    /// </summary>
    int chr_hit_chk_throw(gameSystem.GameLib app, int num, short x, short y, int mod)
    {
        return chr_hit_chk_sub(app, num, x, y, mod, 1, -1);
    }

    /// <summary>
    /// Finds the character whose collision box contains the point (x, y), as seen by character num,
    /// and returns its index or -1. A long list of exclusions decides which characters count,
    /// depending on num, mod and chk_mode. Boxes are half-open: x must be at least gchr_x and below
    /// gchr_x plus the width.
    /// </summary>
    int chr_hit_chk_sub(gameSystem.GameLib app, int num, short x, short y, int mod,
        int chk_mode, int not_chk)
    {
        int i, bos_x, bos_y, top, start, end, step, up;

        up = 1;
        if (chk_mode == 1)
        {
            up = 0;
        }

        if (up == 0)
        {
            // A downward scan ends with i at -1 when nothing is found, so it needs no correction
            // afterwards.
            start = app.eveChrCnt - 1;
            end = 0;
            step = -1;
            top = start;
        }
        else
        {
            start = 0;
            end = app.eveChrCnt - 1;
            step = 1;
            top = end;
        }

        // A checker with move type 11 looks only at indices 1 and 0, in that order.
        if (app.gchr_move_type[num] == 11)
        {
            start = 1;
            end = 0;
            step = -1;
            top = start;
        }
        // The single condition covers both directions: it stops past end when counting up and
        // below end when counting down.
        for (i = start; (step > 0 && !(i > end)) || (step < 0 && !(i < end)); i += step)
        {
            if (i == not_chk) continue;
            if ((app.gchr_move_type[i] == 9) && chk_mode != 0) continue;
            // Skips the checker itself and the acting character. Also skips the player when the
            // sub player checks, and the NPC partner when the player checks.
            if ((i == num || i == app.ply_act_num || num == app.ply_sub_num && i == app.plyIdx ||
                ply_npc_chk(app) != 0 && ply_npc_get(app) == i && num == app.plyIdx)) continue;
            // The sub player is ignored unless the checker has move type 5 or char type 4, or mod
            // is neither 0 nor 2 while bit 2 of scr_hensu[1434] is set.
            if (i == app.ply_sub_num && app.gchr_move_type[num] != 5 &&
                app.gchr_char_type[num] != 4 && (mod == 0 || mod == 2 ||
                (app.scr_hensu[1434] & 2) == 0)) continue;
            if ((app.gchr_flg[num] & 0x20000) != 0 && app.gchr_bur_chr[num] == i) continue;
            if ((app.gchr_flg2[num] & 128) != 0) continue;
            // top is 1 only when eveChrCnt is 2 or the checker has move type 11. In that case the
            // screen-area, life and flag tests are bypassed for every candidate.
            if (top == 1 || chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], KEY_ALL_WORK_IDX, 0) &&
                gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0 &&
                (app.gchr_flg2[i] & 128) == 0)
            {
                bos_x = bos_y = 0;
                // A move-type-9 checker also tests a point shifted back one cell on its movement
                // axis. bos_correc_pos returns 0 when there is no shift, which is why zero is
                // treated as no shift.
                if (app.gchr_move_type[num] == 9)
                {
                    bos_x = bos_correc_pos(app, num, 0, x);
                    bos_y = bos_correc_pos(app, num, 1, y);
                    if (bos_x != 0)
                    {
                        if (bos_x >= app.gchr_x[i] && bos_x < app.gchr_x[i] + app.gchr_atr_size_x[i] &&
                            y >= app.gchr_y[i] && y < app.gchr_y[i] + app.gchr_atr_size_y[i]) break;
                    }
                    else
                    {
                        if (bos_y != 0 && x >= app.gchr_x[i] && x < app.gchr_x[i] + app.gchr_atr_size_x[i] &&
                            bos_y >= app.gchr_y[i] && bos_y < app.gchr_y[i] + app.gchr_atr_size_y[i]) break;
                    }
                }
                // Characters of types 2, 9, 11 and KEY_DIR_SC_UP never take part in the ordinary
                // box test.
                if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 &&
                    app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP &&
                    x >= app.gchr_x[i] && x < app.gchr_x[i] + app.gchr_atr_size_x[i] &&
                    y >= app.gchr_y[i] && y < app.gchr_y[i] + app.gchr_atr_size_y[i])
                {
                    bool ch_flg = false;
                    // When either character carries the SYS_KEY_BUTTON_OFF flag, the hit counts
                    // only if some corner height of one equals some corner height of the other.
                    if ((app.gchr_flg2[num] & SYS_KEY_BUTTON_OFF) != 0 || (app.gchr_flg2[i] & SYS_KEY_BUTTON_OFF) != 0)
                    {
                        for (int m = 0; m < 4; m++)
                        {
                            for (int p = 0; p < 4; p++)
                            {
                                if (app.gchr_height[num][m] == app.gchr_height[i][p])
                                {
                                    ch_flg = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ch_flg = true;
                    }
                    // Even inside the box, the target only counts if it has an image, is of type 3
                    // or 10, or stands on a cell that nul_floor_chk reports.
                    if (ch_flg && (app.gchr_image_num[i] != 0 || app.gchr_char_type[i] ==
                        3 || app.gchr_char_type[i] == 10 || nul_floor_chk(app, app.gchr_x[i], app.gchr_y[i]))) break;
                }
                else if (app.gchr_char_type[num] == 1 && mod == 2 &&
                    ((app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 || app.gchr_char_type[i] == 11 ||
                    app.gchr_char_type[i] == KEY_DIR_SC_UP) && (x >= app.gchr_x[i] && x < app.gchr_x[i] +
                    app.gchr_atr_size_x[i] && y >= app.gchr_y[i] && y < app.gchr_y[i] + app.gchr_atr_size_y[i]))) break;
            }
        }

        // An upward scan that finds nothing leaves i at end plus one, which is turned into -1
        // here.
        if (step > 0 && i > end)
        {
            i = -1;
        }

        // While the airship offset is positive, the player only collides with type-10 characters.
        if (app.air_ship_ofy > 0 && num == app.plyIdx)
        {
            if (i >= 0 && app.gchr_char_type[i] == 10) return i;
            return -1;
        }
        return i;
    }

    /// <summary>
    /// Box-overlap test: num's own size placed at (x, y) against every other live, visible
    /// character. Scans from the top index down and returns the first overlap or -1. Touching edges
    /// do not overlap because every comparison is strict.
    /// </summary>
    int chr_hit_chk2(gameSystem.GameLib app, int num, int x, int y)
    {
        int i, xx, yy;

        xx = x + app.gchr_atr_size_x[num];
        yy = y + app.gchr_atr_size_y[num];

        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (i == num || i == app.ply_act_num || i == app.ply_sub_num) continue;

            int xx2 = xx;
            int yy2 = yy;

            if (gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0 &&
                app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 &&
                app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP)
            {
                int x2 = app.gchr_x[i] + app.gchr_atr_size_x[i];
                int y2 = app.gchr_y[i] + app.gchr_atr_size_y[i];

                if (x < x2 && xx2 > app.gchr_x[i] && y < y2 && yy2 > app.gchr_y[i])
                {
                    break;
                }
            }
        }
        return i;
    }

    /// <summary>
    /// Overlap test that treats both boxes as one 60x60 cell, limited to live characters showing
    /// images 58 to 61, 64 or 65. For example, x 100 overlaps a character at 150, since 100 &lt;
    /// 210 and 160 &gt; 150.
    /// </summary>
    public int chr_box_hit_chk(gameSystem.GameLib app, int num, int x, int y)
    {
        int i, flg = 0;
        int xx2 = x + 60, yy2 = y + 60;

        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (i == num || i == app.ply_act_num || i == app.ply_sub_num) continue;

            flg = 0;
            int xx = xx2, yy = yy2;

            if (!gchr_chk_life(app, i))
            {
                continue;
            }
            switch (app.gchr_image_num[i])
            {
                case 58:
                case 59:
                case 60:
                case 61:
                case 65:
                case 64:
                    flg = 1;
                    break;
            }
            if (flg == 0)
            {
                continue;
            }

            int x2 = app.gchr_x[i] + 60, y2 = app.gchr_y[i] + 60;

            if (x < x2 && xx > app.gchr_x[i] && y < y2 && yy > app.gchr_y[i])
            {
                break;
            }
        }
        return i;
    }

    /// <summary>
    /// Same 60x60 cell overlap as chr_box_hit_chk, but with the character filter of chr_hit_chk2
    /// instead of the image list.
    /// </summary>
    public int chr_hit_chk3(gameSystem.GameLib app, int num, int x, int y)
    {
        int i, xx = x + 60, yy = y + 60;

        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (i == num || i == app.ply_act_num || i == app.ply_sub_num) continue;
            int xx2 = xx, yy2 = yy;

            if (gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0 &&
                app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 &&
                app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP)
            {
                int x2 = app.gchr_x[i] + 60, y2 = app.gchr_y[i] + 60;

                if (x < x2 && xx2 > app.gchr_x[i] && y < y2 && yy2 > app.gchr_y[i])
                {
                    break;
                }
            }
        }
        return i;
    }

    /// <summary>
    /// Proximity test between the centres of num (placed at x, y) and character chk. The threshold
    /// is the mean of the two widths scaled by par percent: widths 60 and 40 with par 80 give n =
    /// 40. Returns chk when the sub_dis_get distance is within n, otherwise -1.
    /// </summary>
    int chr_area_hit_chk(gameSystem.GameLib app, int num, int x, int y, int chk, int par)
    {
        int n, x2, y2, dw2;
        int ret = -1;

        if (gchr_chk_life(app, chk) && (app.gchr_flg[chk] & KEY_DIR_18) == 0 &&
            app.gchr_char_type[chk] != 2 && app.gchr_char_type[chk] != 9 && app.gchr_char_type[chk] != 11 &&
            app.gchr_char_type[chk] != KEY_DIR_SC_UP)
        {
            n = (app.gchr_atr_size_x[num] + app.gchr_atr_size_x[chk]) / 2;
            n = n * par / 100;

            int xx = x + app.gchr_atr_size_x[num] / 2;
            int yy = y + app.gchr_atr_size_y[num] / 2;
            x2 = app.gchr_x[chk] + app.gchr_atr_size_x[chk] / 2;
            y2 = app.gchr_y[chk] + app.gchr_atr_size_y[chk] / 2;

            dw2 = sub_dis_get(app, xx, yy, x2, y2);
            if (dw2 <= n)
            {
                ret = chk;
            }
        }
        return ret;
    }

    void switch_on_chr_chk(gameSystem.GameLib app, int num)
    {
        int i, c = 0, d, pwr = 0, wrk = 6, psub = app.scr_hensu[269 + app.ply_sub_num];
        // Positions are compared in 16.16 fixed point, so the switch is only checked while the
        // player's fine position sits exactly on its whole-pixel position.
        int xx = app.gchr_x[app.plyIdx] * 65536, yy = app.gchr_y[app.plyIdx] * 65536;

        if (app.ply_fmov_x[app.plyIdx] == xx && app.ply_fmov_y[app.plyIdx] == yy)
        {
            for (i = 0; i < 2; i++)
            {
                // Index i is tested if it is the player, or if the partner index is 0 or 1 and bit
                // 2 of scr_hensu[1434] is set.
                if (i == app.plyIdx || (psub >= 0 && psub < 2 && (app.scr_hensu[1434] & 2) != 0))
                {
                    int par = KEY_DIR_ANA_ALL;
                    // Each player has a bit in scr_flg[6]. A player whose bit is already set is
                    // tested with the 80 percent radius instead of KEY_DIR_ANA_ALL.
                    if ((app.scr_flg[wrk] & 1 << 1 + i) != 0)
                    {
                        par = 80;
                    }
                    if (chr_area_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], i, par) != -1)
                    {
                        pwr |= 1 << (1 + i & KEY_DIR_17);
                    }
                    c = 1;
                }
            }
        }
        // The switch event fires only on a change between no player on it and some player on it. A
        // change from one nonzero bit set to another just updates scr_flg[6].
        if (c != 0)
        {
            d = -1;
            if (app.scr_flg[wrk] == 0)
            {
                if (pwr != 0)
                {
                    d = num;
                }
            }
            else
            {
                if (pwr == 0)
                {
                    d = num;
                }
            }
            app.scr_flg[wrk] = (sbyte)pwr;
            if (d != -1)
            {
                app.scr_hensu[KEY_DIR_SC_DN] = 1;
                Scr_event_go_chk(app, (short)num);
            }
        }
    }

    /// <summary>
    /// Clears flag bit 0x10000 and sets KEY_DIR_2. KEY_DIR_2 makes bomb_chr_think and
    /// tbox_tmp_think return at once afterwards.
    /// </summary>
    void bomb_mag_reset(gameSystem.GameLib app, int num)
    {
        app.gchr_flg[num] &= -65537;
        app.gchr_flg[num] |= KEY_DIR_2;
    }

    /// <summary>
    /// Fires the bomb's projectile pattern once, centred on the bomb, then marks it spent. It acts
    /// only while flag bit 0x10000 is clear and no character is acting; t stays -1 otherwise, and
    /// the function returns. Rows of mag_bom_tbl[0] are read until a row starting with -1.
    /// </summary>
    void bomb_chr_think(gameSystem.GameLib app, int num)
    {
        int tbl, row, x, y, tama, spd;

        if ((app.gchr_flg[num] & KEY_DIR_2) != 0) return;

        int t = -1;
        int tsub = 0;

        if ((app.gchr_flg[num] & 65536) == 0 && app.ply_act_num == -1)
        {
            t = app.plyIdx;
            tsub = USER_KEY_BUTTON_MAX;
        }
        if (t == -1) return;

        int fl = 0;

        for (tbl = 0, row = 0; mag_bom_tbl[tbl][row][0] != -1; row++)
        {
            x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 + mag_bom_tbl[tbl][row][0];
            y = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2 + mag_bom_tbl[tbl][row][1];
            tama = time_tama_make(app, (short)x, (short)y, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX,
                app.gchr_str[num], mag_bom_tbl[tbl][row][2], tsub | 329224);
            // A projectile that could not be created is skipped, and the remaining rows are still
            // tried.
            if (tama == -1) continue;

            app.tama_efe[tama] = 11;
            app.tama_img[tama] = KEY_DIR_19;
            app.tama_img_pat[tama] = 395;
            app.tama_ofs_chr[tama] = -1;
            if (row != 0)
            {
                // Every row after the first starts with a wait of 4.
                app.tama_wait[tama] = 4;
            }
            app.tama_deg[tama] = mag_bom_tbl[tbl][row][3];
            spd = mag_bom_tbl[tbl][row][4];
            // A table speed of 0 becomes 1; any other speed is scaled by KEY_DIR_18 before
            // tama_spd_set turns angle and speed into motion.
            if (spd == 0)
            {
                spd = 1;
            }
            else
            {
                spd *= KEY_DIR_18;
            }
            app.tama_spd[tama] = spd;
            tama_spd_set(app, tama, app.tama_deg[tama], app.tama_spd[tama]);

            // The sound and screen effect play once per burst, on the first projectile that was
            // created.
            if (fl == 0)
            {
                snd_req_sub(app, KEY_DIR_13, 1);
                efe_set(app, 7, 10, 0, 0, 0);
                fl = 1;
            }
        }
        // The bomb is marked spent even if no projectile could be created.
        bomb_mag_reset(app, num);
    }

    /// <summary>
    /// Countdown for a temporary object. Each call clears flag bit 32 and lowers gchr_think_cnt. On
    /// even counts below 6 (4, 2, 0) it sets KEY_DIR_18, the flag that the hit tests treat as
    /// absent. At zero it sets KEY_DIR_2, so later calls do nothing.
    /// </summary>
    void tbox_tmp_think(gameSystem.GameLib app, int num)
    {
        if ((app.gchr_flg[num] & KEY_DIR_2) != 0 || app.gchr_think_cnt[num] <= 0) return;
        app.gchr_think_cnt[num]--;
        app.gchr_flg[num] &= -33;

        if (app.gchr_think_cnt[num] < 6 && ((app.gchr_think_cnt[num] & 1) == 0))
        {
            app.gchr_flg[num] |= KEY_DIR_18;
        }
        if (app.gchr_think_cnt[num] == 0)
        {
            app.gchr_flg[num] |= KEY_DIR_2;
        }
    }

    /// <summary>
    /// Takes pixel coordinates and converts them to a cell. Returns false only when the cell's
    /// 12-bit attribute lies between atrWlk[KEY_DIR_7] and atrWlk[3] inclusive.
    /// </summary>
    bool nul_floor_chk(gameSystem.GameLib app, int x, int y)
    {
        int x2 = x / 60, y2 = y / 60;
        int a = app.map_data[x2][y2] & 0x0FFF;

        if (a >= app.atrWlk[KEY_DIR_7] && a <= app.atrWlk[3]) return false;
        return true;
    }

    /// <summary>
    /// Finds the live moving-floor character (move type 5) under a probe point for num, or returns
    /// -1. The probe is num's horizontal centre plus ofsx. Vertically it sits above the top by a
    /// negative ofsy, or one step above the bottom plus ofsy.
    /// </summary>
    int mov_flo_dis_chk(gameSystem.GameLib app, int num, int ofsx, int ofsy)
    {
        int i;
        int x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 + ofsx;
        int y, plo;

        if (ofsy < 0)
        {
            y = app.gchr_y[num] + ofsy;
            plo = -1;
        }
        else
        {
            y = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 60 / cel_move_cnt) + ofsy;
            plo = app.gchr_y[num] + app.gchr_atr_size_y[num];
        }

        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (app.gchr_move_type[i] != 5 || !gchr_chk_life(app, i)) continue;
            int x2, y2;

            // For the player the probe must lie inside the floor box, edges included. The player's
            // bottom may also reach at most three steps below the floor's bottom when now_mov_flg
            // is 0, or one step while it is set.
            if (app.plyIdx == num)
            {
                x2 = app.gchr_atr_size_x[i];
                y2 = app.gchr_atr_size_y[i];
                if (x >= app.gchr_x[i] && x <= app.gchr_x[i] + x2 && y >= app.gchr_y[i] && y <= app.gchr_y[i] + y2)
                {
                    if (app.now_mov_flg == 0)
                    {
                        if (plo <= app.gchr_y[i] + y2 + 60 / cel_move_cnt * 3)
                        {
                            return i;
                        }
                    }
                    else
                    {
                        if (plo <= app.gchr_y[i] + y2 + 60 / cel_move_cnt * 1)
                        {
                            return i;
                        }
                    }
                }
                continue;
            }
            // With lif_thw_flg clear, only a horizontal match is needed first. The vertical window
            // then depends on whether num is the sub player and whether both offsets are zero.
            if (app.lif_thw_flg == 0)
            {
                x2 = app.gchr_atr_size_x[i];
                y2 = app.gchr_atr_size_y[i];
                if (x >= app.gchr_x[i] && x <= app.gchr_x[i] + x2)
                {
                    if (num == app.plyIdx || num == app.ply_sub_num)
                    {
                        if (ofsy == 0 && ofsx == 0)
                        {
                            // With no offset, a probe in the upper half looks one step lower. A
                            // probe in the lower half looks one step higher, with a window that
                            // reaches two steps past the floor's middle.
                            if (y <= app.gchr_y[i] + y2 / 2)
                            {
                                if (y + 60 / cel_move_cnt >= app.gchr_y[i] && y + 60 / cel_move_cnt <= app.gchr_y[i] + y2)
                                {
                                    return i;
                                }
                            }
                            else
                            {
                                if (y - 60 / cel_move_cnt >= app.gchr_y[i] && y - 60 / cel_move_cnt <= app.gchr_y[i] + y2 / 2 + 60 / cel_move_cnt * 2)
                                {
                                    return i;
                                }
                            }
                        }
                        else
                        {
                            if (y + 60 / cel_move_cnt >= app.gchr_y[i] && y + 60 / cel_move_cnt <= app.gchr_y[i] + y2)
                            {
                                return i;
                            }
                        }
                    }
                    else
                    {
                        if (y + 60 / cel_move_cnt >= app.gchr_y[i] && y + 60 / cel_move_cnt <= app.gchr_y[i] + y2)
                        {
                            return i;
                        }
                    }
                }
                continue;
            }
            // With lif_thw_flg set, only a type-0 character is matched, using a strict inside
            // test. Any other type returns -1 at the first live moving floor found.
            if (app.gchr_char_type[num] == 0)
            {
                x2 = app.gchr_atr_size_x[i];
                y2 = app.gchr_atr_size_y[i];
                if (x > app.gchr_x[i] && x < app.gchr_x[i] + x2 && y > app.gchr_y[i] && y < app.gchr_y[i] + y2)
                {
                    return i;
                }
            }
            else
            {
                return -1;
            }
        }
        return i;
    }

    /// <summary>
    /// Returns 1 when the character's centre cell and the cell three quarters down its box both
    /// have attributes in the atrWlk[KEY_DIR_7]..atrWlk[3] range, and no cobweb is at the centre
    /// cell. Otherwise it returns 0. It always returns 0 when scr_hensu[3] equals KEY_DIR_MENU or
    /// ply_ent_flg is set.
    /// </summary>
    int map_fal_chk(gameSystem.GameLib app, int num)
    {
        int a, x, y;

        if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) return 0;

        x = (app.gchr_x[num] + app.gchr_atr_size_x[num] / 2) / 60;
        y = (app.gchr_y[num] + app.gchr_atr_size_y[num] / 2) / 60;
        a = map_hit_get(app, num, x, y);

        if (a >= app.atrWlk[KEY_DIR_7] && a <= app.atrWlk[3])
        {
            int y2 = (app.gchr_y[num] + app.gchr_atr_size_y[num] * 3 / 4) / 60;
            a = map_hit_get(app, num, x, y2);
            if (a < app.atrWlk[KEY_DIR_7] || a > app.atrWlk[3])
            {
                return 0;
            }
            if (cobweb_pos_chk(app, x * 60, y * 60) != -1)
            {
                return 0;
            }
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Speed along a slippery cell. mod 0 uses the movement direction and samples the box centre
    /// after a one-pixel nudge for some directions. It returns the full speed on attributes in
    /// (atrWlk[3], atrWlk[5]] and half speed elsewhere.
    /// </summary>
    int mov_srp_chk(gameSystem.GameLib app, int num, int spd, int mod)
    {
        int mx, my, x, y, p, c;

        c = (mod == 0) ? app.gchr_move_muki[num] : app.gchr_muki[num];

        mx = muki_pos_get2(app, 0, app.gchr_x[num], (sbyte)c, spd);
        my = muki_pos_get2(app, 1, app.gchr_y[num], (sbyte)c, spd);

        if (mod == 0)
        {
            if (c == 1 || c == 5 || c == 4)
            {
                my--;
            }
            if (c == 2 || c == 5 || c == 6)
            {
                mx--;
            }
            if (c == 4)
            {
                mx++;
            }

            x = mx + app.gchr_atr_size_x[num] / 2;
            y = my + app.gchr_atr_size_y[num] / 2;
        }
        else
        {
            if ((c & 1) == 0)
            {
                my += app.gchr_atr_size_y[num] / 2;
            }
            else
            {
                mx += app.gchr_atr_size_x[num] / 2;
            }

            if (c == 0)
            {
                mx += app.gchr_atr_size_x[num] - 1;
            }
            if (c == 3)
            {
                my += app.gchr_atr_size_y[num] - 1;
            }

            x = mx;
            y = my;
        }
        x /= 60;
        y /= 60;
        // This mask is 8447 rather than the 0x0FFF used elsewhere, so the attribute kept here can
        // differ from the other checks.
        p = app.map_data[x][y] & 8447;

        if (mod == 0)
        {
            if (p > app.atrWlk[3] && p <= app.atrWlk[5])
            {
                return spd;
            }
        }
        else
        {
            // On a blocking attribute the speed becomes the distance to the cell boundary. gchr_x
            // 130 on an even direction gives |120 - 130| = 10; direction 0 turns that into 60 - 10
            // = 50, the gap to the next boundary. An aligned position gives 0.
            if (p > app.atrWlk[3])
            {
                if ((c & 1) == 0)
                {
                    spd = app.gchr_x[num] / 60 * 60 - app.gchr_x[num];
                }
                else
                {
                    spd = app.gchr_y[num] / 60 * 60 - app.gchr_y[num];
                }
                if (spd < 0)
                {
                    spd *= -1;
                }

                if (c == 0 || c == 3)
                {
                    if (spd > 0)
                    {
                        spd = 60 - spd;
                    }
                }
            }
            return spd;
        }
        return spd / 2;
    }

    /// <summary>
    /// Returns pos moved back one cell on the axis that matches the movement direction's parity: x
    /// for odd directions, y for even ones. It does so only when pos lies past the character's
    /// origin; otherwise it returns 0, which chr_hit_chk_sub reads as no shift.
    /// </summary>
    int bos_correc_pos(gameSystem.GameLib app, int num, int cod, int pos)
    {
        int ret = 0;

        if (cod == 0 && (app.gchr_move_muki[num] & 1) == 1)
        {
            if (pos - app.gchr_x[num] > 0)
            {
                ret = pos - 60;
            }
        }
        else if (cod == 1 && (app.gchr_move_muki[num] & 1) == 0)
        {
            if (pos - app.gchr_y[num] > 0)
            {
                ret = pos - 60;
            }
        }

        return ret;
    }

    /// <summary>
    /// Stores the map height under the four corners of num's object box. The indices are 0 origin,
    /// 1 right, 2 bottom and 3 both, matching move_point_tbl. Corners outside the map keep their
    /// old value. Nothing is updated while SYS_KEY_BUTTON_MOVE_END is set.
    /// </summary>
    void chr_height_set(gameSystem.GameLib app, int num)
    {
        if ((app.gchr_flg2[num] & SYS_KEY_BUTTON_MOVE_END) != 0)
        {
            return;
        }
        int i, x, y, xa = app.gchr_atr_size_x[num] - 1, ya = app.gchr_atr_size_y[num] - 1;

        for (i = 0; i < 4; i++)
        {
            x = app.gchr_object_x[num];
            y = app.gchr_object_y[num];

            switch (i)
            {
                case 1:
                    x += xa;
                    break;
                case 2:
                    y += ya;
                    break;
                case 3:
                    x += xa;
                    y += ya;
                    break;
            }
            int x2 = x / 60, y2 = y / 60;

            if (x2 >= 0 && x2 < app.map_size_x && y2 >= 0 && y2 < app.map_size_y)
            {
                app.gchr_height[num][i] = (sbyte)(app.map_dat_height[x2][y2] & KEY_DIR_1);
            }
        }
    }

    /// <summary>
    /// Adds up the first pla entries of map_flo_max_tbl[map], for example entries 0 to 2 when pla
    /// is 3. Any mod other than 0 and any pla up to 0 give 0.
    /// </summary>
    int get_map_item_num2(gameSystem.GameLib app, int map, int pla, int mod)
    {
        int i, ret = 0;

        for (i = 0; i < pla; i++)
        {
            if (mod == 0)
            {
                ret += map_flo_max_tbl[map][i];
            }
        }
        return ret;
    }

    /// <summary>
    /// Empties the saved-character table: clears KEY_DIR_6 id slots and sets the entry count at
    /// scr_hensu[1470] to 0.
    /// </summary>
    void sp_chr_init(gameSystem.GameLib app)
    {
        for (int i = 0; i < KEY_DIR_6; i++)
        {
            app.scr_hensu[1514 + i] = 0;
        }
        app.scr_hensu[1470] = 0;
    }

    /// <summary>
    /// The saved-character table lives in scr_hensu. The count is at 1470, and parallel arrays hold
    /// id (1514), x (1474), y (1494), image (1534) and direction (1554). A known character gets its
    /// saved position, image and direction back. An unknown one is appended with its current values
    /// while fewer than KEY_DIR_6 entries exist, and is ignored when the table is full.
    /// </summary>
    void sp_chr_req(gameSystem.GameLib app, int num)
    {
        int i, idx;
        int w = 0;

        idx = app.scr_hensu[1470];
        for (i = 0; i < idx; i++)
        {
            w = i;
            if (app.scr_hensu[1514 + w] == num)
            {
                app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[1474 + w];
                app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[1494 + w];
                app.gchr_image_num[num] = (sbyte)(app.scr_hensu[1534 + w] & 255);
                app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)(app.scr_hensu[1554 + w] & 255);
                break;
            }
        }
        if (i == idx && i < KEY_DIR_6)
        {
            w = i;

            app.scr_hensu[1514 + w] = (short)num;
            app.scr_hensu[1474 + w] = app.gchr_object_x[num];
            app.scr_hensu[1494 + w] = app.gchr_object_y[num];
            app.scr_hensu[1534 + w] = (short)(app.gchr_image_num[num] & 255);
            app.scr_hensu[1554 + w] = (short)(app.gchr_muki[num] & 255);
            app.scr_hensu[1470]++;
        }
    }

    /// <summary>
    /// Returns the table slot holding num, or -1. A slot containing 0 never matches, so character 0
    /// is never found.
    /// </summary>
    int sp_chr_idx_get(gameSystem.GameLib app, int num)
    {
        int i;
        int ret = -1;
        {
            int idx = app.scr_hensu[1470];
            for (i = 0; i < idx; i++)
            {
                int chr_nm = app.scr_hensu[1514 + i];
                if (chr_nm != 0 && chr_nm == num)
                {
                    ret = i;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Overwrites the saved record with the character's current gchr position, image and direction.
    /// Only the low 8 bits of image and direction are kept, and nothing happens if num has no slot.
    /// </summary>
    void sp_chr_hensu_set(gameSystem.GameLib app, int num)
    {
        int i = sp_chr_idx_get(app, num);

        if (i >= 0)
        {
            app.scr_hensu[1474 + i] = app.gchr_x[num];
            app.scr_hensu[1494 + i] = app.gchr_y[num];
            app.scr_hensu[1534 + i] = (short)(app.gchr_image_num[num] & 255);
            app.scr_hensu[1554 + i] = (short)(app.gchr_muki[num] & 255);
        }
    }
}
