/*
 * Runs one step of the GSP shop screen per call. It reads the trigger (joyTrg) and held (joyCnt)
 * key bits, moves cursor fields on app, and advances a state machine whose whole state lives in
 * app fields. selSys 0 is the top list, where selGrp picks a section. selSys 1 hands control to
 * that section, whose sub-state is kept in selItm, selAsk, selOdr, selEqu, selPos, genFlg and
 * genCnt. Section 0 buys items against a snapshot of points and flags that is put back if the
 * player declines to save; section 1 runs the lottery and its prize list; sections 2, 3 and 5 are
 * yes/no prompts that end in kakin_menu_save_init; section 4 is a web view.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Bit mask for the back key, tested against joyTrg. Its value 0x100 also lies inside the
    /// 0x500, 0x4500 and 0x40500 masks used below, so those presses accept this key too. The
    /// draw-again prompt therefore tests this bit a second time to tell going back from confirming.
    /// </summary>
    public const long _KEY_DIR_SOFT1 = 256;
    // The lottery's prizes by rank (0 the draw for an egg, 1 for GSP), weapon kind (0 for the egg; for GSP
    // the sword, spear, axe and staff, whose numbers lie in the prize list's ranges 115, 135, 155 and 175)
    // and rarity (gatya_rare_tbl[0]): the weapons' item numbers.
    public short[][][][] gatya_item_tbl = { new short[][][] { new short[][] { new short[] { 115 }, new short[] { 115, 116 }, new short[] { 116 } } },
        new short[][][] { new short[][] { new short[] { 115 }, new short[] { 115 }, new short[] { 115 } }, new short[][] { new short[] { 135 }, new short[] { 135 }, new short[] { 135 } },
            new short[][] { new short[] { 155 }, new short[] { 155 }, new short[] { 155 } }, new short[][] { new short[] { 175 }, new short[] { 175 }, new short[] { 175 } } } };
    /// <summary>
    /// Nearly every branch below is one arm of an if/else chain on selSys, selGrp, selItm and
    /// genCnt, so one call acts for one state and then returns. The local loop carries a decision
    /// within this call only: 1 means the direct-pick key for the current choice was pressed again,
    /// which counts as confirm, and 2 means the back key was pressed on a yes/no prompt.
    /// </summary>
    private void kakin_chk_ctrl(GameLib app)
    {
        int loop = 0;
        // Sets this bit of cptDrw on every call, before the test on menu state, so it is set
        // whether menu_ctrl or the shop code handles the call.
        app.cptDrw |= 0x4000000;
        // An open menu (mnuFlg nonzero) takes the call only when kakin_shop_flg and title_jump are
        // both 0; when either is set, the shop code keeps control even while mnuFlg is nonzero.
        if (((app.kakin_shop_flg == 0) && (app.mnuFlg != 0)) && (app.title_jump == 0))
        {
            this.menu_ctrl(app);
        }
        else
        {
            // Top list of sections; selGrp is the highlighted section.
            if (app.selSys == 0)
            {
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                {
                    // Sound 14 plays on each back path in this method, KEY_DIR_SC_DN on confirms
                    // and KEY_DIR_SC_UP on cursor moves.
                    this.snd_req_sub(app, 14, 1);
                    // With kakin_shop_flg 0, leaving writes 1 and 0 into scr_hensu[0x114] and
                    // [0x115]; otherwise kakin_shop_flg itself is set to 0x63.
                    if (app.kakin_shop_flg == 0)
                    {
                        app.scr_hensu[0x114] = 1;
                        app.scr_hensu[0x115] = 0;
                    }
                    else
                    {
                        app.kakin_shop_flg = 0x63;
                    }
                    // not_flip_cnt is also set to 1 after each refusal dialog in the lottery's
                    // draw-again prompt.
                    app.not_flip_cnt = 1;
                }
                else if (app.sys_save[38] == 0)
                {
                    if ((app.joyTrg & 0x4400L) != 0L)
                    {
                        this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        app.sys_save[38] = 1;
                        this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    }
                }
                else
                {
                    int keyIdx;
                    // The five bits of 0x7c000 pick a section directly, through the index
                    // get_sc_key_idx returns, and work only while none of the 0x4c9 bits is held.
                    // Picking a different section selects it and runs kakin_sel_ctrl_init for it.
                    // Picking the section already selected sets loop to 1, which confirms it below
                    // exactly as _KEY_DIR_SELECT would. The same pick-again-to-confirm rule is
                    // used by the other prompts in this method.
                    if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0x7c000L) != 0L))
                    {
                        keyIdx = this.get_sc_key_idx(app.joyTrg & 0x7c000L);
                        if (app.selGrp != keyIdx)
                        {
                            app.selGrp = (sbyte) keyIdx;
                            this.kakin_sel_ctrl_init(app, app.selGrp);
                            this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                        }
                        else
                        {
                            loop = 1;
                        }
                    }
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (loop != 0))
                    {
                        // Section 2 opens only while the point total that sint_get reads from
                        // kakin_hensu is under 13000. At 13000 or more, confirming it does
                        // nothing, not even a sound. Every other section passes this test.
                        if ((app.selGrp != 2) || (this.sint_get(app, app.kakin_hensu, 0) < 13000))
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            // Common entry into a section: selSys 1, selItm 0 and selAsk 1. For
                            // the yes/no sections (2, 3 and 5) this leaves the cursor on answer 1,
                            // which their confirm treats as no.
                            app.sftKeyChg = 3;
                            app.selSys = 1;
                            app.selItm = 0;
                            app.selAsk = 1;
                            if (app.selGrp == 0)
                            {
                                // Section 0 builds its item list through shop_menu_make with 9,
                                // the same value select_shop_item later gets.
                                this.shop_menu_make(app, 9, 0);
                            }
                            else if (app.selGrp == 1)
                            {
                                app.selItm = 0;
                                app.selAsk = 0;
                                // The lottery is refused at the door once the weapon count has
                                // reached get_now_wep_have_max: selSys goes back to 0 in the same
                                // call, so the player stays on the top list and sees a dialog with
                                // dialogFlg 4.
                                if (this.get_have_wep_num(app) >= this.get_now_wep_have_max(app))
                                {
                                    app.selSys = 0;
                                    app.dialogFlg = 4;
                                    if (japan)
                                    {
                                        this.dialog(app, "武器がいっぱいで妖精の夜会が使用できません！");
                                    }
                                    else
                                    {
                                        this.dialog(app, "You have too many weapons to be able to use the Fairy Party!");
                                    }
                                }
                            }
                            else if (app.selGrp == 4)
                            {
                                // The web view is 900 by 500 and centred across screen_width; for
                                // a screen_width of 960, viewX is (960 - 900) / 2 = 30. Its top
                                // edge is KEY_DIR_26.
                                int viewWidth = 900;
                                int viewHeight = 500;
                                int viewX = (screen_width - viewWidth) / 2;
                                int viewY = KEY_DIR_26;
                                this.web_view_req("http://www.maker.example/asct/asct.html", viewX, viewY, viewWidth, viewHeight);
                            }
                        }
                    }
                    else
                    {
                        // With no direct pick and no confirm, sel_ctrl moves the cursor and its
                        // result becomes the new selGrp.
                        app.selGrp = (sbyte) this.sel_ctrl(app);
                    }
                }
            }
            else if (app.selSys == 1)
            {
                // These locals are shared by all section branches below and hold nothing between
                // calls.
                int idx;
                int keyIdx;
                int col;
                int group;
                int tblRow;
                int[] itemBounds;
                int cnt;
                // Section 0, the item shop. selItm 0 waits to start or leave, 1 is a yes/no
                // prompt, 2 to 4 are browsing run by select_shop_item, 5 asks whether to save, and
                // 6 waits after purchases were rolled back.
                if (app.selGrp == 0)
                {
                    if (app.selItm == 0)
                    {
                        // The back key here leaves before anything was bought, so no rollback is
                        // needed.
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            this.snd_req_sub(app, 14, 1);
                            app.selSys = 0;
                            if (japan)
                            {
                                app.menu_title = "ＧＳＰショップ";
                            }
                            else
                            {
                                app.menu_title = "GSP shop";
                            }
                        }
                        else if ((app.joyTrg & 0x4400L) != 0L)
                        {
                            // Before browsing starts, the current point total goes into
                            // keep_kakin_point and the first 0x7d0 (2000) entries of scr_flg into
                            // mem_flg_btl. State 5 copies both back when the player declines to
                            // save, and state 1 compares against keep_kakin_point to see whether
                            // anything changed.
                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            app.selItm = 2;
                            app.selAsk = 0;
                            app.keep_kakin_point = this.sint_get(app, app.kakin_hensu, 0);
                            idx = 0;
                            while (idx < 0x7d0)
                            {
                                app.mem_flg_btl[idx] = app.scr_flg[idx];
                                idx++;
                            }
                        }
                    }
                    else if (app.selItm == 1)
                    {
                        // The back key sets loop to 2, which also blocks the direct-pick test that
                        // follows, so going back always answers no, with sound 14. Direct picks
                        // use the two bits of 0xc000 with the pick-again-to-confirm rule.
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            loop = 2;
                        }
                        if (((app.joyCnt & 0x4c9L) == 0L) && ((loop == 0) && ((app.joyTrg & 0xc000L) != 0L)))
                        {
                            keyIdx = this.get_sc_key_idx(app.joyTrg & 0xc000L);
                            if (app.selAsk != keyIdx)
                            {
                                app.selAsk = (short) keyIdx;
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                            }
                            else
                            {
                                loop = 1;
                            }
                        }
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (loop != 0))
                        {
                            if (loop == 2)
                            {
                                app.selAsk = 1;
                                this.snd_req_sub(app, 14, 1);
                            }
                            else
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            }
                            // Answer 0 returns to browsing in state 2. Any other answer checks the
                            // point total against the snapshot: if it changed, state 5 asks about
                            // saving with the cursor on no (selAsk 1); if it is unchanged, there
                            // is nothing to save and the shop goes straight back to the top list.
                            if (app.selAsk == 0)
                            {
                                app.selItm = 2;
                                app.sftKeyChg = 3;
                            }
                            else if (app.keep_kakin_point != this.sint_get(app, app.kakin_hensu, 0))
                            {
                                app.selItm = 5;
                                app.selAsk = 1;
                                app.sftKeyChg = 3;
                            }
                            else
                            {
                                app.sftKeyChg = 4;
                                app.selSys = 0;
                                if (japan)
                                {
                                    app.menu_title = "ＧＳＰショップ";
                                }
                                else
                                {
                                    app.menu_title = "GSP shop";
                                }
                                // kakin_sel_ctrl_init is run again for the current section on each
                                // return to the top list from sections 0 and 1, as it is when a
                                // section is picked directly.
                                this.kakin_sel_ctrl_init(app, app.selGrp);
                            }
                        }
                        else if ((app.joyTrg & 9L) != 0L)
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                            app.selAsk = (short) ((app.selAsk + 1) & 1);
                        }
                    }
                    else if ((app.selItm >= 2) && (app.selItm <= 4))
                    {
                        this.select_shop_item(app, 9);
                    }
                    else if (app.selItm == 5)
                    {
                        // Save prompt, with the same key handling as state 1.
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            loop = 2;
                        }
                        if (((app.joyCnt & 0x4c9L) == 0L) && ((loop == 0) && ((app.joyTrg & 0xc000L) != 0L)))
                        {
                            keyIdx = this.get_sc_key_idx(app.joyTrg & 0xc000L);
                            if (app.selAsk != keyIdx)
                            {
                                app.selAsk = (short) keyIdx;
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                            }
                            else
                            {
                                loop = 1;
                            }
                        }
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (loop != 0))
                        {
                            if (loop == 2)
                            {
                                app.selAsk = 1;
                                this.snd_req_sub(app, 14, 1);
                            }
                            else
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            }
                            // Yes starts saving through kakin_menu_save_init with mode 3. No rolls
                            // back: the point total returns to keep_kakin_point, scr_flg gets back
                            // the 2000 entries kept in mem_flg_btl, and have_item_list_reset
                            // rebuilds the held-item list before state 6 waits for a key.
                            if (app.selAsk == 0)
                            {
                                this.kakin_menu_save_init(app, 3);
                            }
                            else
                            {
                                app.selItm = 6;
                                this.sint_set(app, app.kakin_hensu, 0, app.keep_kakin_point);
                                idx = 0;
                                while (idx < 0x7d0)
                                {
                                    app.scr_flg[idx] = app.mem_flg_btl[idx];
                                    idx++;
                                }
                                this.have_item_list_reset(app);
                            }
                        }
                        else if ((app.joyTrg & 9L) != 0L)
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                            app.selAsk = (short) ((app.selAsk + 1) & 1);
                        }
                    }
                    else if ((app.selItm == 6) && ((app.joyTrg & 0x4500L) != 0L))
                    {
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            this.snd_req_sub(app, 14, 1);
                        }
                        else
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        }
                        app.sftKeyChg = 4;
                        app.selSys = 0;
                        if (japan)
                        {
                            app.menu_title = "ＧＳＰショップ";
                        }
                        else
                        {
                            app.menu_title = "GSP shop";
                        }
                        this.kakin_sel_ctrl_init(app, app.selGrp);
                    }
                }
                else if (app.selGrp == 1)
                {
                    // Section 1, the lottery. itemBounds splits item numbers into four ranges for
                    // the prize list: below 0x87 (135), 135 to 154, 155 to 174, and 175 to 194.
                    itemBounds = new int[] { 0x87, 0x9b, 0xaf, 0xc3 };
                    // State 0 chooses one of four options in selAsk: 0 and 1 start a draw, 2 opens
                    // state 3, and 3 opens the prize list in state 4.
                    if (app.selItm == 0)
                    {
                        // The four bits of 0x3c000 pick an option directly, with the
                        // pick-again-to-confirm rule.
                        if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0x3c000L) != 0L))
                        {
                            keyIdx = this.get_sc_key_idx(app.joyTrg & 0x3c000L);
                            if (app.selAsk != keyIdx)
                            {
                                app.selAsk = (short) keyIdx;
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                            }
                            else
                            {
                                loop = 1;
                            }
                        }
                        // The back key is tested after the direct pick, so if both arrive in one
                        // call the pick is recorded and the shop still returns to the top list.
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            this.snd_req_sub(app, 14, 1);
                            app.selSys = 0;
                            if (japan)
                            {
                                app.menu_title = "ＧＳＰショップ";
                            }
                            else
                            {
                                app.menu_title = "GSP shop";
                            }
                            app.sftKeyChg = 4;
                            this.kakin_sel_ctrl_init(app, app.selGrp);
                        }
                        else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (loop != 0))
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            // kakin_gatya_flg records the draw type: 1 for option 0, which is
                            // checked against the count of item 310; 2 for option 1, which is
                            // checked against GSP; options 2 and 3 both set 3.
                            if (app.selAsk == 0)
                            {
                                app.kakin_gatya_flg = 1;
                            }
                            else if (app.selAsk == 1)
                            {
                                app.kakin_gatya_flg = 2;
                            }
                            else
                            {
                                app.kakin_gatya_flg = 3;
                            }
                            // selOpt takes selSys, which is 1 here, and selUse takes selGrp, also
                            // 1. selSubMnu keeps the chosen option so that leaving the prize list
                            // can put the cursor back on it. genFlg, selOdr and gatya_renzoku_flg
                            // start at 0 for the draw.
                            app.selOpt = app.selSys;
                            app.selUse = app.selGrp;
                            app.selSubMnu = app.selAsk;
                            app.genFlg = 0;
                            app.selOdr = 0;
                            app.gatya_renzoku_flg = 0;
                            if (app.selAsk < 2)
                            {
                                // Option 0 needs at least one of item 310. With none, a dialog is
                                // shown and kakin_gatya_flg is cleared, so the choice is dropped
                                // and state 0 stays open.
                                if ((app.kakin_gatya_flg == 1) && (this.get_have_item_num(app, 310, 0) <= 0))
                                {
                                    app.dialogFlg = 4;
                                    app.kakin_gatya_flg = 0;
                                    if (japan)
                                    {
                                        this.dialog(app, "妖精の卵が足りません！");
                                    }
                                    else
                                    {
                                        this.dialog(app, "You don't have enough Fairy Eggs!");
                                    }
                                }
                                else
                                {
                                    // From a message's GSP shop (kakin_shop_flg 0) the save screen
                                    // runs as the menu's open submenu, and the saves keep the place
                                    // and leave the message's state out, as for points
                                    // (kakin_menu_save_init).
                                    if (app.kakin_shop_flg == 0)
                                    {
                                        // Setting mnuFlg while kakin_shop_flg is 0 makes later
                                        // calls take the menu_ctrl branch at the top of this
                                        // method, as long as title_jump stays 0. The player's x, y
                                        // and facing come from the plyIdx entries of
                                        // gchr_object_x, gchr_object_y and gchr_muki.
                                        app.mnuFlg = KEY_DIR_2;
                                        app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                        app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                        app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                        app.keep_msg_game[0] = app.scr_hensu[276];
                                        app.keep_msg_game[1] = app.scr_hensu[277];
                                        app.keep_msg_game[2] = app.scr_hensu[7];
                                    }
                                    this.menu_save_init(app);
                                }
                            }
                            else if (app.selAsk == 2)
                            {
                                // Option 2 only shows state 3, which waits for the back key.
                                app.selItm = 3;
                            }
                            else
                            {
                                // Option 3 opens the prize list on tab 0: selOdr is already 0, and
                                // selOpt reset to 0 selects gatya_item_tbl[0][0]. The page index
                                // itemIdxSta starts at 0, and the flick and page-touch controls
                                // are reset.
                                app.selItm = 4;
                                app.selAsk = 0;
                                app.selOpt = 0;
                                this.menu_flick_init(app);
                                this.page_window_touch_init(app);
                                app.itemIdx = 0;
                                app.itemIdxSta = 0;
                                app.have_item_list_max = 0;
                                // shop_price_list is used here as a count table, not for prices:
                                // entry group * 4 + idx counts the numbers from row idx that fell
                                // into itemBounds range group. Its first KEY_DIR_2 entries are
                                // cleared first.
                                idx = 0;
                                while (idx < KEY_DIR_2)
                                {
                                    app.shop_price_list[idx] = 0;
                                    idx++;
                                }
                                // Each of the four ranges gets a block of KEY_DIR_6 slots in
                                // have_item_list. Matching numbers are written from the start of
                                // that block in table order, and have_item_list_max ends at 4 *
                                // KEY_DIR_6. For gatya_item_tbl[0][0] all four numbers are below
                                // 135, so block 0 receives 115, 115, 116, 116, counts 0 to 2
                                // become 1, 2 and 1, and the counts for the other three ranges
                                // stay 0.
                                group = 0;
                                while (group < 4)
                                {
                                    cnt = 0;
                                    idx = 0;
                                    while (idx < gatya_item_tbl[app.selOpt][app.selOdr].Length)
                                    {
                                        col = 0;
                                        while (col < gatya_item_tbl[app.selOpt][app.selOdr][idx].Length)
                                        {
                                            // Range 0 takes every number below itemBounds[0];
                                            // range g above 0 takes numbers from itemBounds[g - 1]
                                            // up to, but not including, itemBounds[g]. A number at
                                            // or above itemBounds[3] falls into no range and is
                                            // not listed.
                                            if ((((group == 0) && (gatya_item_tbl[app.selOpt][app.selOdr][idx][col] < itemBounds[group])) || ((group > 0) && ((gatya_item_tbl[app.selOpt][app.selOdr][idx][col] >= itemBounds[group - 1]) && (gatya_item_tbl[app.selOpt][app.selOdr][idx][col] < itemBounds[group])))))
                                            {
                                                app.have_item_list[app.have_item_list_max + cnt] = gatya_item_tbl[app.selOpt][app.selOdr][idx][col];
                                                app.shop_price_list[(group * 4) + idx] = (short) (app.shop_price_list[(group * 4) + idx] + 1);
                                                cnt++;
                                            }
                                            col++;
                                        }
                                        idx++;
                                    }
                                    app.have_item_list_max = (short) ((group + 1) * KEY_DIR_6);
                                    group++;
                                }
                            }
                        }
                        else if ((app.joyCnt & 1L) != 0L)
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                            app.selAsk = (short) (app.selAsk - 1);
                            if (app.selAsk < 0)
                            {
                                app.selAsk = 3;
                            }
                        }
                        else if ((app.joyCnt & 8L) != 0L)
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                            app.selAsk = (short) (app.selAsk + 1);
                            if (app.selAsk >= 4)
                            {
                                app.selAsk = 0;
                            }
                        }
                    }
                    else if ((app.selItm == 1) || (app.selItm == 7))
                    {
                        if (app.selItm == 7)
                        {
                            if (app.kakin_gatya_flg == 2)
                            {
                                app.selOpt = 0;
                                if (app.scr_hensu[0x51] >= 2)
                                {
                                    app.selOpt = 2;
                                }
                                else if (app.scr_hensu[0x51] >= 1)
                                {
                                    app.selOpt = 1;
                                }
                            }
                            app.selItm = 1;
                        }
                        // genFlg 0 chooses selOdr, the table row. genFlg 1 chooses selEqu: 0 goes
                        // back to the row choice, 1 means one draw, and 2 means a series marked by
                        // gatya_renzoku_flg.
                        if (app.genFlg == 0)
                        {
                            if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0x3c000L) != 0L))
                            {
                                keyIdx = this.get_sc_key_idx(app.joyTrg & 0x3c000L);
                                if (app.selOdr != keyIdx)
                                {
                                    app.selOdr = (short) keyIdx;
                                    this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                }
                                else
                                {
                                    loop = 1;
                                }
                            }
                            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                            {
                                this.snd_req_sub(app, 14, 1);
                                app.selItm = 0;
                                app.kakin_gatya_flg = 0;
                            }
                            else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (loop != 0))
                            {
                                // Confirm runs three checks in order, and each failure shows a
                                // dialog and leaves genFlg at 0. The weapon count must be below
                                // the carrying limit, draw type 1 needs item 310, and draw type 2
                                // needs at least gatya_price_tbl[selOpt] points. Passing all three
                                // moves to genFlg 1 with selEqu on 1. The Japanese and English
                                // branches differ only in message text.
                                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                if (japan)
                                {
                                    if (this.get_have_wep_num(app) >= this.get_now_wep_have_max(app))
                                    {
                                        app.dialogFlg = 4;
                                        this.dialog(app, "武器が持ちきれません！");
                                    }
                                    else if ((app.kakin_gatya_flg == 1) && (this.get_have_item_num(app, 310, 0) <= 0))
                                    {
                                        app.dialogFlg = 4;
                                        this.dialog(app, "妖精の卵が足りません！");
                                    }
                                    else if ((app.kakin_gatya_flg == 2) && (this.sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[app.selOpt]))
                                    {
                                        app.dialogFlg = 4;
                                        this.dialog(app, "ＧＳＰが足りません！");
                                    }
                                    else
                                    {
                                        app.genFlg = 1;
                                        app.selEqu = 1;
                                    }
                                }
                                else if (this.get_have_wep_num(app) >= this.get_now_wep_have_max(app))
                                {
                                    app.dialogFlg = 4;
                                    this.dialog(app, "You can't carry any more weapons!");
                                }
                                else if ((app.kakin_gatya_flg == 1) && (this.get_have_item_num(app, 310, 0) <= 0))
                                {
                                    app.dialogFlg = 4;
                                    this.dialog(app, "You don't have enough Fairy Eggs!");
                                }
                                else if ((app.kakin_gatya_flg == 2) && (this.sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[app.selOpt]))
                                {
                                    app.dialogFlg = 4;
                                    this.dialog(app, "You don't have enough GSP!");
                                }
                                else
                                {
                                    app.genFlg = 1;
                                    app.selEqu = 1;
                                }
                            }
                            else if (app.kakin_gatya_flg == 2)
                            {
                                // Only draw type 2 lets held keys 0x1 and 0x8 cycle selOdr through
                                // 0 to 3; the direct-pick keys above change it for either type.
                                if ((app.joyCnt & 1L) != 0L)
                                {
                                    this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                    app.selOdr = (short) (app.selOdr - 1);
                                    if (app.selOdr < 0)
                                    {
                                        app.selOdr = 3;
                                    }
                                }
                                else if ((app.joyCnt & 8L) != 0L)
                                {
                                    this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                    app.selOdr = (short) (app.selOdr + 1);
                                    if (app.selOdr >= 4)
                                    {
                                        app.selOdr = 0;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The three bits of 0x1c000 set selEqu and confirm at once, with no
                            // pick-again step.
                            if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0x1c000L) != 0L))
                            {
                                app.selEqu = this.get_sc_key_idx(app.joyTrg & 0x1c000L);
                                loop = 1;
                            }
                            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                            {
                                this.snd_req_sub(app, 14, 1);
                                app.genFlg = 0;
                            }
                            else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (loop != 0))
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                app.genFlg = 0;
                                // selEqu 0 leaves genFlg at 0, back on the row choice. selEqu 2
                                // needs room for 11 more weapons and, for type 2, at least
                                // gatya_10_price_tbl[1] points. Holding 40 weapons with a limit of
                                // 50 fails, because 40 + 11 = 51 > 50. A failure sets idx to 1 and
                                // puts genFlg back to 1, so the count choice stays open.
                                if (app.selEqu >= 1)
                                {
                                    idx = 0;
                                    if (app.selEqu == 2)
                                    {
                                        if ((this.get_have_wep_num(app) + 11) > this.get_now_wep_have_max(app))
                                        {
                                            app.dialogFlg = 4;
                                            idx = 1;
                                            if (japan)
                                            {
                                                this.dialog(app, "武器が持ちきれません！");
                                            }
                                            else
                                            {
                                                this.dialog(app, "You can't carry any more weapons!");
                                            }
                                            app.not_flip_cnt = 1;
                                            app.genFlg = 1;
                                        }
                                        else if ((app.kakin_gatya_flg == 2) && (this.sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[1]))
                                        {
                                            app.dialogFlg = 4;
                                            idx = 1;
                                            if (japan)
                                            {
                                                this.dialog(app, "ＧＳＰが足りません！");
                                            }
                                            else
                                            {
                                                this.dialog(app, "You don't have enough GSP!");
                                            }
                                            app.not_flip_cnt = 1;
                                            app.genFlg = 1;
                                        }
                                    }
                                    // Draw type 1 draws at once: gatya_play's return value goes to
                                    // gatya_rare, it writes selUse through out, and state 5 shows
                                    // the result. Draw type 2 goes to the yes/no step in state 8
                                    // first and notes a series in gatya_renzoku_flg.
                                    if (idx == 0)
                                    {
                                        if (app.kakin_gatya_flg == 1)
                                        {
                                            app.selItm = 5;
                                            app.genCnt = 0;
                                            app.selEqu = 0;
                                            app.gatya_rare = this.gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
                                        }
                                        else
                                        {
                                            app.selItm = 8;
                                            if (app.selEqu == 2)
                                            {
                                                app.gatya_renzoku_flg = 1;
                                            }
                                            app.selEqu = 1;
                                        }
                                    }
                                }
                            }
                            else if ((app.joyCnt & 0x80L) != 0L)
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                app.selEqu = (short) (app.selEqu - 1);
                                if (app.selEqu < 0)
                                {
                                    if (app.kakin_gatya_flg == 1)
                                    {
                                        app.selEqu = 1;
                                    }
                                    else
                                    {
                                        app.selEqu = 2;
                                    }
                                }
                            }
                            else if ((app.joyCnt & 0x40L) != 0L)
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                app.selEqu = (short) (app.selEqu + 1);
                                if (app.kakin_gatya_flg == 1)
                                {
                                    idx = 1;
                                }
                                else
                                {
                                    idx = 2;
                                }
                                if (app.selEqu > idx)
                                {
                                    app.selEqu = 0;
                                }
                            }
                        }
                    }
                    else if (app.selItm == 8)
                    {
                        if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0xc000L) != 0L))
                        {
                            app.selEqu = this.get_sc_key_idx(app.joyTrg & 0xc000L);
                            loop = 1;
                        }
                        idx = 0;
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            this.snd_req_sub(app, 14, 1);
                            idx = 1;
                        }
                        else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (loop != 0))
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            // Yes calls gatya_play and starts state 5 at genCnt 0; any other
                            // answer sets idx to 1 and backs out.
                            if (app.selEqu == 1)
                            {
                                app.selItm = 5;
                                app.genCnt = 0;
                                app.selEqu = 0;
                                app.gatya_rare = this.gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
                            }
                            else
                            {
                                idx = 1;
                            }
                        }
                        else if ((app.joyCnt & 0xc0L) != 0L)
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                            app.selEqu = (short) ((app.selEqu + 1) & 1);
                        }
                        // Backing out returns to the count choice (state 1, genFlg 1) with the
                        // cursor on the count just chosen, 2 if a series was pending and 1
                        // otherwise, then clears the series flag.
                        if (idx != 0)
                        {
                            app.selItm = 1;
                            app.genFlg = 1;
                            app.selEqu = 1;
                            if (app.gatya_renzoku_flg != 0)
                            {
                                app.selEqu = 2;
                            }
                            app.gatya_renzoku_flg = 0;
                        }
                    }
                    else if (app.selItm == 6)
                    {
                        if (app.genCnt > 0)
                        {
                            app.genCnt = (short) (app.genCnt - 1);
                        }
                        else if ((app.joyTrg & 0x4500L) != 0L)
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            app.selSys = 0;
                            app.selItm = 0;
                            app.kakin_gatya_flg = 0;
                            app.genFlg = 0;
                        }
                    }
                    else if (app.selItm == 4)
                    {
                        int pageMax = 6;
                        if (app.selOdr != 0)
                        {
                            pageMax = 3;
                        }
                        // menu_flick_chk is asked first, and page_window_touch_ctrl only when it
                        // returns 0. A positive page result is a 1-based page number: a different
                        // page flicks to it, while the current page only resets the page-touch
                        // state. Flick results 2 and 3 jump to the first and last page.
                        int touchRes = this.menu_flick_chk(app, app.itemIdxSta, pageMax - 1);
                        if (touchRes == 0)
                        {
                            touchRes = this.page_window_touch_ctrl(app, 480, KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, pageMax, app.itemIdxSta);
                            if (touchRes > 0)
                            {
                                if ((touchRes - 1) != app.itemIdxSta)
                                {
                                    this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                    this.menu_flick_set(app, touchRes - 1, app.itemIdxSta, 1, 0);
                                }
                                else
                                {
                                    this.page_window_touch_init(app);
                                }
                            }
                        }
                        else if (touchRes == 2)
                        {
                            this.menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
                        }
                        else if (touchRes == 3)
                        {
                            this.menu_flick_set(app, pageMax - 1, app.itemIdxSta, 1, 1);
                        }
                        if (touchRes == 0)
                        {
                            // Keys and tabs are handled only when no touch result came in. idx
                            // keeps the old tab so that a change can be detected after all keys
                            // were read.
                            idx = app.selOdr;
                            if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0x7c000L) != 0L))
                            {
                                app.selOdr = (short) this.get_sc_key_idx(app.joyTrg & 0x7c000L);
                            }
                            // Going back to state 0 restores selAsk from selSubMnu, so the cursor
                            // sits on the list option again.
                            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                            {
                                this.snd_req_sub(app, 14, 1);
                                app.selItm = 0;
                                app.kakin_gatya_flg = 0;
                                app.selAsk = app.selSubMnu;
                            }
                            else if (((app.joyCnt & 0x80L) != 0L) || ((app.joyTrg & _KEY_DIR_SC_UP) != 0L))
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                if (app.itemIdxSta > 0)
                                {
                                    app.menu_pos_add_x = 0;
                                    app.menu_pos_spd_x = 1f;
                                }
                                else
                                {
                                    this.menu_flick_set(app, pageMax - 1, app.itemIdxSta, 1, 1);
                                }
                            }
                            else if (((app.joyCnt & 0x40L) != 0L) || ((app.joyTrg & _KEY_DIR_SC_DN) != 0L))
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                if (app.itemIdxSta < (pageMax - 1))
                                {
                                    app.menu_pos_add_x = 0;
                                    app.menu_pos_spd_x = -1f;
                                }
                                else
                                {
                                    this.menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
                                }
                            }
                            else if ((app.joyCnt & 1L) != 0L)
                            {
                                app.selOdr = (short) (app.selOdr - 1);
                                if (app.selOdr < 0)
                                {
                                    app.selOdr = 4;
                                }
                            }
                            else if ((app.joyCnt & 8L) != 0L)
                            {
                                app.selOdr = (short) (app.selOdr + 1);
                                if (app.selOdr >= 5)
                                {
                                    app.selOdr = 0;
                                }
                            }
                            // A tab change rebuilds the list. Tabs 1 to 4 use selOpt 1, 2 or 3
                            // from scr_hensu[0x51] (below 1, 1, or 2 and over) and row selOdr - 1;
                            // tab 0 uses selOpt 0 and row 0.
                            if (idx != app.selOdr)
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                if (app.selOdr > 0)
                                {
                                    app.selOpt = 1;
                                    if (app.scr_hensu[0x51] >= 2)
                                    {
                                        app.selOpt = 3;
                                    }
                                    else if (app.scr_hensu[0x51] >= 1)
                                    {
                                        app.selOpt = 2;
                                    }
                                    tblRow = app.selOdr - 1;
                                    // The page is carried between the 6-page and 3-page layouts by
                                    // a shift of 3. Leaving tab 0 maps pages 0 to 3 onto 0 and
                                    // pages 4 and 5 onto 1 and 2. Returning to tab 0 adds 3 to any
                                    // page above 0, so page 2 becomes 5. Moving between tabs 1 to
                                    // 4 keeps the page.
                                    if (idx == 0)
                                    {
                                        if (app.itemIdxSta < 4)
                                        {
                                            app.itemIdxSta = 0;
                                        }
                                        else
                                        {
                                            app.itemIdxSta = (short) (app.itemIdxSta - 3);
                                        }
                                    }
                                }
                                else
                                {
                                    app.selOpt = 0;
                                    tblRow = 0;
                                    if (app.itemIdxSta > 0)
                                    {
                                        app.itemIdxSta = (short) (app.itemIdxSta + 3);
                                    }
                                }
                                // Same range sorting as when option 3 opens the list, now over
                                // gatya_item_tbl[selOpt][tblRow]. The flick and page-touch
                                // controls are reset afterwards because the page count may have
                                // changed.
                                app.have_item_list_max = 0;
                                idx = 0;
                                while (idx < KEY_DIR_2)
                                {
                                    app.shop_price_list[idx] = 0;
                                    idx++;
                                }
                                group = 0;
                                while (group < 4)
                                {
                                    cnt = 0;
                                    idx = 0;
                                    while (idx < gatya_item_tbl[app.selOpt][tblRow].Length)
                                    {
                                        col = 0;
                                        while (col < gatya_item_tbl[app.selOpt][tblRow][idx].Length)
                                        {
                                            if ((((group == 0) && (gatya_item_tbl[app.selOpt][tblRow][idx][col] < itemBounds[group])) || ((group > 0) && ((gatya_item_tbl[app.selOpt][tblRow][idx][col] >= itemBounds[group - 1]) && (gatya_item_tbl[app.selOpt][tblRow][idx][col] < itemBounds[group])))))
                                            {
                                                app.have_item_list[app.have_item_list_max + cnt] = gatya_item_tbl[app.selOpt][tblRow][idx][col];
                                                app.shop_price_list[(group * 4) + idx] = (short) (app.shop_price_list[(group * 4) + idx] + 1);
                                                cnt++;
                                            }
                                            col++;
                                        }
                                        idx++;
                                    }
                                    app.have_item_list_max = (short) ((group + 1) * KEY_DIR_6);
                                    group++;
                                }
                                this.menu_flick_init(app);
                                this.page_window_touch_init(app);
                            }
                        }
                        // menu_flick_ctrl runs on every call in this state, even after a touch,
                        // and may move itemIdxSta through ref. A nonzero result with
                        // menu_flick_jump_idx at 0 or above jumps to that page and sets the jump
                        // back to -1.
                        touchRes = this.menu_flick_ctrl(app, ref app.itemIdxSta, 1);
                        if ((touchRes != 0) && (app.menu_flick_jump_idx >= 0))
                        {
                            app.itemIdxSta = app.menu_flick_jump_idx;
                            app.menu_flick_jump_idx = -1;
                        }
                    }
                    else if (app.selItm == 3)
                    {
                        // State 3 reacts only to the back key, which returns to state 0 with the
                        // draw type cleared.
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            this.snd_req_sub(app, 14, 1);
                            app.selItm = 0;
                            app.kakin_gatya_flg = 0;
                        }
                    }
                    else if (app.selItm == 5)
                    {
                        // State 5 shows results in steps set by genCnt: 0 removes the draw effect
                        // and builds the message, 1 waits and steps through a series, and 2 or
                        // more is the draw-again prompt.
                        if (app.genCnt == 0)
                        {
                            string[,] effectNames;
                            GameObject effectObj;
                            // While req_efe_idx is nonzero an effect is present. A 0x40500 key
                            // removes it by finding and destroying each object named from
                            // effectNames with the "(Clone)" suffix Unity gives instantiated
                            // objects, then clears req_efe_idx. With no effect present, the step
                            // completes at once.
                            if (this.req_efe_idx != 0)
                            {
                                if ((app.joyTrg & 0x40500L) != 0L)
                                {
                                    this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                    this.draw_2d_req_init(app);
                                    // Four rows, one per gatya_rare value, each holding one name,
                                    // so gatya_rare must be 0 to 3 here and GetLength(1) is 1.
                                    effectNames = new string[,] { { "ef333" }, { "ef333" }, { "ef333" }, { "ef333" } };
                                    idx = 0;
                                    while (idx < effectNames.GetLength(1))
                                    {
                                        effectObj = GameObject.Find(effectNames[app.gatya_rare, idx] + "(Clone)");
                                        if (effectObj != null)
                                        {
                                            UnityEngine.Object.Destroy(effectObj);
                                        }
                                        idx++;
                                    }
                                    this.req_efe_idx = 0;
                                    effectObj = null;
                                    app.genCnt = 1;
                                }
                            }
                            else
                            {
                                app.genCnt = 1;
                            }
                            if (app.genCnt == 1)
                            {
                                if (app.gatya_renzoku_flg != 0)
                                {
                                    // For a series the weapon comes from scr_hensu[selUse +
                                    // 0x6a4]. The low byte plus 0x73 gives the code passed to
                                    // get_wep_name_code, and the next byte is the index for
                                    // get_wep_param and get_wep_slot_num. A value of 0x0203 gives
                                    // code 3 + 0x73 = 118 and index 2.
                                    int wepCode = (ushort) ((app.scr_hensu[app.selUse + 0x6a4] & 0xff) + 0x73);
                                    int wepIdx = ((ushort) (app.scr_hensu[app.selUse + 0x6a4] >> 8)) & 0xff;
                                    if (japan)
                                    {
                                        app.code_put_work_str[0] = string.Format("{0}を手に入れました！", this.get_wep_name_code(app, wepCode, this.get_wep_param(app, (sbyte) wepIdx, 1), this.get_wep_slot_num(app, (sbyte) wepIdx), 0));
                                    }
                                    else
                                    {
                                        app.code_put_work_str[0] = string.Format("{0} gained!", this.get_wep_name_code(app, wepCode, this.get_wep_param(app, (sbyte) wepIdx, 1), this.get_wep_slot_num(app, (sbyte) wepIdx), 0));
                                    }
                                }
                                else if (japan)
                                {
                                    // A single draw names its weapon from generate_data[0], [1]
                                    // and [2].
                                    app.code_put_work_str[0] = string.Format("{0}を手に入れました！", this.get_wep_name_code(app, app.generate_data[0], app.generate_data[1], app.generate_data[2], 0));
                                }
                                else
                                {
                                    app.code_put_work_str[0] = string.Format("{0} gained!", this.get_wep_name_code(app, app.generate_data[0], app.generate_data[1], app.generate_data[2], 0));
                                }
                            }
                        }
                        else if (app.genCnt == 1)
                        {
                            // Any 0x4500 key advances. In a series with gatya_renzoku_idx below
                            // 11, the next stored result is loaded from renzoku_wep_rare_save and
                            // renzoku_wep_idx_save, and image 990 + gatya_rare is drawn at 480,
                            // 320 shifted by screen_ofx and screen_ofy. The state then drops back
                            // to genCnt 0, where the effect step runs again, and the index
                            // advances by one.
                            if ((app.joyTrg & 0x4500L) != 0L)
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                idx = 0;
                                if ((app.gatya_renzoku_flg != 0) && (app.gatya_renzoku_idx < 11))
                                {
                                    app.selItm = 5;
                                    app.genFlg = 0;
                                    app.genCnt = 0;
                                    app.selEqu = 0;
                                    app.gatya_rare = app.renzoku_wep_rare_save[app.gatya_renzoku_idx];
                                    app.selUse = app.renzoku_wep_idx_save[app.gatya_renzoku_idx];
                                    this.draw_2d_req_init(app);
                                    this.draw_2d_req(app, 990 + app.gatya_rare, 480 + this.screen_ofx, 320 + this.screen_ofy);
                                    int wepCode = (ushort) ((app.scr_hensu[app.selUse + 0x6a4] & 0xff) + 0x73);
                                    int wepIdx = ((ushort) (app.scr_hensu[app.selUse + 0x6a4] >> 8)) & 0xff;
                                    if (japan)
                                    {
                                        app.code_put_work_str[0] = string.Format("{0}を手に入れました！", this.get_wep_name_code(app, wepCode, this.get_wep_param(app, (sbyte) wepIdx, 1), this.get_wep_slot_num(app, (sbyte) wepIdx), 0));
                                    }
                                    else
                                    {
                                        app.code_put_work_str[0] = string.Format("{0} gained!", this.get_wep_name_code(app, wepCode, this.get_wep_param(app, (sbyte) wepIdx, 1), this.get_wep_slot_num(app, (sbyte) wepIdx), 0));
                                    }
                                    idx = 1;
                                    app.gatya_renzoku_idx = (short) (app.gatya_renzoku_idx + 1);
                                }
                                // When no series result is left and the weapon limit is reached,
                                // state 6 takes over with its 5-call delay. Otherwise the
                                // draw-again prompt opens with the cursor on yes (selPos 1).
                                if (idx == 0)
                                {
                                    if (this.get_have_wep_num(app) >= this.get_now_wep_have_max(app))
                                    {
                                        app.selItm = 6;
                                        app.genFlg = 1;
                                        app.genCnt = 5;
                                        app.sftKeyChg = 3;
                                    }
                                    else
                                    {
                                        app.genCnt = 2;
                                        app.selPos = 1;
                                    }
                                    // A positive gatya_rare_cnt calls twitter_req with 1 after a
                                    // single draw or 2 after a series.
                                    if (app.gatya_rare_cnt > 0)
                                    {
                                        if (app.gatya_renzoku_flg == 0)
                                        {
                                            this.twitter_req(app, 1);
                                        }
                                        else
                                        {
                                            this.twitter_req(app, 2);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Draw-again prompt: the bits of 0xc000 set selPos and confirm, and
                            // held keys 0xc0 flip it. The 0x500 mask contains the back-key bit, so
                            // that key also confirms, and the next test sends it down the no path.
                            if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0xc000L) != 0L))
                            {
                                app.selPos = (short) this.get_sc_key_idx(app.joyTrg & 0xc000L);
                                loop = 1;
                            }
                            if (((app.joyTrg & 0x500L) != 0L) || (loop != 0))
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                if (((app.joyTrg & _KEY_DIR_SOFT1) == 0L) && (app.selPos == 1))
                                {
                                    // Drawing again repeats the first draw's checks. A series
                                    // needs room for 11 weapons and gatya_10_price_tbl[1] points;
                                    // a single draw needs item 310 for type 1 or
                                    // gatya_price_tbl[selOpt] points for type 2. A failed check
                                    // shows a dialog and keeps the prompt open; a passing one
                                    // calls gatya_play and restarts state 5 at genCnt 0.
                                    if (app.gatya_renzoku_flg != 0)
                                    {
                                        if ((this.get_have_wep_num(app) + 11) > this.get_now_wep_have_max(app))
                                        {
                                            if (japan)
                                            {
                                                this.dialog(app, "武器が持ちきれません！");
                                            }
                                            else
                                            {
                                                this.dialog(app, "You can't carry any more weapons!");
                                            }
                                            app.not_flip_cnt = 1;
                                        }
                                        else if ((app.kakin_gatya_flg == 2) && (this.sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[1]))
                                        {
                                            if (japan)
                                            {
                                                this.dialog(app, "ＧＳＰが足りません！");
                                            }
                                            else
                                            {
                                                this.dialog(app, "You don't have enough GSP!");
                                            }
                                            app.not_flip_cnt = 1;
                                        }
                                        else
                                        {
                                            app.selItm = 5;
                                            app.genFlg = 0;
                                            app.genCnt = 0;
                                            app.selEqu = 0;
                                            app.gatya_rare = this.gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
                                        }
                                    }
                                    else if ((app.kakin_gatya_flg == 1) && (this.get_have_item_num(app, 310, 0) <= 0))
                                    {
                                        if (japan)
                                        {
                                            this.dialog(app, "妖精の卵が足りません！");
                                        }
                                        else
                                        {
                                            this.dialog(app, "You don't have enough Fairy Eggs!");
                                        }
                                        app.not_flip_cnt = 1;
                                    }
                                    else if ((app.kakin_gatya_flg == 2) && (this.sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[app.selOpt]))
                                    {
                                        if (japan)
                                        {
                                            this.dialog(app, "ＧＳＰが足りません！");
                                        }
                                        else
                                        {
                                            this.dialog(app, "You don't have enough GSP!");
                                        }
                                        app.not_flip_cnt = 1;
                                    }
                                    else
                                    {
                                        app.selItm = 5;
                                        app.genFlg = 0;
                                        app.genCnt = 0;
                                        app.selEqu = 0;
                                        app.gatya_rare = this.gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
                                    }
                                }
                                else
                                {
                                    // No, or the back key, returns to the draw setup in state 1
                                    // with the series flag cleared.
                                    app.selItm = 1;
                                    app.sftKeyChg = 3;
                                    app.gatya_renzoku_flg = 0;
                                }
                            }
                            else if ((app.joyCnt & 0xc0L) != 0L)
                            {
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                app.selPos = (short) ((app.selPos + 1) & 1);
                            }
                        }
                    }
                }
                else if (app.selGrp == 2)
                {
                    // Section 2 is a yes/no prompt with two direct-pick keys in 0xc000 and the 9
                    // mask to flip. Yes hands over to kakin_menu_save_init with mode 1; no or back
                    // returns to the top list. Section 3 below follows the same pattern with mode
                    // 2.
                    if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0xc000L) != 0L))
                    {
                        keyIdx = this.get_sc_key_idx(app.joyTrg & 0xc000L);
                        if (app.selAsk != keyIdx)
                        {
                            app.selAsk = (short) keyIdx;
                            this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                        }
                        else
                        {
                            loop = 1;
                        }
                    }
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                    {
                        this.snd_req_sub(app, 14, 1);
                        app.selSys = 0;
                        if (japan)
                        {
                            app.menu_title = "ＧＳＰショップ";
                        }
                        else
                        {
                            app.menu_title = "GSP shop";
                        }
                        app.sftKeyChg = 4;
                    }
                    else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (loop != 0))
                    {
                        this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        if (app.selAsk == 0)
                        {
                            this.kakin_menu_save_init(app, 1);
                        }
                        else
                        {
                            app.selSys = 0;
                            app.sftKeyChg = 4;
                            if (japan)
                            {
                                app.menu_title = "ＧＳＰショップ";
                            }
                            else
                            {
                                app.menu_title = "GSP shop";
                            }
                        }
                    }
                    else if ((app.joyTrg & 9L) != 0L)
                    {
                        this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                        app.selAsk = (short) ((app.selAsk + 1) & 1);
                    }
                }
                else if (app.selGrp == 3)
                {
                    if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0xc000L) != 0L))
                    {
                        keyIdx = this.get_sc_key_idx(app.joyTrg & 0xc000L);
                        if (app.selAsk != keyIdx)
                        {
                            app.selAsk = (short) keyIdx;
                            this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                        }
                        else
                        {
                            loop = 1;
                        }
                    }
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                    {
                        this.snd_req_sub(app, 14, 1);
                        app.selSys = 0;
                        app.sftKeyChg = 4;
                        if (japan)
                        {
                            app.menu_title = "ＧＳＰショップ";
                        }
                        else
                        {
                            app.menu_title = "GSP shop";
                        }
                    }
                    else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (loop != 0))
                    {
                        this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        if (app.selAsk == 0)
                        {
                            this.kakin_menu_save_init(app, 2);
                        }
                        else
                        {
                            app.selSys = 0;
                            app.sftKeyChg = 4;
                            if (japan)
                            {
                                app.menu_title = "ＧＳＰショップ";
                            }
                            else
                            {
                                app.menu_title = "GSP shop";
                            }
                        }
                    }
                    else if ((app.joyTrg & 9L) != 0L)
                    {
                        this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                        app.selAsk = (short) ((app.selAsk + 1) & 1);
                    }
                }
                else if (app.selGrp == 4)
                {
                    // Section 4 lives in the web view opened on entry. When web_view_ctrl returns
                    // nonzero, the shop plays sound 14 and returns to the top list.
                    if (this.web_view_ctrl(app) != 0)
                    {
                        this.snd_req_sub(app, 14, 1);
                        app.selSys = 0;
                        app.sftKeyChg = 4;
                        if (japan)
                        {
                            app.menu_title = "ＧＳＰショップ";
                        }
                        else
                        {
                            app.menu_title = "GSP shop";
                        }
                    }
                }
                else if (app.selGrp == 5)
                {
                    // The answers in section 5 depend on how the shop was reached. With title_jump
                    // 0, yes calls kakin_menu_save_init with mode 0. No or back either writes 1
                    // and 0 into scr_hensu[0x114] and [0x115] when [0x115] is 9, as the top-list
                    // exit does, or returns to the top list.
                    if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0xc000L) != 0L))
                    {
                        keyIdx = this.get_sc_key_idx(app.joyTrg & 0xc000L);
                        if (app.selAsk != keyIdx)
                        {
                            app.selAsk = (short) keyIdx;
                            this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                        }
                        else
                        {
                            loop = 1;
                        }
                    }
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                    {
                        this.snd_req_sub(app, 14, 1);
                        if (app.title_jump == 0)
                        {
                            if (app.scr_hensu[0x115] == 9)
                            {
                                app.scr_hensu[0x114] = 1;
                                app.scr_hensu[0x115] = 0;
                            }
                            else
                            {
                                app.selSys = 0;
                                app.sftKeyChg = 4;
                            }
                        }
                        else
                        {
                            // With title_jump set, every answer clears title_jump, restores gamPha
                            // and the music from bk_gamPha and bk_bgm, and clears both soft-key
                            // fields; yes also calls review_jump_set first.
                            app.title_jump = 0;
                            app.gamPha = app.bk_gamPha;
                            this.bgm_req(app, app.bk_bgm);
                            app.selSys = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 0;
                        }
                    }
                    else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (loop != 0))
                    {
                        this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        if (app.selAsk == 0)
                        {
                            if (app.title_jump == 0)
                            {
                                this.kakin_menu_save_init(app, 0);
                            }
                            else
                            {
                                this.review_jump_set(app);
                                app.title_jump = 0;
                                app.gamPha = app.bk_gamPha;
                                this.bgm_req(app, app.bk_bgm);
                                app.selSys = 0;
                                app.sftKeyChg = 0;
                                app.sftKeyChg2 = 0;
                            }
                        }
                        else if (app.title_jump == 0)
                        {
                            if (app.scr_hensu[0x115] == 9)
                            {
                                app.scr_hensu[0x114] = 1;
                                app.scr_hensu[0x115] = 0;
                            }
                            else
                            {
                                app.selSys = 0;
                                app.sftKeyChg = 4;
                            }
                        }
                        else
                        {
                            app.title_jump = 0;
                            app.gamPha = app.bk_gamPha;
                            this.bgm_req(app, app.bk_bgm);
                            app.selSys = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 0;
                        }
                    }
                    else if ((app.joyTrg & 9L) != 0L)
                    {
                        this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                        app.selAsk = (short) ((app.selAsk + 1) & 1);
                    }
                }
            }
        }
    }
}
