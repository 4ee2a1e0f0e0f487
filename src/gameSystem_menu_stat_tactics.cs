/*
 * Draws and drives four party-menu screens: a character's status page, that character's skill
 * list, the per-character tactics picker, and the first step of the equipment menu. Nearly all
 * character data is read from and written to app.scr_hensu, where a party slot s maps to a
 * character number through scr_hensu[269 + s]. Per-character values then sit at a fixed base plus
 * that character number. Each screen is pushed with add_menu as a control/draw/return triple and
 * popped by its return handler through kill_menu. Shared cursor fields such as selGrp, selSys,
 * selOpt, selEqu, itemIdx and itemIdxSta are saved and restored across these transitions.
 */
using System;

public partial class gameSystem
{
    // Experience from each level (from 0) to the next.
    public int[] ply_next_lv = { 20, 50, 90, 140, 200 };

    /// <summary>
    /// Draws the status page for the shown party member. While app.menu_pos_add_x is nonzero, a
    /// horizontal slide is in progress and a second page for the neighbouring member is drawn 960
    /// pixels away, so both pages move together.
    /// </summary>
    private void menu_stat_draw(gameSystem.GameLib app)
    {
        int tmp;
        int val;
        int isRod;
        int chrNo;
        int num;
        int baseX;
        int baseY;
        int drawX;
        int drawY;
        int page;
        int pageCount = 1;
        int grp;
        int dir = 1;
        // Portrait patterns indexed by the character number in num, so that number must be 0 to 3
        // when the portrait is drawn.
        int[] bupPtn = { 650, 697, 744, 791 };
        // For each of the four stats, three scr_hensu base offsets whose entries at base + chrNo
        // are summed for display. The VIT row uses the same three bases that the DEF total sums
        // further down.
        int[][] statIdx = { new int[] { 474, 562, 936 }, new int[] { 490, 570, 944 }, new int[] { 498, 586, 960 }, new int[] { 506, 578, 952 } };
        string[] statNameJp = { "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
        string[] statName = { "STR", "VIT", "INT", "SPD" };
        chrNo = app.scr_hensu[269 + app.show_chr];
        // While a flick jump is pending, the page indicator marks the jump target instead of the
        // current group and slide offset.
        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app, 480, 18, 28, 36, app.player_max, app.menu_flick_jump_idx, 0, 960);
        }
        else
        {
            page_window_draw(app, 480, 18, 28, 36, app.player_max, app.selGrp, app.menu_pos_add_x, 960);
        }
        // Advances genFlg through 0..3 when the wall-clock seconds digit equals genCnt, then sets
        // genCnt one digit earlier, wrapped into 0..9. Starting from genCnt 0, a match at second
        // 30 sets genCnt to 9, so the next match comes at second 39, about nine seconds later.
        // genFlg is passed to menu_bup_draw as the portrait variant.
        if (System.DateTime.Now.Second % 10 == app.genCnt)
        {
            app.genFlg++;
            if (app.genFlg > 3)
            {
                app.genFlg = 0;
            }
            app.genCnt = System.DateTime.Now.Second % 10 - 1;
            if (app.genCnt < 0)
            {
                app.genCnt += 10;
            }
        }
        num = chrNo;
        // The portrait is replaced by a loading message while its images are still being set up or
        // while the page slides. Otherwise it is anchored by its bottom-right corner at (960, 634)
        // using the pattern's own size.
        if (menu_stat_img_set_flg != 0 || app.menu_pos_add_x != 0)
        {
            __setColor(app, 16777215);
            setHutiColor(app, 0);
            if (japan)
            {
                drawString_sub(app, "Ｎｏｗ Ｌｏａｄｉｎｇ", 720, 300, 9);
            }
            else
            {
                drawString_sub(app, "Now loading...", 720, 300, 9);
            }
        }
        else
        {
            tmp = 0;
            menu_bup_draw(app, 960 - get_ptn_width(app, bupPtn[num]), 634 - get_ptn_height(app, bupPtn[num]), num, app.genFlg, tmp, 100);
        }
        draw_ptn(app, 128, 934, 614);
        drawX = baseX = 0;
        drawY = baseY = 0;
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        setFont(0, 30);
        // During a slide, pending draws are flushed, the 2D request is re-initialised with the
        // camera layer zoom, and clipping is turned off. The base is shifted by the screen offset
        // so that both pages can be drawn. These settings are undone at the end of the method.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer], screen_ofx, baseY - screen_ofy, 960f, 640f, 480f, 320f);
            clip_enable_flg = false;
            baseX -= screen_ofx;
            baseY -= screen_ofy;
            pageCount = 2;
        }
        grp = app.selGrp;
        for (page = 0; page < pageCount; page++)
        {
            drawX = baseX + app.menu_pos_add_x;
            // Picks the neighbour's direction: a positive slide offset shows the previous group,
            // otherwise the next one. For example, with selGrp 2 and offset +100, page 1 uses grp
            // 1 at drawX 100 - 960 = -860.
            if (page != 0 && app.menu_pos_add_x > 0)
            {
                dir = -1;
            }
            // A pending flick jump overrides the neighbour, so the second page shows the jump
            // target instead.
            if (app.menu_flick_jump_idx >= 0 && page > 0)
            {
                grp = app.menu_flick_jump_idx;
            }
            else
            {
                grp += page * dir;
            }
            drawX += 960 * (page * dir);
            drawY = baseY;
            chrNo = app.scr_hensu[269 + grp];
            drawY += 110;
            window_draw(app, drawX, drawY, 562, 516, 1, 5, 100);
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            drawString_sub(app, get_chr_name(app, chrNo), drawX + 280, drawY + 14, 9);
            // The experience gauge shows how much is still needed. The level index is read at 738
            // + chrNo and the stored experience from two entries per character at 746 + chrNo * 2.
            // At level index 0 with 5 experience, the threshold is 20 and the remaining amount is
            // 15.
            if (app.scr_hensu[738 + chrNo] < 98)
            {
                val = ply_next_lv[app.scr_hensu[738 + chrNo]];
                tmp = val - sint_get(app, app.scr_hensu, 746 + chrNo * 2);
            }
            else if (app.scr_hensu[738 + chrNo] < 998)
            {
                // Level indices 98 to 997 use ply_next_lv2 in steps of 100, clamped to that table.
                // Index 350 gives (350 - 99) / 100 = 2. Integer division truncates toward zero, so
                // index 98 gives 0.
                val = (app.scr_hensu[738 + chrNo] - 99) / 100;
                if (val < 0)
                {
                    val = 0;
                }
                else if (val >= ply_next_lv2.Length)
                {
                    val = ply_next_lv2.Length - 1;
                }
                val = ply_next_lv2[val];
                tmp = val - sint_get(app, app.scr_hensu, 746 + chrNo * 2);
            }
            else
            {
                // From level index 998 up, the gauge is drawn as 0 of 1.
                val = 1;
                tmp = 0;
            }
            stat_gage_draw(app, tmp, val, drawX + 170, drawY + 95, 2);
            if (japan)
            {
                drawString_sub(app, "Ｌｖ", drawX + 22, drawY + 64, 8);
                // The level is shown as the index plus one; the English layout moves the number 8
                // pixels left.
                draw_kazu_str_sub(app, app.scr_hensu[738 + chrNo] + 1, 1, drawX + 260, drawY + 64, 1, 8, 19);
            }
            else
            {
                drawString_sub(app, "Lv.", drawX + 22, drawY + 64, 8);
                draw_kazu_str_sub(app, app.scr_hensu[738 + chrNo] + 1, 1, drawX + 260 - 8, drawY + 64, 1, 8, 19);
            }
            if (japan)
            {
                drawString_sub(app, "ＨＰ", drawX + 22, drawY + 64 + 50, 8);
            }
            else
            {
                drawString_sub(app, "HP", drawX + 22, drawY + 64 + 50, 8);
            }
            // HP uses parameter 8 as the maximum and parameter 6 as the current value. The text
            // turns red when current HP is below a fifth of the maximum: with a maximum of 100, 19
            // is red and 20 is not.
            val = chr_para_get(app, chrNo, 8);
            tmp = 16777215;
            if (val / 5 > chr_para_get(app, chrNo, 6))
            {
                tmp = 16711680;
            }
            __setColor(app, tmp);
            stat_gage_draw(app, chr_para_get(app, chrNo, 6), val, drawX + 170, drawY + 95 + 50, 0);
            draw_kazu_str_sub(app, chr_para_get(app, chrNo, 6), 1, drawX + 260, drawY + 64 + 50, 1, 8, 19);
            __setColor(app, 16777215);
            if (japan)
            {
                drawString_sub(app, "ＳＰ", drawX + 22, drawY + 64 + 100, 8);
            }
            else
            {
                drawString_sub(app, "SP", drawX + 22, drawY + 64 + 100, 8);
            }
            // Maximum SP is the sum of three per-character entries, and current SP is read at 410
            // + chrNo.
            val = app.scr_hensu[418 + chrNo] + app.scr_hensu[554 + chrNo] + app.scr_hensu[730 + chrNo];
            tmp = 16777215;
            __setColor(app, tmp);
            stat_gage_draw(app, app.scr_hensu[410 + chrNo], val, drawX + 170, drawY + 95 + 100, 1);
            draw_kazu_str_sub(app, app.scr_hensu[410 + chrNo], 1, drawX + 260, drawY + 64 + 100, 1, 8, 19);
            __setColor(app, 16777215);
            tmp = 0;
            for (; tmp < 4; tmp++)
            {
                if (japan)
                {
                    drawString_sub(app, statNameJp[tmp], drawX + 306, drawY + 60 + tmp * 40, 8);
                }
                else
                {
                    drawString_sub(app, statName[tmp], drawX + 306, drawY + 60 + tmp * 40, 8);
                }
                // Each stat is the sum of its three statIdx entries, capped at 9999 for display.
                val = app.scr_hensu[statIdx[tmp][0] + chrNo] + app.scr_hensu[statIdx[tmp][1] + chrNo] + app.scr_hensu[statIdx[tmp][2] + chrNo];
                if (val > 9999)
                {
                    val = 9999;
                }
                if (japan)
                {
                    draw_kazu_str_sub(app, val, 1, drawX + 518, drawY + 60 + tmp * 40, 1, 8, 19);
                }
                else
                {
                    draw_kazu_str_sub(app, val, 1, drawX + 518 - 8, drawY + 60 + tmp * 40, 1, 8, 19);
                }
            }
            tmp = 0;
            for (; tmp < 4; tmp++)
            {
                // Four weapon slots are laid out in a 2 x 2 grid, with columns tmp % 2 * 280 and
                // rows tmp / 2 * 80. Slot 3 therefore sits 280 pixels right and 80 pixels down.
                // Icon 148 is used when the slot is empty or the item has no icon.
                val = get_chr_wep_item_no(app, chrNo, tmp);
                setFont(0, 26);
                if (val >= 0)
                {
                    num = get_item_icon(val);
                    if (num < 0)
                    {
                        num = 148;
                    }
                    draw_ptn_sub(app, num, drawX + 17 + tmp % 2 * 280, drawY + 248 + tmp / 2 * 80, 100, 100, 0);
                    if (japan)
                    {
                        drawString_sub(app, item_nam_tbl[val], drawX + 54 + tmp % 2 * 280, drawY + 252 + tmp / 2 * 80, 8);
                    }
                    else
                    {
                        drawString_sub(app, e_item_nam_tbl[val], drawX + 54 + tmp % 2 * 280, drawY + 252 + tmp / 2 * 80, 8);
                    }
                }
                else
                {
                    draw_ptn_sub(app, 148, drawX + 17 + tmp % 2 * 280, drawY + 248 + tmp / 2 * 80, 100, 100, 0);
                    if (japan)
                    {
                        drawString_sub(app, "未装備", drawX + 54 + tmp % 2 * 280, drawY + 252 + tmp / 2 * 80, 8);
                    }
                    else
                    {
                        drawString_sub(app, "Not equipped", drawX + 54 + tmp % 2 * 280, drawY + 252 + tmp / 2 * 80, 8);
                    }
                }
                setFont(0, 30);
                // The result of wep_rod_chk selects the MGC or ATK label. isRod is then passed to
                // get_equ_wep_atk so the matching value is shown.
                if (wep_rod_chk(app, val) != 0)
                {
                    if (japan)
                    {
                        drawString_sub(app, "ＭＧＣ", drawX + 22 + tmp % 2 * 280, drawY + 290 + tmp / 2 * 80, 8);
                    }
                    else
                    {
                        drawString_sub(app, "MGC", drawX + 22 + tmp % 2 * 280, drawY + 290 + tmp / 2 * 80, 8);
                    }
                    isRod = 1;
                }
                else
                {
                    if (japan)
                    {
                        drawString_sub(app, "ＡＴＫ", drawX + 22 + tmp % 2 * 280, drawY + 290 + tmp / 2 * 80, 8);
                    }
                    else
                    {
                        drawString_sub(app, "ATK", drawX + 22 + tmp % 2 * 280, drawY + 290 + tmp / 2 * 80, 8);
                    }
                    isRod = 0;
                }
                num = get_equ_wep_atk(app, chrNo, 0, isRod, 0, tmp);
                draw_kazu_str_sub(app, num, 1, drawX + 250 + tmp % 2 * 280 - 4, drawY + 290 + tmp / 2 * 80, 1, 8, 19);
            }
            draw_ptn_sub(app, 162, drawX + 17, drawY + 410 + 10, 100, 100, 0);
            if (japan)
            {
                drawString_sub(app, "ＤＥＦ", drawX + 22, drawY + 452 + 10, 8);
            }
            else
            {
                drawString_sub(app, "DEF", drawX + 22, drawY + 452 + 10, 8);
            }
            setFont(0, 26);
            // DEF starts from the same three bases as the VIT row. An armour number of 195 or more
            // at 522 + chrNo adds amr_def_tbl[number - 195], so item 197 adds entry 2. Lower
            // numbers are shown as not equipped and add nothing.
            num = app.scr_hensu[490 + chrNo] + app.scr_hensu[570 + chrNo] + app.scr_hensu[944 + chrNo];
            if (app.scr_hensu[522 + chrNo] >= 195)
            {
                num += amr_def_tbl[app.scr_hensu[522 + chrNo] - 195];
                if (japan)
                {
                    drawString_sub(app, item_nam_tbl[app.scr_hensu[522 + chrNo]], drawX + 54, drawY + 414 + 10, 8);
                }
                else
                {
                    drawString_sub(app, e_item_nam_tbl[app.scr_hensu[522 + chrNo]], drawX + 54, drawY + 414 + 10, 8);
                }
            }
            else
            {
                if (japan)
                {
                    drawString_sub(app, "未装備", drawX + 54, drawY + 414 + 10, 8);
                }
                else
                {
                    drawString_sub(app, "Not equipped", drawX + 54, drawY + 414 + 10, 8);
                }
            }
            setFont(0, 30);
            draw_kazu_str_sub(app, num, 1, drawX + 250, drawY + 452 + 10, 1, 8, 19);
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            // The skill-check button is drawn with flag 8. When sys_save[31] is nonzero, 16384 is
            // added and the text is yellow. The last argument is 14 only when no slide is in
            // progress.
            val = 8;
            if (app.sys_save[31] != 0)
            {
                __setColor(app, 16776960);
                val |= 16384;
            }
            draw_win_cur_area(app, drawX + 325, drawY + 418, 184, 78, val, 0, 100, (app.menu_pos_add_x == 0) ? 14 : 0);
            if (japan)
            {
                drawString_sub(app, "スキル確認", drawX + 325 + 92, drawY + 418 + 28 - 4, 9);
            }
            else
            {
                drawString_sub(app, "Check skills", drawX + 325 + 92, drawY + 418 + 28 - 4, 9);
            }
        }
        setFont(0, 24);
        // Undoes the slide-time flush, zoom and clipping change made before the page loop.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }
    }

    /// <summary>
    /// Leaves the status screen. It puts the party cursor back on show_chr and frees image slot 4.
    /// genFlg is reset so the portrait starts from its first variant next time, and then the menu
    /// is popped.
    /// </summary>
    private void menu_stat_ret(gameSystem.GameLib app)
    {
        app.sftKeyChg2 = 0;
        app.selOpt = 0;
        app.show_chr_sel = 1;
        sel_ctrl_sub_init(app, 0, app.show_chr, app.player_max, 1, 1);
        image_delete(app, 4);
        app.sub_cock_draw_cancel_flg = 0;
        app.genFlg = 0;
        kill_menu();
    }

    /// <summary>
    /// Opens the skill list for the shown character. selGrp is saved in selEqu, and show_chr in
    /// selOpt, so that menu_stat_skill_ret can restore the group and tell whether the character
    /// changed. selSys 0 loads the attribute set and skill list mode 2 and initialises a cursor,
    /// while selSys 1 loads list mode 3. selPos ends at 1 whenever the list has entries.
    /// </summary>
    private void menu_stat_skill_init(gameSystem.GameLib app)
    {
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.have_item_list_max = 0;
        app.selUse = 0;
        app.selPos = 1;
        app.selEqu = app.selGrp;
        app.selGrp = 0;
        app.selOpt = app.show_chr;
        if (japan)
        {
            app.menu_title = "" + get_chr_name(app, app.scr_hensu[269 + app.show_chr]) + "のスキル";
        }
        else
        {
            app.menu_title = "Skills";
        }
        menu_flick_init(app);
        page_window_touch_init(app);
        app.selPos = 0;
        if (app.selSys == 0)
        {
            use_zoku_set(app, app.scr_hensu[269 + app.show_chr], 1);
            use_skill_list_set(app, 1, app.scr_hensu[269 + app.show_chr], 2);
            sel_ctrl_init(app, 1, app.selGrp, 3);
            app.selPos = 2;
        }
        else if (app.selSys == 1)
        {
            use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 3);
        }
        if (app.have_item_list_max > 0)
        {
            app.selPos = 1;
        }
        add_menu(menu_stat_skill_ctrl, menu_stat_skill_draw, menu_stat_skill_ret);
    }

    /// <summary>
    /// Handles input on the skill list, which is paged in groups of cols = 4 entries.
    /// </summary>
    private void menu_stat_skill_ctrl(gameSystem.GameLib app)
    {
        int idx;
        int lastSta;
        int flick;
        int cols = 4;
        int handled = 0;
        // A shortcut key, pressed with none of the masked hold bits and no slide in progress,
        // jumps the cursor to key index - 5 + itemIdxSta. The sound plays only if the cursor
        // actually moves. handled then skips flick and cursor handling for this frame.
        if ((app.joyCnt & 1225L) == 0L && app.menu_pos_add_x == 0 && (app.joyTrg & 133693440L) != 0L)
        {
            idx = get_sc_key_idx(app.joyTrg & 133693440L) - 5 + app.itemIdxSta;
            if (app.itemIdx != idx)
            {
                snd_req_sub(app, KEY_DIR_SC_UP, 1);
                app.itemIdx = idx;
            }
            handled = 1;
            app.selPos = 1;
        }
        if (handled == 0)
        {
            // lastSta is the start of the last group. With 10 entries it is 8. With 8 entries, 8
            // would start an empty group, so it drops to 4.
            lastSta = app.have_item_list_max / cols * cols;
            if (lastSta == app.have_item_list_max)
            {
                lastSta -= cols;
            }
            // As handled here, menu_flick_chk returns 0 for no flick, 2 to jump to the first group
            // and 3 to jump to the last. With no flick, the page indicator is checked instead: a
            // touch on another page starts an animated flick there, and a touch on the current
            // page only resets the indicator.
            flick = menu_flick_chk(app, app.itemIdxSta, lastSta);
            if (flick == 0)
            {
                flick = page_window_touch_ctrl(app, 480, 195, 28, 36, (app.have_item_list_max + cols - 1) / cols, app.itemIdxSta / cols);
                if (flick > 0)
                {
                    if (flick - 1 != app.itemIdxSta / cols)
                    {
                        snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        menu_flick_set(app, flick - 1, app.itemIdxSta, cols, 0);
                    }
                    else
                    {
                        page_window_touch_init(app);
                    }
                }
            }
            else if (flick == 2)
            {
                menu_flick_set(app, 0, app.itemIdxSta, cols, 1);
            }
            else if (flick == 3)
            {
                menu_flick_set(app, lastSta / cols, app.itemIdxSta, cols, 1);
            }
            // The cursor moves only when no flick was started and select was not pressed.
            if (flick == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L)
            {
                item_csr_ctrl3(app, cols, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
            }
            // The group start is remembered before the flick step. If the step moves the start,
            // the cursor moves by the same amount, or to the jump target and its cursor. With
            // itemIdx 5 and a start moving from 4 to 8, the cursor goes to 9, clamped to the last
            // entry.
            idx = app.itemIdxSta;
            flick = menu_flick_ctrl(app, ref app.itemIdxSta, cols);
            if (flick != 0)
            {
                if (app.menu_flick_jump_idx >= 0)
                {
                    app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                    if (app.menu_flick_jump_csr >= 0)
                    {
                        app.itemIdx = app.menu_flick_jump_csr;
                    }
                    app.menu_flick_jump_idx = -1;
                    app.menu_flick_jump_csr = -1;
                }
                else
                {
                    app.itemIdx += app.itemIdxSta - idx;
                }
                if (app.itemIdx >= app.have_item_list_max)
                {
                    app.itemIdx = app.have_item_list_max - 1;
                }
            }
        }
    }

    /// <summary>
    /// Draws the skill list with mode 1 during battle and mode 4 otherwise.
    /// </summary>
    private void menu_stat_skill_draw(gameSystem.GameLib app)
    {
        if (app.battle_flg)
        {
            chr_skill_draw(app, 1);
        }
        else
        {
            chr_skill_draw(app, 4);
        }
    }

    /// <summary>
    /// Returns to the status screen. It restores the saved group, title and cursor, and reloads the
    /// portrait if show_chr no longer matches the character the skill screen was opened for.
    /// </summary>
    private void menu_stat_skill_ret(gameSystem.GameLib app)
    {
        app.selPos = 0;
        app.selGrp = app.selEqu;
        if (japan)
        {
            app.menu_title = "ステータス";
        }
        else
        {
            app.menu_title = "Status";
        }
        sel_ctrl_init(app, 0, app.selSys, 3);
        if (app.selOpt != app.show_chr)
        {
            menu_stat_img_set(app, app.scr_hensu[269 + app.show_chr], 10);
        }
        kill_menu();
    }

    /// <summary>
    /// Opens the tactics menu. The left column has player_max + 1 rows: row 0 for bulk setting and
    /// one row per party slot. The list holds tactic numbers 0 to 10.
    /// </summary>
    private void menu_tactics_init(gameSystem.GameLib app)
    {
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selGrp = 0;
        app.sub_cock_draw_cancel_flg = 1;
        sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
        app.have_item_list_max = 0;
        for (int no = 0; no < 11; no++)
        {
            app.have_item_list[app.have_item_list_max++] = (short)no;
        }
        app.list_camera_cancel = 0;
        if (japan)
        {
            app.menu_title = "作　戦";
        }
        else
        {
            app.menu_title = "Tactics";
        }
        add_menu(menu_tactics_ctrl, menu_tactics_draw, menu_tactics_ret);
    }

    /// <summary>
    /// Input for tactics. touched is 0 with no shortcut key, 1 when the key hits the row already
    /// selected, and 2 when it moves to another row. A row change reloads the list cursor through
    /// tactics_cur_init.
    /// </summary>
    private void menu_tactics_ctrl(gameSystem.GameLib app)
    {
        int idx;
        int chrNo;
        int touched = 0;
        if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 1032192L) != 0L)
        {
            idx = get_sc_key_idx(app.joyTrg & 1032192L);
            if (app.selSys != idx)
            {
                app.selSys = idx;
                sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
                snd_req_sub(app, KEY_DIR_SC_UP, 1);
                touched = 2;
            }
            else
            {
                touched = 1;
            }
        }
        if (touched == 2)
        {
            tactics_cur_init(app);
        }
        // selGrp 0 means the row column has focus, and select or a repeated shortcut key moves
        // focus to the tactic list.
        if (app.selGrp == 0)
        {
            if (touched != 2 && ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touched == 1))
            {
                snd_req_sub(app, KEY_DIR_SC_DN, 1);
                app.selGrp = 1;
                tactics_cur_init(app);
            }
            else if (touched == 0)
            {
                idx = app.selSys;
                app.selSys = sel_ctrl(app);
                if (idx != app.selSys)
                {
                    tactics_cur_init(app);
                }
            }
        }
        else
        {
            if (touched == 0)
            {
                // In the list, select stores the tactic number at 1013 + chrNo. The bulk row
                // stores it for every party member, and any other row for slot selSys - 1. Focus
                // then returns to the row column.
                app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 5, 1);
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                {
                    snd_req_sub(app, KEY_DIR_SC_DN, 1);
                    if (app.selSys == 0)
                    {
                        for (idx = 0; idx < app.player_max; idx++)
                        {
                            chrNo = app.scr_hensu[269 + idx];
                            app.scr_hensu[1013 + chrNo] = (short)app.itemIdx;
                        }
                    }
                    else
                    {
                        chrNo = app.scr_hensu[269 + app.selSys - 1];
                        app.scr_hensu[1013 + chrNo] = (short)app.itemIdx;
                    }
                    app.selGrp = 0;
                }
                else
                {
                    item_csr_ctrl(app, 5, app.have_item_list_max, 1);
                    drag_button_idx_chk(0, app.itemIdxSta);
                }
            }
        }
    }

    /// <summary>
    /// Each tactic owns three consecutive strings in f and g: name, action rates and description. A
    /// tactic number t therefore shows its name at t * 3.
    /// </summary>
    private void menu_tactics_draw(gameSystem.GameLib app)
    {
        int idx;
        int flags;
        int chrNo;
        int kind;
        string[] f = { "全力で戦え！", "攻撃○ 魔法・スキル◎ アイテム×", "魔法を多用し戦う。", "バランス重視で！", "攻撃○ 魔法・スキル○ アイテム×", "攻守バランス良く戦う。", "殴りに専念しろ！", "攻撃◎ 魔法・スキル× アイテム×", "物理攻撃のみで戦う。", "体力に気をつけろ！", "攻撃△ 魔法・スキル○ アイテム×", "生存者のＨＰを良くみて、戦う。", "防御に徹せよ！", "攻撃× 魔法・スキル○ アイテム×", "攻撃せず、防御・回復に徹する。", "ＳＰを使うな！", "攻撃◎ 魔法・スキル× アイテム△", "ＳＰを使わず戦う。", "全力で戦え！２", "攻撃○ 魔法・スキル◎ アイテム△", "魔法を多用し戦い、アイテムも使う。", "バランス重視で！２", "攻撃○ 魔法・スキル○ アイテム○", "攻守バランス良く戦い、アイテムも使う。", "殴りに専念しろ！２", "攻撃○ 魔法・スキル△ アイテム△", "物理攻撃を主にし、スキル・アイテムも使う。", "体力に気をつけろ！２", "攻撃△ 魔法・スキル○ アイテム△", "生存者のＨＰを良くみて、戦い、アイテムも使う。", "防御に徹せよ！２", "攻撃× 魔法・スキル○ アイテム△", "攻撃はせず、防御・回復に徹し、アイテムも使う。" };
        string[] g = { "Fight fiercely!", "Attacks ○ Magic・Skills ◎ Items × ", "Fight with lots of magic.", "Fight evenly!", "Attacks ○ Magic・Skills ○ Items × ", "Fight and defend evenly.", "Prioritize blows!", "Attacks ◎ Magic・Skills ×  Items × ", "Fight using only physical attacks.", "Check strength!", "Attacks △ Magic・Skills ○ Items × ", "Fight paying close attention to survivors' HP.", "Double down on defense!", "Attacks ×  Magic・Skills ○ Items × ", "Don't attack, but devote yourself to defense and recovery.", "Don't use SP!", "Attacks ◎ Magic・Skills ×  Items △", "Fight without using SP.", "Fight fiercely! 2", "Attacks ○ Magic・Skills ◎ Items △", "Fight with lots of magic, and use items too.", "Fight evenly! 2", "Attacks ○ Magic・Skills ○ Items ○", "Fight and defend evenly, and use items too.", "Prioritize blows! 2", "Attacks ○ Magic・Skills △ Items △", "Mount mainly physical attacks, and make use of skills and items too.", "Check strength! 2", "Attacks △ Magic・Skills ○ Items △", "Fight paying close attention to survivors' HP, and use items too.", "Double down on defense! 2", "Attacks ×  Magic・Skills ○ Items △", "Don't attack. Prioritize defense and recovery, and use items too." };
        window_draw(app, 0, 54, 960, 110, 1, 3, 100);
        idx = 0;
        for (; idx < app.player_max + 1; idx++)
        {
            flags = 8;
            kind = 0;
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            // The selected row stays yellow, but flag 16384 is dropped while the tactic list has
            // focus.
            if (idx == app.selSys)
            {
                flags |= 16384;
                if (app.selGrp != 0)
                {
                    flags &= ~16384;
                }
                __setColor(app, 16776960);
            }
            draw_win_cur_area(app, 25, 169 + idx * 92, 280, 86, flags, kind, 100, 14 + idx);
            if (idx == 0)
            {
                if (japan)
                {
                    drawString_sub(app, "一括設定", 45, 183 + idx * 92, 8);
                }
                else
                {
                    drawString_sub(app, "Bulk settings", 45, 183 + idx * 92, 8);
                }
            }
            else
            {
                chrNo = app.scr_hensu[269 + idx - 1];
                drawString_sub(app, get_chr_name(app, chrNo), 45, 183 + idx * 92, 8);
                if (japan)
                {
                    drawString_sub(app, f[app.scr_hensu[1013 + chrNo] * 3], 45, 219 + idx * 92, 8);
                }
                else
                {
                    drawString_sub(app, g[app.scr_hensu[1013 + chrNo] * 3], 45, 219 + idx * 92, 8);
                }
            }
        }
        __setColor(app, 16777215);
        setHutiColor(app, 0);
        if (japan)
        {
            drawString_sub(app, "作戦を練るキャラを選んでください。", 480, 84, 9);
            drawString_sub(app, "行動率　◎高い　〇普通　△低い　×しない", 480, 114, 9);
        }
        else
        {
            drawString_sub(app, "Choose the character whose tactics you want to improve.", 480, 84, 9);
            drawString_sub(app, "Action rate:　◎ High 〇 Normal △ Low × None", 480, 114, 9);
        }
        drag_area_set(0, 335, 119, 604, 530, 0, 50, 5, 1, 600, 86, 0, 92);
        // Passes -2 to item_list_draw while the row column has focus and -1 otherwise. In the
        // first case the list is also covered by a half-transparent dark rectangle.
        idx = -1;
        if (app.selGrp == 0)
        {
            idx = -2;
        }
        setFont(0, 20);
        if (japan)
        {
            item_list_draw(app, 335, 169, 604, 86, 0, 92, app.have_item_list, f, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, idx, 0, -1);
        }
        else
        {
            item_list_draw(app, 335, 169, 604, 86, 0, 92, app.have_item_list, g, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, idx, 0, -1);
        }
        if (app.selGrp == 0)
        {
            fillRectRGB(335, 169, 600, 458, 0x7F000000, 0, 1);
        }
    }

    /// <summary>
    /// Back from the list, focus returns to the row column. Back from the rows, the strategy menu's
    /// title, menu number and cursor are restored and this menu is popped.
    /// </summary>
    private void menu_tactics_ret(gameSystem.GameLib app)
    {
        if (app.selGrp != 0)
        {
            app.selGrp = 0;
            sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
        }
        else
        {
            app.selSys = 1;
            app.sftKeyChg2 = 0;
            app.sub_cock_draw_cancel_flg = 0;
            if (japan)
            {
                app.menu_title = "戦略";
            }
            else
            {
                app.menu_title = "Strategy";
            }
            app.selMnu = 7;
            sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
            kill_menu();
        }
    }

    /// <summary>
    /// Puts the list cursor on the selected character's stored tactic, or on 0 for the bulk row. It
    /// then scrolls so the cursor lies in the five visible rows: with itemIdx 7 and start 0, the
    /// start becomes 3, showing rows 3 to 7.
    /// </summary>
    private void tactics_cur_init(gameSystem.GameLib app)
    {
        if (app.selSys == 0)
        {
            app.itemIdx = 0;
        }
        else
        {
            app.itemIdx = app.scr_hensu[1013 + app.scr_hensu[269 + app.selSys - 1]];
        }
        if (app.itemIdx >= app.itemIdxSta + 5)
        {
            app.itemIdxSta = app.itemIdx - 5 + 1;
        }
        else if (app.itemIdx < app.itemIdxSta)
        {
            app.itemIdxSta = app.itemIdx;
        }
        drag_button_init(0, 1, 524, 100, app.have_item_list_max, 5, 1, app.itemIdxSta);
    }

    /// <summary>
    /// Runs in two phases. With show_chr_sel 0, it only sets up character selection and the title
    /// without pushing a menu. Otherwise it resets the equipment cursors, loads the portrait and
    /// item list for show_chr, and pushes the equipment screen.
    /// </summary>
    private void menu_soubi_init(gameSystem.GameLib app)
    {
        if (app.show_chr_sel == 0)
        {
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.show_chr_sel = 1;
            app.show_chr = 0;
            app.mnuFlg &= ~16;
            sel_ctrl_sub_init(app, 0, app.show_chr, app.player_max, 1, 1);
            if (japan)
            {
                app.menu_title = "装備";
            }
            else
            {
                app.menu_title = "Equipment";
            }
        }
        else
        {
            app.show_equ_sel = 0;
            app.selEqu = 0;
            app.selAsk = 0;
            app.genCnt = 0;
            app.selOptSta = 1;
            int chrNo = app.scr_hensu[269 + app.show_chr];
            app.sub_cock_draw_cancel_flg = 1;
            menu_stat_img_set(app, chrNo, 10);
            app.itemIdx = 0;
            app.itemIdxSta = 0;
            soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
            add_menu(menu_soubi_ctrl, menu_soubi_draw, menu_soubi_ret);
        }
    }
}
