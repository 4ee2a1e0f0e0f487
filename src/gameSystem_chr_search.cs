/*
 * Looks up characters and derives directions from the parallel gchr_* arrays in the shared GameLib
 * state, where every index is a character number. gctrl_chr_idx_search_sub decides what a
 * character touches at a position: a warp first, then a scan of the event-character range using
 * box overlap, centre containment or probe-point tests. Near a target's edge it may call itself
 * once with a direction mask to probe one step outward. Other helpers find the nearest living
 * on-screen type-1 character, test same-height contacts through chr_wid_range_chk, pick a talk
 * facing, split a speed into axis components and reset per-frame scroll and map marks.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Returns the index of the event character hit by character num placed at (x,y), a warp index
    /// with worp_ret set, or -1. Mode bit 128 turns the searcher's box into a point and bit 256
    /// skips the warp check. The remaining mode 1 scans upward from 0; any other value scans
    /// downward from eveChrCnt-1. sub is a direction mask (1 +x, 2 -x, 4 +y, 8 -y) that moves the
    /// probe point one unit. A nonzero sub only allows the centre-box test used when num &lt; 2.
    /// </summary>
    private int gctrl_chr_idx_search_sub(gameSystem.GameLib app, int num, short x, short y, int mode, int sub)
    {
        int chkX = 0;
        int chkY = 0;
        int orgMode = 0;
        int orgX = 0;
        int orgY = 0;
        int result = 0;
        int subDir = 0;
        subDir = 0;
        orgX = x;
        orgY = y;
        orgMode = mode;
        // The probe point is the character's stored position offset by KEY_DIR_16 on both axes;
        // sub nudges it further below.
        chkX = app.gchr_x[num] + gameSystem.KEY_DIR_16;
        chkY = app.gchr_y[num] + gameSystem.KEY_DIR_16;
        int noSizeFlg = 0;
        if ((mode & 128) != 0)
        {
            mode &= -129;
            noSizeFlg = 1;
        }
        int noWorpFlg = 0;
        if ((mode & 256) != 0)
        {
            mode &= -257;
            noWorpFlg = 1;
        }
        if (sub == 0 && noWorpFlg == 0)
        {
            // Recursive calls carry a nonzero sub, so only the top-level call checks warps. When
            // the searcher has char_type 1, the returned warp index is replaced by 256.
            int worpIdx = this.gctrl_worp_hit_chk(app, num, x, y, 0);
            if (worpIdx >= 0)
            {
                if (app.gchr_char_type[num] == 1)
                {
                    worpIdx = 256;
                }
                app.worp_ret = 1;
                return worpIdx;
            }
        }
        int idx;
        int step;
        int endIdx;
        if (mode == 1)
        {
            idx = 0;
            step = 1;
            endIdx = app.eveChrCnt;
        }
        else
        {
            idx = app.eveChrCnt - 1;
            step = -1;
            endIdx = -1;
        }
        // Inclusive far corner of the searcher's box at (x,y). For a width of 60 at x=100, endX is
        // 159. With bit 128 the box stays the single point (x,y).
        int endX = x;
        int endY = y;
        if (noSizeFlg == 0)
        {
            endX += app.gchr_atr_size_x[num] - 1;
            endY += app.gchr_atr_size_y[num] - 1;
        }
        // Used only against move_type 5 targets: the searcher's current centre, not (x,y), must
        // lie inside the target box.
        int centerX = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
        int centerY = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
        if ((sub & 1) != 0)
        {
            chkX++;
        }
        else if ((sub & 2) != 0)
        {
            chkX--;
        }
        if ((sub & 4) != 0)
        {
            chkY++;
        }
        else if ((sub & 8) != 0)
        {
            chkY--;
        }
        for (; ; )
        {
            // Skips the searcher itself, the active player, the current warp character, dead
            // characters and those with flag bit 32.
            if (idx != num && idx != app.ply_act_num && idx != app.worp_chr_idx && this.gchr_chk_life(app, idx) && (app.gchr_flg[idx] & 32) == 0)
            {
                if (app.gchr_move_type[idx] == 5)
                {
                    if (sub == 0 && centerX >= app.gchr_x[idx] && centerX <= app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1) && centerY >= app.gchr_y[idx] && centerY <= app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1))
                    {
                        result = idx;
                        break;
                    }
                }
                else if (app.gchr_char_type[idx] == 2 || app.gchr_char_type[idx] == 9 || app.gchr_char_type[idx] == 11 || app.gchr_char_type[idx] == 12)
                {
                    if (num < 2)
                    {
                        // For num 0 or 1 the probe is compared with the target's centre. It hits
                        // only when strictly inside both half-extents. For example, halfW 30 with
                        // the centre at 130 and chkX 160 gives absX 30, which is not a hit.
                        int halfW = app.gchr_atr_size_x[idx] / 2;
                        int tarCx = app.gchr_x[idx] + halfW;
                        int difX;
                        int absX = difX = chkX - tarCx;
                        if (difX < 0)
                        {
                            absX *= -1;
                        }
                        int halfH = app.gchr_atr_size_y[idx] / 2;
                        int tarCy = app.gchr_y[idx] + halfH;
                        int difY;
                        int absY = difY = chkY - tarCy;
                        if (difY < 0)
                        {
                            absY *= -1;
                        }
                        if (absX < halfW && absY < halfH)
                        {
                            result = idx;
                            break;
                        }
                        if (sub == 0)
                        {
                            // A probe lying exactly on an edge or corner records the side it lies
                            // on. A negative difX sets bit 2, moving the probe further left, so
                            // the recursive call looks one unit beyond this target.
                            if (absX <= halfW && absY <= halfH && (absX == halfW || absY == halfH))
                            {
                                if (absX == halfW && absY == halfH)
                                {
                                    if (difX < 0)
                                    {
                                        subDir |= 2;
                                    }
                                    else
                                    {
                                        subDir |= 1;
                                    }
                                    if (difY < 0)
                                    {
                                        subDir |= 8;
                                    }
                                    else
                                    {
                                        subDir |= 4;
                                    }
                                }
                                else if (absX == halfW)
                                {
                                    if (difX < 0)
                                    {
                                        subDir |= 2;
                                    }
                                    else
                                    {
                                        subDir |= 1;
                                    }
                                }
                                else if (difY < 0)
                                {
                                    subDir |= 8;
                                }
                                else
                                {
                                    subDir |= 4;
                                }
                            }
                            if (subDir != 0 && sub == 0)
                            {
                                // The nested call has sub nonzero and cannot recurse again. It is
                                // accepted only if it finds some other character; otherwise the
                                // mask is cleared and the scan continues.
                                int subRet = this.gctrl_chr_idx_search_sub(app, num, (short)orgX, (short)orgY, orgMode, subDir);
                                if (subRet != -1 && subRet != idx)
                                {
                                    return subRet;
                                }
                                subDir = 0;
                            }
                        }
                    }
                    else if (sub == 0 && chkX >= app.gchr_x[idx] && chkX <= app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1) && chkY >= app.gchr_y[idx] && chkY <= app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1))
                    {
                        result = idx;
                        break;
                    }
                }
                else if (x <= app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1) && endX >= app.gchr_x[idx] && y <= app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1) && endY >= app.gchr_y[idx] && sub == 0)
                {
                    result = idx;
                    break;
                }
            }
            idx += step;
            // Exhausting the range returns -1; result is returned only after a break.
            if (idx == endIdx)
            {
                return -1;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the living, visible type-1 character with hp above zero that is nearest to
    /// (posX,posY) by Manhattan distance, or -1. The low four bits of height must equal the
    /// target's height for its facing, unless bit 16 is set. A positive disChk accepts only
    /// distances strictly below it. Ties keep the first index found.
    /// </summary>
    private int near_mst_get(gameSystem.GameLib app, short posX, short posY, int height, short disChk)
    {
        int allHeight = height & 16;
        height &= 15;
        int nearIdx = -1;
        int nearDis = int.MaxValue;
        if (disChk > 0)
        {
            nearDis = disChk;
        }
        for (int i = app.mst_idx_sta; i <= app.mst_idx_max; i++)
        {
            if (this.gchr_chk_life(app, i))
            {
                if (this.scroll_area_chk(app, app.gchr_x[i], app.gchr_y[i]) != 0)
                {
                    if (this.chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0))
                    {
                        if (app.gchr_hp[i] > 0 && app.gchr_char_type[i] == 1)
                        {
                            if (allHeight != 0 || app.gchr_height[i][app.gchr_muki[i] & 3] == height)
                            {
                                // Example: from (10,20) to a target at (13,16) the distance is
                                // 3+4=7.
                                int disX = app.gchr_x[i] - posX;
                                int disY = app.gchr_y[i] - posY;
                                if (disX < 0)
                                {
                                    disX *= -1;
                                }
                                if (disY < 0)
                                {
                                    disY *= -1;
                                }
                                disX += disY;
                                if (nearDis > disX)
                                {
                                    nearDis = disX;
                                    nearIdx = i;
                                }
                            }
                        }
                    }
                }
            }
        }
        return nearIdx;
    }

    /// <summary>
    /// True only when chk has a zero mtk_cnt, num has a zero act_cnt and both stand at the same
    /// height for their facings. muki 9999 then skips the range test; otherwise chr_wid_range_chk
    /// with width 8 decides.
    /// </summary>
    private bool char_atr_chk(gameSystem.GameLib app, int num, int muki, int chk)
    {
        bool flag = false;
        sbyte mtkCnt = app.gchr_mtk_cnt[chk];
        if (mtkCnt == 0 && app.gchr_act_cnt[num] == 0)
        {
            if (app.gchr_height[num][app.gchr_muki[num] & 3] != app.gchr_height[chk][app.gchr_muki[chk] & 3])
            {
                return false;
            }
            if (muki == 9999)
            {
                return true;
            }
            if (this.chr_wid_range_chk(app, num, chk, muki, 8) != 0)
            {
                return true;
            }
        }
        return flag;
    }

    /// <summary>
    /// Scans event characters from the highest index down for a type-1 character other than num and
    /// both player characters. It must be at num's height, visible, alive, without flag bit 32, and
    /// within tarDis per chr_wid_range_chk. Returns its index, or -1 when the loop runs out.
    /// </summary>
    private int char_atr_chk2(gameSystem.GameLib app, int num, int tarDis)
    {
        int i;
        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (app.gchr_char_type[i] == 1 && i != num && i != app.ply_act_num && i != app.ply_sub_num)
            {
                if (app.gchr_height[i][app.gchr_muki[i] & 3] == app.gchr_height[num][app.gchr_muki[num] & 3] && this.chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) && this.gchr_chk_life(app, i) && (app.gchr_flg[i] & 32) == 0)
                {
                    if (this.chr_wid_range_chk(app, num, i, 127, tarDis) != 0)
                    {
                        break;
                    }
                }
            }
        }
        return i;
    }

    /// <summary>
    /// Decrements the scroll and move-add lock counters toward zero and clears per-frame speed and
    /// sub flags.
    /// </summary>
    private void run_scr_work_clr(gameSystem.GameLib app)
    {
        app.spd_mul = 0;
        app.gchr_main_sub_flg = 0;
        if (app.scr_move_flg > 0)
        {
            app.scr_move_flg--;
        }
        if (app.move_add_lock > 0)
        {
            app.move_add_lock--;
        }
        for (int i = 0; i < app.map_size_x; i++)
        {
            for (int j = 0; j < app.map_size_y; j++)
            {
                // A cell keeps bit 8192 only if its map_atr_cnt was raised since the last clear.
                // Every count is then reset, so the next frame must raise it again.
                if ((app.map_data[i][j] & 8192) != 0 && app.map_atr_cnt[i][j] == 0)
                {
                    app.map_data[i][j] &= -8193;
                }
                app.map_atr_cnt[i][j] = 0;
            }
        }
        app.map_top_obj_wind_flg = 0;
        this.ship_btn_ctrl_init(app);
    }

    /// <summary>
    /// Returns -1 when flag bit 128 is set or the image-number test fails. As written, that test
    /// passes for any image number up to 46. A 60x60 character gets a facing toward the other
    /// character; otherwise its stored muki is returned.
    /// </summary>
    private int talk_dir_chk(gameSystem.GameLib app, int chr_id, int ply_id)
    {
        int result = -1;
        if ((app.gchr_flg[chr_id] & 128) == 0)
        {
            if ((app.gchr_image_num[chr_id] >= 0 && app.gchr_image_num[chr_id] <= 39) || app.gchr_image_num[chr_id] <= 46)
            {
                if (app.gchr_atr_size_x[chr_id] == 60 && app.gchr_atr_size_y[chr_id] == 60)
                {
                    int difY;
                    int difX;
                    int absX = difX = app.gchr_x[chr_id] - app.gchr_x[ply_id];
                    if (difX < 0)
                    {
                        absX *= -1;
                    }
                    int absY = difY = app.gchr_y[chr_id] - app.gchr_y[ply_id];
                    if (difY < 0)
                    {
                        absY *= -1;
                    }
                    // Only the dominant axis is kept, and a tie uses the y axis. When the
                    // character is to the right of ply_id the result is 2, to the left 0, at
                    // greater y 1, at smaller y 3. Identical positions leave -1.
                    if (absX > absY)
                    {
                        difY = 0;
                    }
                    else
                    {
                        difX = 0;
                    }
                    if (difX > 0)
                    {
                        result = 2;
                    }
                    else if (difX < 0)
                    {
                        result = 0;
                    }
                    if (difY > 0)
                    {
                        result = 1;
                    }
                    else if (difY < 0)
                    {
                        result = 3;
                    }
                }
                else
                {
                    result = app.gchr_muki[chr_id];
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Facing 0 gives +spd and 2 gives -spd. Diagonals 4 and 7 give +0.75 spd and 5 and 6 give
    /// -0.75 spd, so spd 8 yields 6. Any other facing gives 0. spd must stay below 43691 for
    /// spd*49152 to fit in an int.
    /// </summary>
    private int muki_spd_x_get(gameSystem.GameLib app, int muki, int spd)
    {
        int result = 0;
        switch (muki)
        {
            case 0:
                result = spd;
                break;
            case 2:
                result = 0 - spd;
                break;
            case 4:
            case 7:
                result = spd * 49152 / 65536;
                break;
            case 5:
            case 6:
                result = 0 - spd * 49152 / 65536;
                break;
        }
        return result;
    }

    /// <summary>
    /// Facing 1 gives -spd and 3 gives +spd. Diagonals 4 and 5 give -0.75 spd and 6 and 7 give
    /// +0.75 spd. Division truncates toward zero.
    /// </summary>
    private int muki_spd_y_get(gameSystem.GameLib app, int muki, int spd)
    {
        int result = 0;
        switch (muki)
        {
            case 1:
                result = 0 - spd;
                break;
            case 3:
                result = spd;
                break;
            case 4:
            case 5:
                result = 0 - spd * 49152 / 65536;
                break;
            case 6:
            case 7:
                result = spd * 49152 / 65536;
                break;
        }
        return result;
    }

    /// <summary>
    /// Returns 1 when both ids are valid, their image numbers are 64 and 65 in either order, and
    /// they share the exact same position; otherwise 0.
    /// </summary>
    private int swt_on_off_chr_chk(gameSystem.GameLib app, int talk_id, int bk_talk_id)
    {
        int result = 0;
        if (talk_id != -1 && bk_talk_id != -1)
        {
            if ((app.gchr_image_num[talk_id] == 65 && app.gchr_image_num[bk_talk_id] == 64) || (app.gchr_image_num[talk_id] == 64 && app.gchr_image_num[bk_talk_id] == 65))
            {
                if (app.gchr_x[talk_id] == app.gchr_x[bk_talk_id] && app.gchr_y[talk_id] == app.gchr_y[bk_talk_id])
                {
                    result = 1;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Mode 0 tests Right Shift, mode 1 Left Shift and mode 2 button 5; any other mode yields
    /// false.
    /// </summary>
    private bool hp_history_btn_chk(int mode)
    {
        bool result = false;
        if (mode == 0)
        {
            result = this.xplay_key_down_chk(KeyCode.RightShift);
        }
        else if (mode == 1)
        {
            result = this.xplay_key_down_chk(KeyCode.LeftShift);
        }
        else if (mode == 2)
        {
            result = this.Input_GetButtonDown(5);
        }
        return result;
    }
}
