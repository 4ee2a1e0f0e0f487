public partial class gameSystem
{
    /// <summary>
    /// Weight table read by eve_sikake_ctrl, indexed by the last decimal digit of a character's
    /// gchr_weight (1 to 9, since a digit of 0 or less is skipped there).
    /// </summary>
    public int[] sikake_wit;
    /// <summary>
    /// Moving-floor rows as the code reads them: column 0 is the packed map/place key, 1 the floor
    /// index within that place, 2 the axis (0 moves along x), 3 and 4 the two end cells in 60-unit
    /// steps, 5 the think count, 6 half the base speed, 7 a scr_flg index gating motion, or 999 for
    /// none. mov_flor_init stops scanning at the first row whose column 0 is -1.
    /// </summary>
    public int[][] flo_thk_tbl;
    // Per map and place, the number of movable floors.
    public int[][] map_flo_max_tbl = { new int[] { 0 }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 0 }, new int[] { 0 },
        null, null, null, null, null, null, null, null, null, null, new int[] { 0 }, null, null, null, null, new int[] { 0 } };
    /// <summary>
    /// Only column 0 is read here, by eve_sinkei_ctrl, to restore a character's move type from its
    /// saved think value.
    /// </summary>
    public sbyte[][] mst_think_tbl;
    /// <summary>
    /// Rest Y for each sikake entry; eve_sikake_ctrl offsets these by the summed weight, and the
    /// midpoint of entries 0 and 1 is the solved position.
    /// </summary>
    public short[] sikake_pos;
    /// <summary>
    /// Returns 1 as soon as any live value differs from what sp_chr_save would store, and 0 when
    /// all match. It compares exactly the slots sp_chr_save writes, but takes the map and place
    /// from scr_hensu[299] and [300] instead of parameters.
    /// </summary>
    private int sp_chr_save_chk(GameLib app)
    {
        int idx;
        int count;
        int chr;
        int mapNo;
        int placeNo;
        int slot;
        int saved = 0;
        mapNo = app.scr_hensu[299];
        placeNo = app.scr_hensu[300];
        count = map_flo_max_tbl[mapNo][placeNo];
        if (count > 0)
        {
            // Characters 0 and 1 are never treated as moving floors, so the scan starts at 2.
            for (idx = 2; idx < app.eveChrCnt; idx++)
            {
                if ((app.gchr_move_type[idx] == 5) &&
                        gchr_chk_life(app, idx))
                {
                    // Once flo_idx_max floors have been compared, any further type-5 characters
                    // are ignored.
                    if (saved == app.flo_idx_max)
                        continue;

                    // The slot base comes from the floor's table row, so the same row always maps
                    // to the same scr_hensu triple that mov_flor_init reads back.
                    slot = app.flo_start_idx + flo_thk_tbl[app.gchr_think_val[idx]][1];
                    // The third word packs the speed into the high byte and the move direction
                    // into the low byte; for example, speed 3 with direction 2 gives (3 << 8) | 2
                    // = 770.
                    if (((app.scr_hensu[1471 + slot] != app.gchr_x[idx]) || (app.scr_hensu[1472 + slot] != app.gchr_y[idx])) ||
                            (app.scr_hensu[1473 + slot] != (short) ((app.gchr_spd[idx] << 8) | app.gchr_move_muki[idx])))
                        return 1;

                    saved++;
                }
            }
        }
        // scr_hensu[1470] counts the lift entries. Entry i keeps its character id at 1514+i, its x
        // at 1474+i, its y at 1494+i, its image at 1534+i and its facing at 1554+i, with each
        // column 20 words apart.
        count = app.scr_hensu[1470];
        for (idx = 0; idx < count; idx++)
        {
            int entry = idx;
            chr = app.scr_hensu[1514 + entry];
            // An id of 0 or below marks an unused entry here.
            if (chr > 0)
            {
                if (((app.scr_hensu[1474 + entry] != app.gchr_x[chr]) || (app.scr_hensu[1494 + entry] != app.gchr_y[chr])) ||
                        ((app.scr_hensu[1534 + entry] != (short) (app.gchr_image_num[chr] & 255)) || (app.scr_hensu[1554 + entry] != (short) (app.gchr_muki[chr] & 255))))
                    return 1;

            }
        }
        return 0;
    }

    /// <summary>
    /// Writes the same floor and lift fields that sp_chr_save_chk compares. map and pla only pick
    /// the floor count; a map whose map_flo_max_tbl row is null raises NullReferenceException on
    /// this lookup.
    /// </summary>
    private void sp_chr_save(GameLib app, int map, int pla)
    {
        int idx;
        int count;
        int chr;
        int slot;
        int saved = 0;
        count = map_flo_max_tbl[map][pla];
        if (count > 0)
        {
            for (idx = 2; idx < app.eveChrCnt; idx++)
            {
                if ((app.gchr_move_type[idx] == 5) &&
                        gchr_chk_life(app, idx))
                {
                    if (saved == app.flo_idx_max)
                        continue;

                    slot = app.flo_start_idx + flo_thk_tbl[app.gchr_think_val[idx]][1];
                    app.scr_hensu[1471 + slot] = app.gchr_x[idx];
                    app.scr_hensu[1472 + slot] = app.gchr_y[idx];
                    app.scr_hensu[1473 + slot] = (short) ((app.gchr_spd[idx] << 8) | app.gchr_move_muki[idx]);
                    saved++;
                }
            }
        }
        count = app.scr_hensu[1470];
        for (idx = 0; idx < count; idx++)
        {
            int entry = idx;
            chr = app.scr_hensu[1514 + entry];
            if (chr > 0)
            {
                app.scr_hensu[1474 + entry] = app.gchr_x[chr];
                app.scr_hensu[1494 + entry] = app.gchr_y[chr];
                app.scr_hensu[1534 + entry] = (short) (app.gchr_image_num[chr] & 255);
                app.scr_hensu[1554 + entry] = (short) (app.gchr_muki[chr] & 255);
            }
        }
    }

    /// <summary>
    /// With mode 0, refreshes every lift entry whose id is nonzero. Any other mode refreshes only
    /// the first entry whose id equals num and then stops. Unlike sp_chr_save, negative ids are
    /// also written here.
    /// </summary>
    private void chr_lift_save(GameLib app, int map, int pla, int num, int mode)
    {
        {
            int idx;
            int count = app.scr_hensu[1470];
            for (idx = 0; idx < count; ++idx)
            {
                int entry = idx;
                int chr = app.scr_hensu[1514 + entry];
                if (mode == 0)
                {
                    if (chr != 0)
                    {
                        app.scr_hensu[1474 + entry] = app.gchr_x[chr];
                        app.scr_hensu[1494 + entry] = app.gchr_y[chr];
                        app.scr_hensu[1534 + entry] = (short) (app.gchr_image_num[chr] & 255);
                        app.scr_hensu[1554 + entry] = (short) (app.gchr_muki[chr] & 255);
                    }
                }
                else if (chr != 0 && chr == num)
                {
                    app.scr_hensu[1474 + entry] = app.gchr_x[chr];
                    app.scr_hensu[1494 + entry] = app.gchr_y[chr];
                    app.scr_hensu[1534 + entry] = (short) (app.gchr_image_num[chr] & 255);
                    app.scr_hensu[1554 + entry] = (short) (app.gchr_muki[chr] & 255);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns false if the box from (x, y) to (x+sizX, y+sizY), inclusive on both ends, touches
    /// another stored lift entry or the player; otherwise it returns true. Lift entries are read
    /// from the saved scr_hensu positions, not from live gchr data, so they reflect the last
    /// chr_lift_save or sp_chr_save.
    /// </summary>
    private bool lift_suc_chk(GameLib app, int num, int x, int y, int sizX, int sizY)
    {
        int idx;
        int entry;
        int chr;
        int count;
        int left = x;
        int right;
        int top = y;
        right = left + sizX;
        int bottom = top + sizY;
        int otherLeft;
        int otherRight;
        int otherTop;
        int otherBottom;
        for (count = app.scr_hensu[1470], idx = 0; idx < count; ++idx)
        {
            entry = idx;
            chr = app.scr_hensu[1514 + entry];
            // The lift's own record is skipped so it never blocks itself.
            if (chr != 0 && chr != num)
            {
                otherLeft = app.scr_hensu[1474 + entry];
                otherTop = app.scr_hensu[1494 + entry];
                // Each other lift is taken as a 60x60 square. For example, with x = 120 and sizX =
                // 59, right is 179, and an entry at 180 does not overlap.
                otherRight = otherLeft + 59;
                otherBottom = otherTop + 59;
                if (((left <= otherRight) && (right >= otherLeft)) &&
                        ((top <= otherBottom) && (bottom >= otherTop)))
                    return false;
            }
        }
        // When num is the player, the player box is not tested against itself.
        if (num != app.plyIdx)
        {
            otherLeft = app.gchr_x[app.plyIdx];
            otherTop = app.gchr_y[app.plyIdx];
            otherRight = otherLeft + (app.gchr_atr_size_x[app.plyIdx] - 1);
            otherBottom = otherTop + (app.gchr_atr_size_y[app.plyIdx] - 1);
            if (((left <= otherRight) && (right >= otherLeft)) &&
                    ((top <= otherBottom) && (bottom >= otherTop)))
                return false;

        }
        return true;
    }

    /// <summary>
    /// Empties all KEY_DIR_2 fixed-floor slots; -1 marks a free slot.
    /// </summary>
    private void kotei_flo_init(GameLib app)
    {
        app.kotei_flo_cnt = 0;
        for (int idx = 0; idx < KEY_DIR_2; idx++)
        {
            app.kotei_flo_num[idx] = -1;
        }
    }

    /// <summary>
    /// Registers num as a fixed floor in the first free slot, storing its position and size in
    /// 60-unit cells. If num is already registered, the loop breaks early and nothing changes. If
    /// every slot is taken, slot stays -1 and num is not stored.
    /// </summary>
    private void kotei_flo_req(GameLib app, int num)
    {
        int idx;
        int slot = -1;
        for (idx = 0; idx < KEY_DIR_2; ++idx)
        {
            if ((app.kotei_flo_num[idx] == -1) &&
                    (slot == -1))
            {
                slot = idx;
            }
            else if (app.kotei_flo_num[idx] == num)
            {
                slot = idx;
                break;
            }
        }
        // idx only reaches KEY_DIR_2 when num was not found, which makes this the insert path.
        if ((idx == KEY_DIR_2) &&
                (slot != -1))
        {
            app.kotei_flo_num[slot] = (short) num;
            // Cells use integer division: an x of 130 becomes cell 2, and a width of 120 becomes 2
            // cells.
            app.kotei_flo_x[slot] = (short) (app.gchr_x[num] / 60);
            app.kotei_flo_y[slot] = (short) (app.gchr_y[num] / 60);
            app.kotei_flo_sx[slot] = (short) (app.gchr_atr_size_x[num] / 60);
            app.kotei_flo_sy[slot] = (short) (app.gchr_atr_size_y[num] / 60);
            app.kotei_flo_cnt++;
        }
    }

    /// <summary>
    /// Frees the first slot holding num. If the count ever drops below zero, the whole table is
    /// reset.
    /// </summary>
    private void kotei_flo_free(GameLib app, int num)
    {
        int idx;
        int slot;

        slot = -1;
        for (idx = 0; idx < KEY_DIR_2; idx++)
        {
            if (app.kotei_flo_num[idx] == num)
            {
                slot = idx;
                break;
            }
        }
        if (slot != -1)
        {
            app.kotei_flo_num[slot] = -1;
            app.kotei_flo_cnt--;
            if (app.kotei_flo_cnt < 0)
            {
                kotei_flo_init(app);
            }
        }
    }

    /// <summary>
    /// mx and my are cell coordinates. The method returns 1 if they fall in any registered floor's
    /// half-open cell rectangle; for example, a floor at (2,3) of size (2,1) covers mx 2 to 3 at my
    /// 3. The scan stops once kotei_flo_cnt occupied slots have been checked.
    /// </summary>
    private int kotei_flo_chk(GameLib app, int mx, int my)
    {
        int idx;
        int found;
        int result = 0;
        for (idx = 0, found = 0; found < app.kotei_flo_cnt && idx < KEY_DIR_2; idx++)
        {
            if (app.kotei_flo_num[idx] != -1)
            {
                if ((mx >= app.kotei_flo_x[idx] && mx < app.kotei_flo_x[idx] + app.kotei_flo_sx[idx]) &&
                        (my >= app.kotei_flo_y[idx] && my < app.kotei_flo_y[idx] + app.kotei_flo_sy[idx]))
                {
                    result = 1;
                    break;
                }
                found++;
            }
        }
        return result;
    }

    /// <summary>
    /// Binds num to the next unused moving-floor row for the current map and place, chosen by
    /// matching column 1 against flo_idx_max, so successive calls take floors 0, 1, 2 in order. A
    /// character with no matching row is registered as a fixed floor.
    /// </summary>
    private void mov_flor_init(GameLib app, int num)
    {
        int row;
        int dir;
        int target;
        int slot;
        int savedSpeed;
        int key;
        int matched = 0;
        // Key is the low 6 bits of the map shifted left by 2, OR'd with the place; map 17 and
        // place 1 give 69. A place above 3 would spill into the map bits.
        key = ((app.scr_hensu[299] & 63) << 2) | app.scr_hensu[300];
        for (row = 0; flo_thk_tbl[row][0] != -1; row++)
        {
            if ((flo_thk_tbl[row][0] == key) && flo_thk_tbl[row][1] == app.flo_idx_max)
            {
                matched = 1;
                app.gchr_think_val[num] = (short) row;
                app.gchr_think_cnt[num] = (sbyte) flo_thk_tbl[row][5];
                // The table stores half the speed, so a value of 2 gives a base speed of 4.
                app.gchr_bas_spd[num] = (short) (flo_thk_tbl[row][6] * 2);
                app.gchr_flg[num] |= 128;
                app.gchr_spd[num] = app.gchr_bas_spd[num];
                // A gated floor starts stopped while its scr_flg is 0; mov_flor_flg_chk restores
                // the speed once the flag is set.
                if ((flo_thk_tbl[row][7] != 999) && app.scr_flg[flo_thk_tbl[row][7]] == 0)
                    app.gchr_spd[num] = 0;

                // On the x axis, direction 2 moves toward smaller x and 0 toward larger. On y, 1
                // moves toward smaller y and 3 toward larger. The start is column 3, so the floor
                // first heads to column 4.
                if ((flo_thk_tbl[row][2] & 1) == 0)
                    dir = flo_thk_tbl[row][3] > flo_thk_tbl[row][4] ? 2 : 0;
                else
                    dir = flo_thk_tbl[row][3] > flo_thk_tbl[row][4] ? 1 : 3;

                app.gchr_move_muki[num] = (sbyte) dir;
                // Target in pixels, so an end cell of 5 gives 300.
                target = flo_thk_tbl[row][4] * 60;
                slot = app.flo_start_idx + app.flo_idx_max;
                savedSpeed = (app.scr_hensu[1473 + slot] >> 8) & 255;
                // An x of -1 or a saved speed of 0 means no state was saved, so the starting
                // position is recorded. Otherwise the saved position and direction are restored.
                if (app.scr_hensu[1471 + slot] == -1 || savedSpeed <= 0)
                {
                    app.scr_hensu[1471 + slot] = app.gchr_object_x[num];
                    app.scr_hensu[1472 + slot] = app.gchr_object_y[num];
                }
                else
                {
                    app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[1471 + slot];
                    app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[1472 + slot];
                    app.gchr_move_muki[num] = (sbyte) (app.scr_hensu[1473 + slot] & 255);
                    app.gchr_think_cnt[num] = 0;
                    // A restored direction that differs from the initial one means the floor was
                    // heading back, so its target becomes the column 3 end.
                    if (dir != app.gchr_move_muki[num])
                        target = flo_thk_tbl[row][3] * 60;

                }
                // gchr_bef_x or gchr_bef_y, depending on the axis, holds the turnaround target
                // that mov_flor_think compares against.
                if (flo_thk_tbl[row][2] == 0)
                    app.gchr_bef_x[num] = (short) target;
                else
                    app.gchr_bef_y[num] = (short) target;

                // Advancing flo_idx_max makes the next call match the following floor index.
                app.flo_idx_max++;
                break;
            }
        }
        if (matched == 0)
        {
            kotei_flo_req(app, num);
        }
    }

    /// <summary>
    /// Returns 1, and restores the base speed, only on the call where a stopped gated floor finds
    /// its scr_flg set; otherwise it returns 0 and changes nothing.
    /// </summary>
    private int mov_flor_flg_chk(GameLib app, int num)
    {
        int result = 0;
        int row = app.gchr_think_val[num];
        if (((flo_thk_tbl[row][7] != 999) && app.gchr_spd[num] == 0) && app.scr_flg[flo_thk_tbl[row][7]] != 0)
        {
            app.gchr_spd[num] = app.gchr_bas_spd[num];
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Finds characters standing on floor num and, with mode 0, carries each one in the floor's
    /// direction at the floor's speed, then returns 0. With a nonzero mode it only reports whether
    /// any rider exists, returning 1 at the first one. Skipped are the floor itself, ply_act_num,
    /// other type-5 floors, ply_sub_num unless bit 2 of scr_hensu[1434] is set, and character 0
    /// while ply_efe_num is 1 with ply_efe_cnt above 0.
    /// </summary>
    private int mov_flor_hit_chk(GameLib app, int num, int x, int y, int mode)
    {
        int idx;
        int floorRight;
        int floorBottom;
        int footX;
        int footY;
        int actY;
        sbyte dir = app.gchr_move_muki[num];
        floorRight = app.gchr_x[num] + 59;
        floorBottom = app.gchr_y[num] + 59;
        for (idx = app.eveChrCnt - 1; idx >= 0; idx--)
        {
            if (((idx == num || idx == app.ply_act_num) || app.gchr_move_type[idx] == 5) ||
                    (idx == app.ply_sub_num && (app.scr_hensu[1434] & 2) == 0) ||
                    (idx == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0))
            {
                continue;
            }
            if (gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_18) == 0)
            {
                footX = app.gchr_x[idx] + KEY_DIR_16;
                // The foot point sits 60 - 60/cel_move_cnt below the top; with cel_move_cnt 4,
                // that is 45 pixels down. It must fall inside the floor's inclusive 60x60 box.
                footY = app.gchr_y[idx] + (60 - 60 / cel_move_cnt);
                if ((((footX >= app.gchr_x[num]) && (footX <= floorRight)) &&
                        (footY >= app.gchr_y[num])) &&
                        (footY <= floorBottom))
                {
                    if (mode != 0)
                        return 1;

                    app.now_mov_flg = 4;
                    // Bit 128 is set only for the duration of the gctrl_gchr_move call; -129 is
                    // ~128, which clears it again.
                    app.gchr_flg[idx] |= 128;
                    if (app.plyIdx == idx)
                        app.flo_ply_sub_flg = 2;

                    gctrl_gchr_move(app, idx, dir, app.gchr_spd[num], 4, app.gchr_spd[num], 1);
                    app.gchr_flg[idx] &= -129;
                    if (idx == 0 && ply_status_chk(app, 0))
                    {
                        // The ply_act_num character is re-anchored on top of character 0. With a
                        // rider y of 300 and a size y of 60, it lands at 300 - 59 + 8 = 249.
                        actY =
                                app.gchr_y[idx] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
                        app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[idx];
                        app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short) actY;
                        if (app.ply_act_num < 2)
                        {
                            // Characters 0 and 1 also keep 16.16 fixed-point positions, which must
                            // follow the new pixel position.
                            app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
                            app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
                        }
                    }
                    if (idx == app.ply_sub_num)
                        app.ply_sub_mov_flg = 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// When the floor reaches or passes its target on its axis, it snaps to the target, switches
    /// the target to the other end cell, reloads the think count and reverses direction ((d + 2)
    /// &amp; 3 swaps 0 with 2 and 1 with 3). For example, with ends 2 and 5 it moves right toward
    /// 300; at x 300, cell 5 is not column 3, so the new target is 120 and the direction becomes 2.
    /// </summary>
    private void mov_flor_think(GameLib app, int num, int x, int y)
    {
        int target;
        int row = app.gchr_think_val[num];
        sbyte dir = app.gchr_move_muki[num];
        if (flo_thk_tbl[row][2] == 0)
        {
            target = app.gchr_bef_x[num];
            if ((dir == 2 && x <= target) || (dir == 0 && x >= target))
            {
                app.gchr_x[num] = app.gchr_object_x[num] = (short) target;
                target /= 60;
                target = target == flo_thk_tbl[row][3] ? flo_thk_tbl[row][4] : flo_thk_tbl[row][3];
                app.gchr_think_cnt[num] = (sbyte) flo_thk_tbl[row][5];
                app.gchr_bef_x[num] = (short) (target * 60);
                app.gchr_move_muki[num] = (sbyte) ((app.gchr_move_muki[num] + 2) & 3);
            }
            return;
        }
        target = app.gchr_bef_y[num];
        if ((dir == 1 && y <= target) || (dir == 3 && y >= target))
        {
            app.gchr_y[num] = app.gchr_object_y[num] = (short) target;
            target /= 60;
            target = target == flo_thk_tbl[row][3] ? flo_thk_tbl[row][4] : flo_thk_tbl[row][3];
            app.gchr_think_cnt[num] = (sbyte) flo_thk_tbl[row][5];
            app.gchr_bef_y[num] = (short) (target * 60);
            app.gchr_move_muki[num] = (sbyte) ((app.gchr_move_muki[num] + 2) & 3);
        }
    }

    /// <summary>
    /// With mod 0, returns 1 when the centres of num and idx are within KEY_DIR_2 by sub_dis_get,
    /// without checking whether idx is alive. With any other mod, returns 1 when their inclusive
    /// boxes overlap and idx is alive without the KEY_DIR_18 flag. It returns 0 otherwise.
    /// </summary>
    private int chr_succes_chk(GameLib app, int num, int idx, int mod)
    {
        int dist;
        int numX;
        int numY;
        int idxX;
        int idxY;
        if (mod == 0)
        {
            // A non-positive size falls back to 60. The centre sits at half of size - 1, so x 120
            // with size 60 gives 149.
            int sizeX = app.gchr_atr_size_x[num] > 0 ? app.gchr_atr_size_x[num] - 1 : 60;
            int sizeY = app.gchr_atr_size_y[num] > 0 ? app.gchr_atr_size_y[num] - 1 : 60;
            numX = app.gchr_x[num] + sizeX / 2;
            numY = app.gchr_y[num] + sizeY / 2;
            sizeX = app.gchr_atr_size_x[idx] > 0 ? app.gchr_atr_size_x[idx] - 1 : 60;
            sizeY = app.gchr_atr_size_y[idx] > 0 ? app.gchr_atr_size_y[idx] - 1 : 60;
            idxX = app.gchr_x[idx] + sizeX / 2;
            idxY = app.gchr_y[idx] + sizeY / 2;
            dist = sub_dis_get(app, numX, numY, idxX, idxY);
            if (dist <= KEY_DIR_2)
                return 1;

        }
        else
        {
            numX = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
            numY = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
            if (gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_18) == 0)
            {
                idxX = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
                idxY = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);
                if ((((app.gchr_x[num] <= idxX) && (numX >= app.gchr_x[idx])) &&
                        (app.gchr_y[num] <= idxY)) &&
                        (numY >= app.gchr_y[idx]))
                    return 1;

            }
        }
        return 0;
    }

    /// <summary>
    /// Sums the weight of characters whose boxes overlap the region x 432 to 576, y 288 to 432 by
    /// at least KEY_DIR_18 on both axes. It then steps each sikake one unit per call toward its
    /// rest Y offset by that weight, with entry 1 offset the opposite way. Finally, it checks
    /// whether the puzzle is solved.
    /// </summary>
    private void eve_sikake_ctrl(GameLib app)
    {
        int idx;
        int offset;
        int chr = 0;
        int weight = 0;
        for (idx = app.eveChrCnt - 1; idx >= 0; --idx)
        {
            if (app.gchr_char_type[idx] == 0 || app.gchr_weight[idx] % 10 <= 0 || idx == app.ply_act_num)
            {
                continue;
            }
            int right;
            int bottom;
            int overlapX;
            int overlapY;
            overlapX = overlapY = 0;
            right = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
            bottom = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);
            // Overlap is measured from the right edge when that edge lies inside the range;
            // otherwise it is measured from the left edge. A right edge of 460 gives 28, and a
            // left edge of 500 with a right edge of 620 gives 76.
            if ((right > 432) && (right < 576))
            {
                overlapX = right - 432;
            }
            else if ((app.gchr_x[idx] > 432) && (app.gchr_x[idx] < 576))
            {
                overlapX = 576 - app.gchr_x[idx];
            }
            if ((bottom > 288) && (bottom < 432))
            {
                overlapY = bottom - 288;
            }
            else if ((app.gchr_y[idx] > 288) && (app.gchr_y[idx] < 432))
            {
                overlapY = 432 - app.gchr_y[idx];
            }
            if ((overlapX >= KEY_DIR_18) && (overlapY >= KEY_DIR_18))
                weight += sikake_wit[app.gchr_weight[idx] % 10];
        }
        for (idx = 0; idx < app.sikake_idx_max; ++idx)
        {
            chr = app.sikake_num[idx];
            if (weight > 0)
            {
                offset = weight;
                if (idx == 1)
                    offset *= -1;

                app.sikake_chk_y[idx] = (short) (sikake_pos[idx] + offset);
            }
            else
            {
                app.sikake_chk_y[idx] = sikake_pos[idx];
            }
            // gchr_object_y moves by one, and gchr_y takes its value from before that step.
            if (app.gchr_y[chr] != app.sikake_chk_y[idx])
            {
                if (app.gchr_y[chr] < app.sikake_chk_y[idx])
                    app.gchr_y[chr] = app.gchr_object_y[chr]++;
                else
                    app.gchr_y[chr] = app.gchr_object_y[chr]--;

            }
        }
        // The solve check runs only when flag 1650 is set, flag 1657 is still clear and at least
        // one sikake exists.
        if ((app.scr_flg[1657] != 0 || app.sikake_idx_max == 0) ||
                app.scr_flg[1650] == 0)
            return;

        app.omori_wit = weight;
        // chr is the last sikake handled above. It must sit at the midpoint of the two rest
        // positions (100 and 200 give 150), with the weight equal to KEY_DIR_4 and unchanged since
        // the previous call.
        if ((((app.scr_flg[1657] == 0 && app.gchr_y[chr] == (sikake_pos[0] + sikake_pos[1]) / 2) && app.omori_wit_old == app.omori_wit) &&
                app.omori_wit == KEY_DIR_4))
        {
            if (ply_status_chk(app, 2))
            {
                ply_act_end(app, app.ply_act_num);
            }
            app.scr_hensu[0] = 3;
            app.scr_flg[1657] = 1;
            return;
        }
        app.omori_wit_old = app.omori_wit;
    }

    /// <summary>
    /// Records selections in pairs. A selection with an even count is always accepted, and a
    /// selection with an odd count is accepted only if its img equals the previous selection's.
    /// Each accepted pair plays a sound, and the fourth pair sets scr_hensu[1436] to 4 and
    /// scr_hensu[0] to 3. A mismatch sets scr_hensu[1436] to 2, restores every recorded character's
    /// think value and move type, and clears the counters; the mismatched character itself is never
    /// recorded.
    /// </summary>
    private void eve_sinkei_ctrl(GameLib app, int num, int img, sbyte thk)
    {
        // The even-count test comes first, so the array is never read at index -1 when mst_eve_cnt
        // is 0.
        if ((app.mst_eve_cnt % 2 == 0) || img == app.mst_eve_pat[app.mst_eve_cnt - 1])
        {
            app.mst_eve_num[app.mst_eve_cnt] = num;
            app.mst_eve_thk[app.mst_eve_cnt] = thk;
            app.mst_eve_pat[app.mst_eve_cnt] = img;
            app.gchr_move_type[num] = 1;
            app.gchr_think_val[num] = 0;
            if (app.mst_eve_cnt % 2 != 0)
            {
                snd_req_sub(app, KEY_DIR_SC_DN, 1);
                app.mst_eve_suc++;
                if (app.mst_eve_suc >= 4)
                {
                    app.scr_hensu[1436] = 4;
                    app.scr_hensu[0] = 3;
                }
            }
            app.mst_eve_cnt++;
            return;
        }
        app.scr_hensu[1436] = 2;
        int idx;
        for (idx = app.mst_eve_cnt - 1; idx >= 0; --idx)
        {
            app.gchr_think_val[app.mst_eve_num[idx]] = app.mst_eve_thk[idx];
            app.gchr_move_type[app.mst_eve_num[idx]] = mst_think_tbl[app.mst_eve_thk[idx]][0];
            app.mst_mov_typ[app.mst_eve_num[idx]] = 0;
        }
        app.mst_eve_suc = 0;
        app.mst_eve_cnt = 0;
        for (idx = 0; idx < KEY_DIR_6; idx++)
        {
            app.mst_eve_pat[idx] = 0;
        }
    }

    /// <summary>
    /// Maps flg to one bit of scr_hensu[1434]: 0 to KEY_DIR_SC_UP, 1 to 4, 2 to 8, 3 to 2 and 4 to
    /// 128. Any other flg returns false.
    /// </summary>
    private bool ply_status_chk(GameLib app, int flg)
    {
        if (flg == 0)
        {
            if ((app.scr_hensu[1434] & KEY_DIR_SC_UP) != 0)
                return true;

        }
        else if (flg == 1)
        {
            if ((app.scr_hensu[1434] & 4) != 0)
                return true;

        }
        else if (flg == 2)
        {
            if ((app.scr_hensu[1434] & 8) != 0)
                return true;

        }
        else if (flg == 3)
        {
            if ((app.scr_hensu[1434] & 2) != 0)
                return true;

        }
        else if (flg == 4)
        {
            if ((app.scr_hensu[1434] & 128) != 0)
                return true;

        }
        return false;
    }

    /// <summary>
    /// x and y are cells. Limits come from the character's view area converted from pixels to
    /// cells, or from map_size_x and map_size_y when no area is found. The bounds are half-open, so
    /// with an area of 120 to 600 a cell x of 10 is outside and returns true.
    /// </summary>
    private bool map_over_chk(GameLib app, int num, int x, int y)
    {
        int area;
        int minX;
        int minY;
        minX = minY = 0;
        int maxX = app.map_size_x;
        int maxY = app.map_size_y;
        area = gctrl_v2_chr_view_idx_area_get(app, num);
        if (area >= 0)
        {
            minX = app.v2_scr_min_x[area] / 60;
            minY = app.v2_scr_min_y[area] / 60;
            maxX = app.v2_scr_max_x[area] / 60;
            maxY = app.v2_scr_max_y[area] / 60;
        }
        if (x < minX || x >= maxX || y < minY || y >= maxY)
            return true;

        return false;
    }

    private bool worp_area_in_chk(GameLib app, int num, int i)
    {
        bool inside = false;
        int posX;
        int posY;
        int inX;
        int inY;
        inX = inY = 0;
        // Uses the character's bottom-right 60x60 cell; x 100 with size 120 gives posX 160.
        posX = app.gchr_x[num] + app.gchr_atr_size_x[num] - 60;
        posY = app.gchr_y[num] + app.gchr_atr_size_y[num] - 60;
        if (posX >= app.worp_x[i] && posX + 60 <= app.worp_x[i] + app.worp_atr_size_x[i])
        {
            inX = 1;
        }
        if (posY >= app.worp_y[i] && posY + 60 <= app.worp_y[i] + app.worp_atr_size_y[i])
        {
            inY = 1;
        }
        if (inX == 1 && inY == 1)
        {
            inside = true;
        }
        else if (inX != 0 && posY == app.worp_y[i] - KEY_DIR_16)
        {
            int cellX;
            int cellY;
            int hit;
            int walkStart = app.atrWlk[9];
            int walkCount = app.atrWlkCnt[9];
            if (walkCount > 0)
            {
                cellX = posX / 60;
                // Adding 59 before dividing selects the cell containing the bottom pixel row.
                cellY = (posY + 59) / 60;
                hit = map_hit_get(app, num, cellX, cellY);
                if (hit >= walkStart && hit < walkStart + walkCount)
                {
                    inside = true;
                }
            }
        }
        return inside;
    }

    /// <summary>
    /// Scans active warps from the highest index down. When the point (x, y) triggers one, a type 1
    /// character gets the warp index back directly. For others, the method moves the worp_chr_idx
    /// character onto the warp, loads makParDat with the warp parameters and returns worp_chr_idx.
    /// It returns -1 otherwise.
    /// </summary>
    private int gctrl_worp_hit_chk(GameLib app, int num, short x, short y, int mode)
    {
        if (num != app.plyIdx && app.gchr_char_type[num] != 1)
        {
            // Characters that are neither the player nor type 1 never warp; they set flag 17 on
            // the warp character and return -1.
            app.gchr_flg[app.worp_chr_idx] = 17;
            return -1;
        }
        int warp;
        int idx;
        int anyWarp = 0;
        for (warp = app.worp_chr_cnt - 1; warp >= 0; warp--)
        {
            if (app.worp_flg[warp] != 0)
            {
                anyWarp = 1;
                // The point must lie in the warp rectangle, and the warp must have 3 parameters,
                // bit 8 of scr_hensu[1434] must be clear, or the character must be type 1. With
                // mode 1, worp_hani_chk alone can also trigger the warp.
                if ((((x >= app.worp_x[warp] && x < app.worp_x[warp] + app.worp_atr_size_x[warp]) && (y >= app.worp_y[warp] && y < app.worp_y[warp] + app.worp_atr_size_y[warp])) && ((app.worp_para_cnt[warp] == 3 || (app.scr_hensu[1434] & 8) == 0) || app.gchr_char_type[num] == 1)) || (mode == 1 && worp_hani_chk(app, x, y, warp)))
                {
                    if (app.gchr_char_type[num] == 1)
                    {
                        return warp;
                    }
                    if (!worp_area_in_chk(app, num, warp))
                    {
                        return -1;
                    }
                    int warpChr;
                    if (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0 && app.scr_hensu[1651] > 0)
                    {
                        int other;
                        for (other = app.eveChrCnt - 1; other >= 2; other--)
                        {
                            if (app.gchr_spc[other] == 2 && gchr_chk_life(app, other) && (app.gchr_flg[other] & KEY_DIR_18) == 0 && x >= app.gchr_x[other] && x < app.gchr_x[other] + app.gchr_atr_size_x[other] && y >= app.gchr_y[other] && y < app.gchr_y[other] + app.gchr_atr_size_y[other])
                            {
                                int blocked = 0;
                                // Only the first spc-2 character covering the point is consulted.
                                // Its facing blocks a set of player move directions: facing 0
                                // blocks 2, 5 and 6; facing 2 blocks 0, 4 and 7; facing 3 blocks
                                // 1, 4 and 5; facing 1 blocks 3, 6 and 7.
                                switch (app.gchr_muki[other] & 3)
                                {
                                    case 0:
                                        if (app.gchr_move_muki[num] == 2 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 6)
                                        {
                                            blocked = 1;
                                        }
                                        break;
                                    case 2:
                                        if (app.gchr_move_muki[num] == 0 || app.gchr_move_muki[num] == 4 || app.gchr_move_muki[num] == 7)
                                        {
                                            blocked = 1;
                                        }
                                        break;
                                    case 3:
                                        if (app.gchr_move_muki[num] == 1 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 4)
                                        {
                                            blocked = 1;
                                        }
                                        break;
                                    case 1:
                                        if (app.gchr_move_muki[num] == 3 || app.gchr_move_muki[num] == 6 || app.gchr_move_muki[num] == 7)
                                        {
                                            blocked = 1;
                                        }
                                        break;
                                }
                                if (blocked != 0)
                                {
                                    return -1;
                                }
                                break;
                            }
                        }
                    }
                    warpChr = app.worp_chr_idx;
                    app.worp_on_flg = 1;
                    app.worp_hit_idx = warp;
                    // Mode 4 records the hit without moving the warp character or loading
                    // parameters.
                    if (mode != 4)
                    {
                        if (app.scr_hensu[299] <= 2)
                        {
                            int centerX = app.worp_x[warp] + app.worp_atr_size_x[warp] / 2;
                            int centerY = app.worp_y[warp] + app.worp_atr_size_y[warp] / 2;
                            // The angle runs from the player's old position plus KEY_DIR_16 to the
                            // warp centre, with y pointing down, normalised to 0 to 359. Angles
                            // below KEY_DIR_31 or at 315 and above use warp - 3, 135 to 224 use
                            // warp - 1, and 225 to 314 use warp - 2. A centre straight to the left
                            // (180) selects warp - 1. All later reads use the adjusted index.
                            int deltaX = centerX - (app.ply_old_x + KEY_DIR_16);
                            int deltaY = centerY - (app.ply_old_y + KEY_DIR_16);
                            double radians = System.Math.Atan2(deltaY, deltaX);
                            int angle = (int) (radians * (180 / System.Math.PI));
                            angle %= 360;
                            if (angle < 0)
                            {
                                angle += 360;
                            }
                            if (angle < KEY_DIR_31 || angle >= 315)
                            {
                                warp -= 3;
                            }
                            else if (angle >= 135 && angle < 225)
                            {
                                warp--;
                            }
                            else if (angle >= 225)
                            {
                                warp -= 2;
                            }
                            app.worp_hit_idx = warp;
                        }
                        app.gchr_flg[warpChr] = 1;
                        app.gchr_make_x[warpChr] = app.gchr_old_x[warpChr] = app.gchr_object_x[warpChr] = app.gchr_x[warpChr] = app.worp_x[warp];
                        app.gchr_make_y[warpChr] = app.gchr_old_y[warpChr] = app.gchr_object_y[warpChr] = app.gchr_y[warpChr] = app.worp_y[warp];
                        app.gchr_muki[warpChr] = app.worp_muki[warp];
                        // Facings above 3 are stored minus 4; makParDat[2] gets the same reduction
                        // below, while gctrl_ex_worp_hit_chk tests the raw worp_muki against 3.
                        if (app.gchr_muki[warpChr] > 3)
                        {
                            app.gchr_muki[warpChr] -= 4;
                        }
                        // Characters 0 and 1 also need their 16.16 fixed-point position and facing
                        // kept in step.
                        if (warpChr < 2)
                        {
                            app.ply_fmov_x[warpChr] = app.gchr_x[warpChr] * 65536;
                            app.ply_fmov_y[warpChr] = app.gchr_y[warpChr] * 65536;
                            app.ply_fmov_muki[warpChr] = app.gchr_muki[warpChr];
                        }
                        for (idx = 0; idx < 4; idx++)
                        {
                            app.gchr_height[warpChr][idx] = app.worp_height[warp];
                        }
                        app.makParCnt = app.worp_para_cnt[warp];
                        for (idx = 0; idx < app.makParCnt; idx++)
                        {
                            app.makParDat[idx] = app.worp_para[warp][idx];
                        }
                        if (app.worp_para[warp][2] > 3)
                        {
                            app.makParDat[2] -= 4;
                        }
                        // Flag bit 2 keeps the character's own column and bit 4 keeps its row. Bit
                        // 8 shifts the destination with muki_pos_get, using idx as the step
                        // distance: a target width of 180 along directions 0 or 2 gives (180 + 60)
                        // / 2 = 120, and the default is 60.
                        if ((app.worp_flg[warp] & 2) != 0)
                        {
                            app.makParDat[0] = app.gchr_object_x[num] / 60;
                        }
                        else if ((app.worp_flg[warp] & 4) != 0)
                        {
                            app.makParDat[1] = app.gchr_object_y[num] / 60;
                        }
                        else if ((app.worp_flg[warp] & 8) != 0)
                        {
                            if ((app.makParDat[2] == 2 || app.makParDat[2] == 0) && app.worp_target_atr_size_x[warp] > 60)
                            {
                                idx = (app.worp_target_atr_size_x[warp] + 60) / 2;
                            }
                            else if ((app.makParDat[2] == 1 || app.makParDat[2] == 3) && app.worp_target_atr_size_y[warp] > 60)
                            {
                                idx = (app.worp_target_atr_size_y[warp] + 60) / 2;
                            }
                            else
                            {
                                idx = 60;
                            }
                            app.makParDat[0] = muki_pos_get(app, 0, (short) app.makParDat[0], (sbyte) app.makParDat[2], idx);
                            app.makParDat[1] = muki_pos_get(app, 1, (short) app.makParDat[1], (sbyte) app.makParDat[2], idx);
                        }
                        app.gchr_atr_size_x[warpChr] = app.worp_atr_size_x[warp];
                        app.gchr_atr_size_y[warpChr] = app.worp_atr_size_y[warp];
                        app.worpPosAddX = app.worp_x_ofs[warp];
                        app.worpPosAddY = app.worp_y_ofs[warp];
                        // The name and bit backups change only when the warp defines them;
                        // otherwise the previous values remain.
                        if (app.worp_map_name[warp] > 0)
                        {
                            app.worp_name_bk = (sbyte) (app.worp_map_name[warp] - 1);
                        }
                        if (app.worp_bit_num[warp] > 0)
                        {
                            app.worp_bit_bk = app.worp_bit_num[warp];
                        }
                    }
                    return warpChr;
                }
                else if (app.not_worp_dialog_flg == 0 && x >= app.worp_x[warp] && x < app.worp_x[warp] + app.worp_atr_size_x[warp] && y >= app.worp_y[warp] && y < app.worp_y[warp] + app.worp_atr_size_y[warp])
                {
                    if (app.worp_para_cnt[warp] == 3 || (app.scr_hensu[1434] & 8) != 0)
                    {
                        app.not_worp_dialog_flg = 1;
                    }
                }
            }
        }
        // The dialog flag is cleared only when no active warp exists and the flag has reached 4 or
        // more.
        if (anyWarp == 0 && app.not_worp_dialog_flg >= 4)
        {
            app.not_worp_dialog_flg = 0;
        }
        return -1;
    }

    /// <summary>
    /// Returns 0 only when no warp hit is in progress and the character overlaps a warp whose
    /// facing is above 3. In addition, no move key may be held, and ply_next_talk_id - 1000 must
    /// not name that warp. It returns -1 otherwise.
    /// </summary>
    private int gctrl_ex_worp_hit_chk(GameLib app, int num, short x, short y)
    {
        int warp;
        int result = -1;
        if (app.now_worp_hit != 0)
            return -1;

        int found = gctrl_worp_idx_search(app, num, x, y);
        warp = found;
        if ((found >= 0 && app.worp_muki[warp] > 3 && (app.joy & DEF_KEY_MOVE) == 0L) && app.ply_next_talk_id - 1000 != warp)
            result = 0;

        return result;
    }

    /// <summary>
    /// Returns the highest-indexed active warp overlapping the character's box placed at (x, y);
    /// the box's right and bottom edges count as touching at equality. It returns -1 if none
    /// overlaps.
    /// </summary>
    private int gctrl_worp_idx_search(GameLib app, int num, short x, short y)
    {
        int warp;
        for (warp = app.worp_chr_cnt - 1; warp >= 0; warp--)
        {
            if (app.worp_flg[warp] != 0 && x + app.gchr_atr_size_x[num] >= app.worp_x[warp] && x < app.worp_x[warp] + app.worp_atr_size_x[warp] && y + app.gchr_atr_size_y[num] >= app.worp_y[warp] && y < app.worp_y[warp] + app.worp_atr_size_y[warp])
                return warp;

        }
        return -1;
    }

    /// <summary>
    /// Same overlap test as gctrl_worp_idx_search, but with a fixed 60x60 box instead of a
    /// character's size.
    /// </summary>
    public int map_worp_chk(GameLib app, short x, short y)
    {
        int warp;
        for (warp = app.worp_chr_cnt - 1; warp >= 0; warp--)
        {
            if (app.worp_flg[warp] != 0 && x + 60 >= app.worp_x[warp] && x < app.worp_x[warp] + app.worp_atr_size_x[warp] && y + 60 >= app.worp_y[warp] && y < app.worp_y[warp] + app.worp_atr_size_y[warp])
                return warp;

        }
        return -1;
    }

    /// <summary>
    /// Forwards to gctrl_chr_idx_search_sub with 0 as its last argument.
    /// </summary>
    private int gctrl_chr_idx_search(GameLib app, int num, short x, short y, int mode)
    {
        return gctrl_chr_idx_search_sub(app, num, x, y, mode, 0);
    }
}
