/*
 * Drives the save, load and option menus: the load and option inits either push a control, draw
 * and return callback trio with add_menu or, when app.title_jump is set, switch gamPha instead.
 * The save and load screens run as phases in app.sys_menu_pha: 21 is the load slot list and 22 its
 * confirmation, while the save handlers use 25 for the slot list, 26 for the save confirmation, 28
 * for a failure notice and any other value for a success notice. Slot pages scroll sideways,
 * driven by three fields: app.menu_csr is the current page, app.menu_pos_add_x the drag offset and
 * app.menu_flick_jump_idx a pending jump target. Both draw methods render one or two pages from
 * them. Init code copies the shared selection fields into the bk_sel* backups, and the return
 * handlers copy them back, so the calling menu resumes with its own cursor settings.
 */
using System;
using UnityEngine;


public partial class gameSystem
{
    /// <summary>
    /// Draws the save screen each frame: first the slot pages, then an overlay chosen by
    /// app.sys_menu_pha.
    /// </summary>
    private void menu_save_draw(gameSystem.GameLib app)
    {
        string[] msg = new string[2];
        int itemX;
        int itemY;
        int pageCount = 1;
        int baseX = 0;
        int baseY = 0;
        snd_on_off_chk(app);
        // itemIdx starts at the current page and is shifted by one for the second pass.
        int itemIdx = app.menu_csr;
        window_draw(app, 3, 133, 954, 384, 4, 5, 100);
        // While a jump is pending, the page indicator shows the jump target with no drag offset;
        // otherwise it follows the cursor and the live offset.
        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app, 480, 100, 28, 36, app.selEqu, app.menu_flick_jump_idx, 0, 960);
        }
        else
        {
            page_window_draw(app, 480, 100, 28, 36, app.selEqu, app.menu_csr, app.menu_pos_add_x, 960);
        }
        drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        // A nonzero drag offset means two pages are partly visible, so pending requests are
        // flushed, drawing restarts from a screen-offset origin with clipping off, the base
        // coordinates move by the negative screen offset, and a second pass is scheduled.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(this.layer_zoom[cam_layer], (float)(baseX + this.screen_ofx), (float)(baseY - this.screen_ofy), 960, 640, 480, 320);
            this.clip_enable_flg = false;
            baseX -= 0 + this.screen_ofx;
            baseY -= 0 + this.screen_ofy;
            pageCount = 2;
        }
        int dir = 1;
        // Example with menu_pos_add_x = 200, screen offset 0 and menu_csr = 1: pass 0 draws slot 1
        // at x = 680; pass 1 flips dir to -1 because the offset is positive, drawing slot 0 at 680
        // - 960 = -280. With -200, pass 1 draws slot 2 at 280 + 960 = 1240.
        for (int i = 0; i < pageCount; i++)
        {
            itemX = baseX + 480 + app.menu_pos_add_x;
            if (i != 0 && app.menu_pos_add_x > 0)
            {
                dir = -1;
            }
            // A pending jump puts the jump target in the neighbour's position on the second pass
            // instead of the adjacent page.
            if (app.menu_flick_jump_idx >= 0 && i > 0)
            {
                itemIdx = app.menu_flick_jump_idx;
            }
            else
            {
                itemIdx += i * dir;
            }
            itemX += 960 * (i * dir);
            itemY = baseY + 133;
            save_item_draw(app, itemIdx, itemX, itemY, itemIdx);
        }
        // Flushes the two-page requests and restores the default drawing setup and clipping, so
        // the overlays below are drawn normally.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(this.layer_zoom[cam_layer]);
            this.clip_enable_flg = true;
        }
        // In the slot list phase, the return-to-title prompt is drawn only while genCnt equals 1.
        if (app.sys_menu_pha == 25)
        {
            if (app.genCnt != 0 && app.genCnt == 1)
            {
                if (gameSystem.japan)
                {
                    msg[0] = "タイトルに戻りますか？";
                    msg[1] = string.Empty;
                }
                else
                {
                    msg[0] = "Return to the title?";
                    msg[1] = string.Empty;
                }
                fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                if (gameSystem.japan)
                {
                    // The highlighted choice is (genFlg + 1) & 1; + binds before &, so 0 becomes 1
                    // and 1 becomes 0.
                    sel_window_draw(app, 0, 205, msg, gameSystem.ask_str, 2, app.genFlg + 1 & 1, 19, 1);
                }
                else
                {
                    sel_window_draw(app, 0, 205, msg, gameSystem.e_ask_str, 2, app.genFlg + 1 & 1, 19, 1);
                }
            }
        }
        else
        {
            if (app.sys_menu_pha == 26)
            {
                if (gameSystem.japan)
                {
                    // A nonzero first entry in the slot's sav_tmp_dat row marks an occupied slot
                    // and selects the overwrite wording. The slot number is shown 1-based, so
                    // menu_sel 0 displays as 1.
                    if (app.sav_tmp_dat[app.menu_sel][0] != 0)
                    {
                        msg[0] = string.Format("データ．{0}を上書きしてセーブしますか？", get_str_large_num(app, app.menu_sel + 1, 1));
                    }
                    else
                    {
                        msg[0] = string.Format("データ．{0}にセーブしますか？", get_str_large_num(app, app.menu_sel + 1, 1));
                    }
                }
                else
                {
                    if (app.sav_tmp_dat[app.menu_sel][0] != 0)
                    {
                        msg[0] = string.Format("Do you want to save here (data in slot {0} will be overwritten)?", get_str_large_num(app, app.menu_sel + 1, 1));
                    }
                    else
                    {
                        msg[0] = string.Format("Save to data slot {0}?", get_str_large_num(app, app.menu_sel + 1, 1));
                    }
                }
                msg[1] = string.Empty;
                fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                if (gameSystem.japan)
                {
                    sel_window_draw(app, 0, 205, msg, this.menu_sel_ans_str_tbl[6], 2, app.selAsk + 1 & 1, 19, 1);
                }
                else
                {
                    sel_window_draw(app, 0, 205, msg, this.e_menu_sel_ans_str_tbl[6], 2, app.selAsk + 1 & 1, 19, 1);
                }
                // With kakin_gatya_flg set, a yellow note is added under the question saying this
                // slot is saved to on every challenge.
                if (app.kakin_gatya_flg != 0)
                {
                    __setColor(app, 16776960);
                    if (gameSystem.japan)
                    {
                        drawString_sub(app, "(\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000)", 484, 277, 9);
                    }
                    else
                    {
                        drawString_sub(app, " ", 484, 277, 9);
                    }
                    if (gameSystem.japan)
                    {
                        drawString_sub(app, "挑戦１回ごとにこのデータにセーブされます", 480, 277, 9);
                    }
                    else
                    {
                        drawString_sub(app, "(The data will be saved here each challenge.)", 480, 277, 9);
                    }
                }
            }
            else
            {
                // Phase 28 reports a failed save and asks the player to check free space and
                // settings.
                if (app.sys_menu_pha == 28)
                {
                    fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                    window_draw(app, 0, 205, 960, 230, 1, 5, 100);
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
                    if (gameSystem.japan)
                    {
                        msg[0] = string.Format("データ．{0}にセーブできませんでした｡", get_str_large_num(app, app.menu_sel + 1, 1));
                        drawString_sub(app, msg[0], 480, 294, 9);
                        drawString_sub(app, "空き容量や設定等をご確認ください。", 480, 320, 9);
                    }
                    else
                    {
                        msg[0] = string.Format("Couldn't save to data slot {0}.", get_str_large_num(app, app.menu_sel + 1, 1));
                        drawString_sub(app, msg[0], 480, 294, 9);
                        drawString_sub(app, "Please check available space and your device settings.", 480, 320, 9);
                    }
                    // The pattern index cycles through five frames from 355 and advances every 4
                    // ticks of sysTim: ticks 0-3 give 355, 8-11 give 357, and tick 20 wraps back
                    // to 355.
                    draw_ptn(app, 57, 902, 355 + app.sysTim / 4 % 5);
                    // Requests key 14 over the full screen rectangle given by the screen offset
                    // and size.
                    sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
                }
                else
                {
                    // Any phase other than 25, 26 or 28 shows the success notice. With
                    // kakin_gatya_flg set, the line moves up to y 277 and a two-line warning
                    // follows: each challenge saves, so the device must not be powered off
                    // meanwhile.
                    fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                    window_draw(app, 0, 205, 960, 230, 1, 5, 100);
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
                    if (gameSystem.japan)
                    {
                        if (app.kakin_gatya_flg == 0)
                        {
                            msg[0] = string.Format("データ．{0}にセーブしました｡", get_str_large_num(app, app.menu_sel + 1, 1));
                            drawString_sub(app, msg[0], 480, 307, 9);
                        }
                        else
                        {
                            msg[0] = string.Format("データ．{0}にセーブしました｡", get_str_large_num(app, app.menu_sel + 1, 1));
                            drawString_sub(app, msg[0], 480, 277, 9);
                            __setColor(app, 16742006);
                            drawString_sub(app, "(\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000", 480, 307, 9);
                            drawString_sub(app, "\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000 \u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000)", 480, 337, 9);
                            drawString_sub(app, " 妖精の夜会に１回挑戦するたびにセーブが行われます。データ破損を防ぐため、", 480, 307, 9);
                            drawString_sub(app, "妖精の夜会中は電源を切ったりしないようお願いします ", 480, 337, 9);
                        }
                    }
                    else
                    {
                        if (app.kakin_gatya_flg == 0)
                        {
                            msg[0] = string.Format("Saved to data slot {0}.", get_str_large_num(app, app.menu_sel + 1, 1));
                            drawString_sub(app, msg[0], 480, 307, 9);
                        }
                        else
                        {
                            msg[0] = string.Format("Saved to data slot {0}.", get_str_large_num(app, app.menu_sel + 1, 1));
                            drawString_sub(app, msg[0], 480, 277, 9);
                            __setColor(app, 16742006);
                            drawString_sub(app, "\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000", 480, 307, 9);
                            drawString_sub(app, "\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000 \u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000", 480, 337, 9);
                            drawString_sub(app, "Each time you play the Fairy Party, the data will be saved. To avoid data corruption,", 480, 307, 9);
                            drawString_sub(app, "please do not turn off your device's power, etc., while playing the Fairy Party.", 480, 337, 9);
                        }
                    }
                    draw_ptn(app, 57, 902, 355 + app.sysTim / 4 % 5);
                    sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
                }
            }
        }
    }

    /// <summary>
    /// Handles a back request on the save screen. From the confirmation (26) it returns to the slot
    /// list. From the list (25) it restores the backed-up selection state, prepares whichever menu
    /// comes next, and closes this one.
    /// </summary>
    private void menu_save_ret(gameSystem.GameLib app)
    {
        this.kakin_point_henkou = false;
        // When the save screen belongs to the shop flow (flag 2 or 3) or the gatya flow, this bit
        // is set in cptDrw before anything else happens.
        if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0)
        {
            app.cptDrw |= 67108864;
        }
        if (app.sys_menu_pha == 25)
        {
            app.selNum = app.bk_selNum;
            app.selVec = app.bk_selVec;
            app.selMax = app.bk_selMax;
            app.selXlen = app.bk_selXlen;
            app.selLoopMode = app.bk_selLoopMode;
            sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
            app.sub_cock_draw_cancel_flg = 0;
            // Shop flag 2 drops to 1 and the shop is rebuilt: selSys, selGrp and selAsk are
            // reloaded from selOpt, selUse and selSubMnu before kakin_sel_ctrl_init. The title
            // depends on whether selUse is 0.
            if (app.kakin_shop_flg == 2)
            {
                app.kakin_shop_flg = 1;
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                if (gameSystem.japan)
                {
                    if (app.selUse == 0)
                    {
                        app.menu_title = "購入";
                    }
                    else
                    {
                        app.menu_title = "ＧＳＰショップ";
                    }
                }
                else
                {
                    if (app.selUse == 0)
                    {
                        app.menu_title = "Purchase";
                    }
                    else
                    {
                        app.menu_title = "GSP shop";
                    }
                }
                app.review_flg = 0;
                app.kakin_jump_flg = 0;
                app.map_rewrite_flg = 1;
                app.selSys = app.selOpt;
                app.selGrp = app.selUse;
                app.selAsk = app.selSubMnu;
                kakin_sel_ctrl_init(app, app.selGrp);
            }
            else
            {
                if (app.review_flg != 0)
                {
                    if (gameSystem.japan)
                    {
                        app.menu_title = "レビュー";
                    }
                    else
                    {
                        app.menu_title = "Review";
                    }
                }
                else
                {
                    if (app.kakin_gatya_flg > 0)
                    {
                        app.selSys = app.selOpt;
                        app.selGrp = app.selUse;
                        app.selAsk = app.selSubMnu;
                        // The gatya flag is cleared unless selItm is 7; in that case it survives
                        // the return.
                        if (app.selItm != 7)
                        {
                            app.kakin_gatya_flg = 0;
                        }
                        kakin_sel_ctrl_init(app, app.selGrp);
                    }
                    else
                    {
                        // Otherwise the menu cursor goes to entry 8, or to 9 when shop flag 3 is
                        // set.
                        app.selMnu = 8;
                        if (app.kakin_shop_flg == 3)
                        {
                            app.selMnu = 9;
                        }
                    }
                }
            }
            // kill_menu runs only after every branch above has set its state, closing the save
            // screen.
            kill_menu();
        }
        else
        {
            if (app.sys_menu_pha == 26)
            {
                app.sys_menu_pha = 25;
                // With clr_save_flg set, the soft-key layout becomes 9; sftKeyChg2 is reset in
                // both cases.
                if (app.clr_save_flg != 0)
                {
                    app.sftKeyChg = 9;
                }
                app.sftKeyChg2 = 0;
            }
        }
    }

    /// <summary>
    /// Prepares the load screen and starts it in phase 21. It backs up the shared selection fields,
    /// starts on the page stored in sys_save[4] and builds slot data with save_item_make. Outside
    /// the title it pushes the ctrl, draw and return trio; from the title it sets gamPha 21 and
    /// calls menu_bup_img_set.
    /// </summary>
    private void menu_load_init(gameSystem.GameLib app)
    {
        app.bk_selNum = app.selNum;
        app.bk_selVec = app.selVec;
        app.bk_selMax = app.selMax;
        app.bk_selXlen = app.selXlen;
        app.bk_selLoopMode = app.selLoopMode;
        app.menu_csr = app.sys_save[4];
        app.selSys = 1;
        app.menu_idx_start = app.menu_csr;
        save_item_make(app);
        app.sftKeyChg = 3;
        app.genFlg = 0;
        app.selGrp = 1;
        if (app.title_jump == 0)
        {
            add_menu(new gameSystem.Delegate(menu_load_ctrl), new gameSystem.Delegate(menu_load_draw), new gameSystem.Delegate(menu_load_ret));
            app.sub_cock_draw_cancel_flg = 1;
        }
        else
        {
            app.sftKeyChg2 = 0;
            app.gamPha = 21;
            menu_bup_img_set(app);
        }
        // The list holds three slots, so a stored cursor of 3 or more, such as 5, resets to page
        // 0.
        app.selEqu = 3;
        if (app.menu_csr >= app.selEqu)
        {
            app.menu_csr = 0;
        }
        if (gameSystem.japan)
        {
            app.menu_title = "ロード";
        }
        else
        {
            app.menu_title = "Load";
        }
        // Clears flick and page-tab touch state so nothing from the previous screen carries over.
        menu_flick_init(app);
        page_window_touch_init(app);
        app.sys_menu_pha = 21;
    }

    /// <summary>
    /// Per-frame input for the load screen. The phase logic is skipped entirely while menu_act_time
    /// is nonzero or the title exit flag is set.
    /// </summary>
    private void menu_load_ctrl(gameSystem.GameLib app)
    {
        int touchDecide = 0;
        int phaseChanged = 0;
        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
        {
            if (app.sys_menu_pha == 21)
            {
                // A flick check result of 0 lets the page tabs be tested. Results 2 and 3 start a
                // flick to the first and last page.
                int ret = menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
                if (ret == 0)
                {
                    // The tab result is a tab number plus one, so 0 means no tab. Tapping the
                    // current page's tab only resets touch state; for example, result 3 while on
                    // page 2 starts no flick.
                    ret = page_window_touch_ctrl(app, 480, 100, 28, 36, app.selEqu, app.menu_csr);
                    if (ret > 0)
                    {
                        if (ret - 1 != app.menu_idx_start)
                        {
                            snd_req_sub(app, 13, 1);
                            menu_flick_set(app, ret - 1, app.menu_idx_start, 1, 0);
                        }
                        else
                        {
                            page_window_touch_init(app);
                        }
                    }
                }
                else
                {
                    if (ret == 2)
                    {
                        menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
                    }
                    else
                    {
                        if (ret == 3)
                        {
                            menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
                        }
                    }
                }
                // Slot picking through menu_proc runs only when genCnt is 0 and either selGrp is
                // nonzero or the screen came from the title. Otherwise menu_sel is -1, so nothing
                // below reacts.
                if (app.genCnt == 0)
                {
                    if (app.selGrp != 0 || app.title_jump != 0)
                    {
                        app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
                    }
                    else
                    {
                        app.menu_sel = -1;
                    }
                }
                else
                {
                    app.menu_sel = -1;
                }
                // menu_flick_ctrl moves menu_csr by reference. When it reports completion, the
                // pending jump target (if any) becomes both cursor and page start, and the jump is
                // reset to -1.
                ret = menu_flick_ctrl(app, ref app.menu_csr, 1);
                if (ret != 0)
                {
                    if (app.menu_flick_jump_idx >= 0)
                    {
                        app.menu_csr = (app.menu_idx_start = app.menu_flick_jump_idx);
                        app.menu_flick_jump_idx = -1;
                    }
                    else
                    {
                        app.menu_idx_start = app.menu_csr;
                    }
                }
                if (app.selGrp != 0 || app.title_jump != 0)
                {
                    // A pick opens the confirmation only if none of the 768 trigger bits are set
                    // this frame and the slot's first sav_tmp_dat entry is nonzero, so an empty
                    // slot cannot be chosen.
                    if (app.menu_sel != -1 && (app.joyTrg & 768L) == 0L && app.sav_tmp_dat[app.menu_sel][0] != 0)
                    {
                        app.selAsk = 0;
                        sel_ctrl_init(app, 1, app.selAsk, 2);
                        app.sys_menu_pha = 22;
                        app.sftKeyChg2 = 0;
                    }
                }
            }
            else
            {
                if (app.sys_menu_pha == 22)
                {
                    // Direct choice keys map to a choice index via get_sc_key_idx minus 4. A new
                    // choice moves the cursor with a sound in key mode but decides at once in
                    // touch mode. Pressing the already selected choice also decides.
                    if ((app.joyTrg & 786432L) != 0L)
                    {
                        int keyIdx = get_sc_key_idx(app.joyTrg & 786432L) - 4;
                        if (app.selAsk != keyIdx)
                        {
                            app.selAsk = keyIdx;
                            sel_ctrl_init(app, 1, app.selAsk, 2);
                            if (this.touch_mode == 0)
                            {
                                snd_req_sub(app, 12, 1);
                            }
                            else
                            {
                                touchDecide = 1;
                            }
                        }
                        else
                        {
                            touchDecide = 1;
                        }
                    }
                    else
                    {
                        app.selAsk = sel_ctrl(app);
                    }
                    // The 256 bit cancels back to the list. phaseChanged stops the title exit
                    // check below from acting on the same press.
                    if ((app.joyTrg & 256L) != 0L)
                    {
                        snd_req_sub(app, 14, 1);
                        app.sys_menu_pha = 21;
                        phaseChanged = 1;
                        app.sftKeyChg2 = 0;
                    }
                    else
                    {
                        if ((app.joyTrg & 1024L) != 0L || touchDecide != 0)
                        {
                            snd_req_sub(app, 13, 1);
                            phaseChanged = 1;
                            // selAsk 1 returns to the list; any other value performs the load.
                            if (app.selAsk == 1)
                            {
                                app.sys_menu_pha = 21;
                                app.sftKeyChg2 = 0;
                            }
                            else
                            {
                                // Before loading, sound stops and image sets 1, 2, 9, 3 and 10 are
                                // released.
                                app.sync_time = 55;
                                snd_stop(app, 0);
                                image_delete(app, 1);
                                image_delete(app, 2);
                                image_delete(app, 9);
                                image_delete(app, 3);
                                image_delete(app, 10);
                                // When btl_jump is set and btl_shouhi_agp_num is nonzero, that
                                // amount goes through sint_add into kakin_hensu at index 0. The
                                // array is then stored with data_idx_save_short and
                                // kakin_point_update runs. Zeroing the count afterwards keeps it
                                // from being applied twice.
                                if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0)
                                {
                                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                                    kakin_point_update(app);
                                    app.btl_shouhi_agp_num = 0;
                                }
                                // menu_sel values from 3 upward are passed as menu_sel + 1, so 3
                                // becomes 4, while 0 to 2 pass unchanged.
                                if (app.menu_sel < 3)
                                {
                                    game_load(app, app.menu_sel);
                                }
                                else
                                {
                                    game_load(app, app.menu_sel + 1);
                                }
                                app.not_flip_cnt = 1;
                                // Inside the game every stacked menu is closed after loading; from
                                // the title they are left in place.
                                if (app.title_jump == 0)
                                {
                                    kill_menu_all();
                                }
                            }
                        }
                    }
                }
            }
        }
        // Title-only exit handling. When the exit flag from an earlier frame is found, it restores
        // the backed-up selection, game phase and music and clears both flags; sftKeyChg2 ends as
        // 7.
        if (app.title_jump != 0 && app.menu_act_time == 0)
        {
            if (app.title_menu_end_flg != 0)
            {
                app.selNum = app.bk_selNum;
                app.selVec = app.bk_selVec;
                app.selMax = app.bk_selMax;
                app.selXlen = app.bk_selXlen;
                app.selLoopMode = app.bk_selLoopMode;
                app.gamPha = app.bk_gamPha;
                bgm_req(app, app.bk_bgm);
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                if (app.title_jump != 0)
                {
                    app.sftKeyChg2 = 0;
                    app.sftKeyChg2 = 7;
                }
                sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
                app.map_rewrite_flg = 1;
                app.title_jump = 0;
                app.title_menu_end_flg = 0;
            }
            else
            {
                // The exit flag is raised only from the list, with genCnt 0, and not on a frame
                // where the confirmation was just closed. It takes effect next frame, since the
                // phase logic above is skipped while it is set.
                if (phaseChanged == 0 && app.sys_menu_pha == 21)
                {
                    if (app.genCnt == 0)
                    {
                        if ((app.joyTrg & 256L) != 0L)
                        {
                            snd_req_sub(app, 14, 1);
                            app.title_menu_end_flg = 1;
                            app.sftKeyChg = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the load screen with the same one- or two-page layout as the save screen, adding the
    /// confirmation window in phase 22.
    /// </summary>
    private void menu_load_draw(gameSystem.GameLib app)
    {
        string[] msg = new string[2];
        int itemX;
        int itemY;
        int pageCount = 1;
        int baseX = 0;
        int baseY = 0;
        snd_on_off_chk(app);
        int itemIdx = app.menu_csr;
        window_draw(app, 3, 133, 954, 384, 4, 5, 100);
        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app, 480, 100, 28, 36, app.selEqu, app.menu_flick_jump_idx, 0, 960);
        }
        else
        {
            page_window_draw(app, 480, 100, 28, 36, app.selEqu, app.menu_csr, app.menu_pos_add_x, 960);
        }
        drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(this.layer_zoom[cam_layer], (float)(baseX + this.screen_ofx), (float)(baseY - this.screen_ofy), 960, 640, 480, 320);
            this.clip_enable_flg = false;
            baseX -= 0 + this.screen_ofx;
            baseY -= 0 + this.screen_ofy;
            pageCount = 2;
        }
        int dir = 1;
        for (int i = 0; i < pageCount; i++)
        {
            itemX = baseX + 480 + app.menu_pos_add_x;
            if (i != 0 && app.menu_pos_add_x > 0)
            {
                dir = -1;
            }
            if (app.menu_flick_jump_idx >= 0 && i > 0)
            {
                itemIdx = app.menu_flick_jump_idx;
            }
            else
            {
                itemIdx += i * dir;
            }
            itemX += 960 * (i * dir);
            itemY = baseY + 133;
            save_item_draw(app, itemIdx, itemX, itemY, itemIdx);
        }
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(this.layer_zoom[cam_layer]);
            this.clip_enable_flg = true;
        }
        if (app.sys_menu_pha == 22)
        {
            if (gameSystem.japan)
            {
                msg[0] = string.Format("データ．{0}をロードしますか？", get_str_large_num(app, app.menu_sel + 1, 1));
            }
            else
            {
                msg[0] = string.Format("Load data from slot {0}?", get_str_large_num(app, app.menu_sel + 1, 1));
            }
            // The second line warns that current play will be lost only when opened inside the
            // game; from the title it stays empty.
            if (gameSystem.japan)
            {
                if (app.title_jump == 0)
                {
                    msg[1] = "注意：現在のプレイ状況は失われます！";
                }
                else
                {
                    msg[1] = string.Empty;
                }
            }
            else
            {
                if (app.title_jump == 0)
                {
                    msg[1] = "Caution: current play data will be lost!";
                }
                else
                {
                    msg[1] = string.Empty;
                }
            }
            fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
            if (gameSystem.japan)
            {
                // Uses answer set 7 of the language's table, highlighting (selAsk + 1) & 1 as on
                // the save screen.
                sel_window_draw(app, 0, 205, msg, this.menu_sel_ans_str_tbl[7], 2, app.selAsk + 1 & 1, 19, 1);
            }
            else
            {
                sel_window_draw(app, 0, 205, msg, this.e_menu_sel_ans_str_tbl[7], 2, app.selAsk + 1 & 1, 19, 1);
            }
        }
    }

    /// <summary>
    /// Back request on the load screen. From the confirmation it returns to the list. From the list
    /// it restores the backed-up selection, clears title_jump, sets the title to System, points the
    /// menu cursor at entry 8 and closes the screen.
    /// </summary>
    private void menu_load_ret(gameSystem.GameLib app)
    {
        if (app.sys_menu_pha == 21)
        {
            app.selNum = app.bk_selNum;
            app.selVec = app.bk_selVec;
            app.selMax = app.bk_selMax;
            app.selXlen = app.bk_selXlen;
            app.selLoopMode = app.bk_selLoopMode;
            sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
            app.title_jump = 0;
            app.sub_cock_draw_cancel_flg = 0;
            if (gameSystem.japan)
            {
                app.menu_title = "システム";
            }
            else
            {
                app.menu_title = "System";
            }
            app.selMnu = 8;
            kill_menu();
        }
        else
        {
            if (app.sys_menu_pha == 22)
            {
                app.sys_menu_pha = 21;
            }
        }
    }

    /// <summary>
    /// Resets the option menu's cursor and selection fields, records the current BGM number in both
    /// bk_bgm and bk_bgm2, and clears the three sound-change flags. It then either pushes the
    /// option callbacks or, from the title, sets gamPha 19. Analytics tracking of option changes
    /// starts last, after the menu is in place.
    /// </summary>
    private void menu_option_init(gameSystem.GameLib app)
    {
        sel_ctrl_init(app, 0, 0, 25);
        app.selOptSta = 0;
        app.selOpt = 0;
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selGrp = 4;
        app.selSubMnu = 0;
        app.genCnt = 0;
        app.selEqu = 0;
        app.selItm = 0;
        app.selPos = 0;
        app.bk_bgm = this.shared_data.bgm_no;
        app.bk_bgm2 = app.bk_bgm;
        for (int i = 0; i < 3; i++)
        {
            app.opt_sound_chg_flg[i] = 0;
        }
        if (app.title_jump == 0)
        {
            add_menu(new gameSystem.Delegate(menu_option_ctrl), new gameSystem.Delegate(menu_option_draw), new gameSystem.Delegate(menu_option_ret));
            app.sub_cock_draw_cancel_flg = 1;
        }
        else
        {
            app.sftKeyChg2 = 0;
            app.gamPha = 19;
        }
        if (gameSystem.japan)
        {
            app.menu_title = "オプション";
        }
        else
        {
            app.menu_title = "Options";
        }
        menu_flick_init(app);
        page_window_touch_init(app);
        analytics_option_change_chk_start(app);
    }
}
