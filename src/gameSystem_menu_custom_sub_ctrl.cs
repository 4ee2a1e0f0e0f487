public partial class gameSystem
{
    /// <summary>
    /// Runs the weapon upgrade menu. menu_custom_sub_init either pushes menu_custom_sub_ctrl as the
    /// per-frame handler or, in dismantle mode, jumps straight to the quantity stage.
    /// menu_custom_sub_ctrl is a state machine on app.selOpt: state 0 moves between a slot overview
    /// (show_equ_sel 0) and a paged material list (show_equ_sel 1). Picking a material either sets
    /// up a count drum that previews exp and level gains (selOpt 1 and 2), or rolls a level gain
    /// and asks for confirmation (selOpt 3, 5 or 7). All progress lives in GameLib fields, so each
    /// call handles one frame of input, and any selOpt outside 0, 1, 2, 3, 5 and 7 waits in the
    /// last branch for a key that returns to the list or overview. wep_custom_per_tbl is read as
    /// [row][column][bound], where bound 0 is the highest level gain a roll can give and bound 1
    /// the lowest.
    /// </summary>
    public int[][][] wep_custom_per_tbl;
    /// <summary>
    /// Opens the upgrade menu for the weapon picked in the weapon list (have_item_list[itemIdx]),
    /// starting on the slot overview at the upgrade row. When dismantling (menu_kaji_mode 1) the
    /// list stays up and selOpt 1 opens its confirmation in menu_custom_ctrl instead.
    /// </summary>
    void menu_custom_sub_init(GameLib app)
    {
        // Both paths start from selOpt 0, but the dismantle path returns early with selOpt 1 and
        // selAsk 1, so it neither rebuilds custom_idx_list nor registers a new menu.
        app.selOpt = 0;
        if(app.menu_kaji_mode == 1) {
            app.selOpt = 1;
            app.selAsk = 1;
            return;
        }
        app.show_equ_sel = 0;
        app.selOptSta = 0;
        // The slot list must be built before the handlers run, because the control code indexes
        // custom_idx_list and sel_window_enable_tbl by the slot cursor from its first frame.
        custom_idx_list_set( app );
        add_menu( menu_custom_sub_ctrl, menu_custom_sub_draw, menu_custom_sub_ret );
    }

    void menu_custom_sub_ctrl(GameLib app)
    {
        // Several locals are reused for unrelated values: alert is a flag in the list phase and a
        // level cap in the quantity phase, and move, flg and boost_flg also hold table indices or
        // saved accumulator values further down.
        int idx, idx_sta = 0, flg, key_on_flg = 0, alert = 0;
        int wep_id, wep_param;
        int boost_flg;
        int wep_start = 0;
        int base_lv, exp;
        int move = 0;
        // Row is the current selAsk (0 to 2) and column 1 is used when bit 0x40 is pressed, so one
        // direction steps 0→1→2→0 and the other steps 0→2→1→0.
        int[,] func_tbl2 = new int[,]{{1, 2}, {2, 0}, {0, 1}};

        // selOpt 0 is browsing; any other value is a count, confirmation or result stage handled
        // in the else branch below.
        if(app.selOpt == 0) {
            if(app.show_equ_sel == 0) {
                if(app.dialogFlg == 0) {
                    // Only a fresh touch-key trigger with none of the held bits in 0x4C9 counts.
                    // Indices from 1 upward are shifted by one, so a touch never lands on overview
                    // row 1, matching the skip done for cursor movement below.
                    if((app.joyCnt & 0x4C9) == 0 && (app.joyTrg & 0x7C000) != 0) {			// @v0.0.0
                        idx = get_sc_key_idx( app.joyTrg & 0x7C000 );

                        if(idx >= 1) {
                            idx++;
                        }

                        if( app.selOptSta != idx ) {
                            app.selOptSta = idx;

                            // The selector is re-initialised with custom_idx_max+1 entries so the
                            // keyboard cursor follows the touched row.
                            sel_ctrl_sub_init( app, 2, app.selOptSta, (app.custom_idx_max+1), 2, 1 );
                        }
                        key_on_flg = 1;
                    }

                    if((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_on_flg != 0) {
                        // Overview row 0 maps to slot 0 and rows from 2 up map to slot row-1,
                        // because row 1 is never selectable.
                        app.selEqu = ((app.selOptSta == 0)? app.selOptSta : app.selOptSta-1);

                        snd_req_sub( app, KEY_DIR_SC_DN, 1 );

                        // A slot opens only if its window is enabled; otherwise the dialog below
                        // explains which material is missing.
                        if(app.sel_window_enable_tbl[app.selOptSta]	== 1) {
                            app.show_equ_sel = 1;
                            app.menu_csr = 0;
                            app.menu_idx_start = 0;

                            // The slot's custom_idx_list entry chooses which material list
                            // custom_item_list_set builds: 9999 gives kind 0, 0 gives kind 2, and
                            // anything else gives kind 1.
                            if(app.custom_idx_list[app.selEqu] == 9999) {
                                idx = 0;
                            } else if(app.custom_idx_list[app.selEqu] == 0) {
                                idx = 2;
                            } else {
                                idx = 1;
                            }
                            custom_item_list_set( app, idx );

                            menu_flick_init( app );

                            page_window_touch_init( app );

                            // @v0.0.0 ↓
                            if(chk_wep_lv_max( app, app.have_item_list[app.itemIdx], 1+app.selEqu )) {
                                app.show_equ_sel = 0;
                                alert = 1;
                            }
                            // @v0.0.0 ↑
                        } else {
                            // dialogFlg 2 is set before dialog() so the overview stops reading
                            // input while the message is shown. The text depends on japan and on
                            // whether the slot is nonzero with a nonzero custom_idx_list entry.
                            app.dialogFlg = 2;
                            // @v0.0.0 ↓
                            if( japan != false ) {
                                if(app.selEqu != 0 && app.custom_idx_list[app.selEqu] != 0) {
                                    dialog( app, "解呪の鉱石を持っていません！");
                                } else {
                                    dialog( app, "強化用の材料を持っていません！");
                                }
                            } else {
                                if(app.selEqu != 0 && app.custom_idx_list[app.selEqu] != 0) {
                                    dialog( app, "You don't have a Cursebreaker Spirit!");
                                } else {
                                    dialog( app, "You don't have any materials for upgrading!");
                                }
                            }
                            // @v0.0.0 ↑
                        }
                    } else {
                        // When the cursor lands on row 1 it calls sel_ctrl again so the cursor
                        // passes over that row. The sound in that case plays only if the second
                        // step really moved away from the start row.
                        idx_sta = app.selOptSta;
                        app.selOptSta = sel_ctrl( app, 0 );
                        if( idx_sta != app.selOptSta ) {
                            if(app.selOptSta == 1) {
                                app.selOptSta = sel_ctrl( app, 0 );
                                if( (app.joyTrg & 0x09) != 0 && idx_sta != app.selOptSta ) {
                                    snd_req_sub( app, KEY_DIR_SC_UP, 1 );
                                }
                            } else {
                                snd_req_sub( app, KEY_DIR_SC_UP, 1 );
                            }
                        }
                    }
                }

                if( alert != 0 ) {
                    app.dialogFlg = 2;
                    // @v0.0.0 ↓
                    if( japan != false ) {
                        dialog( app, "これ以上強化できません！" );
                    } else {
                        dialog( app, "This can't be upgraded any more!" );
                    }
                    // @v0.0.0 ↑
                }

            } else {

                // idx becomes the first index of the last page of six. For example, mnuMax 13
                // gives 12, and mnuMax 12 gives 12, which is then pulled back to 6 because that
                // page would be empty.
                idx = app.mnuMax/6*6;
                if(idx == app.mnuMax) {
                    idx -= 6;
                }

                // A flick result of 0 means no flick, so the page buttons get a chance; 2 and 3
                // jump to the first or last page.
                move = menu_flick_chk( app, app.menu_idx_start, idx );

                if(move == 0) {
                    // The page control receives the page count, rounded up ((mnuMax+5)/6, e.g. 13
                    // items give 3 pages), and the current page. A positive return is the tapped
                    // page plus one.
                    move = page_window_touch_ctrl(app, 480, 195, KEY_DIR_14, KEY_DIR_22,  (app.mnuMax + 6 - 1) / 6, app.menu_idx_start/6);
                    if(move > 0) {
                        if((move-1) != (app.menu_idx_start/6)) {
                            snd_req_sub(app, KEY_DIR_SC_DN, 1);

                            menu_flick_set( app, move-1, app.menu_idx_start, 6, 0 );
                        } else {

                            // Tapping the page already shown only resets the touch state, so no
                            // scroll or sound is triggered.
                            page_window_touch_init( app );

                        }
                    }

                } else if(move == 2) {	// ページ先頭

                    menu_flick_set( app, 0, app.menu_idx_start, 6, 1 );

                } else if(move == 3) {	// 最後のページ

                    menu_flick_set( app, idx/6, app.menu_idx_start, 6, 1 );

                }

                if(move == 0) {
                    // A touch row is relative to the page, so menu_idx_start is added. The first
                    // tap on a row moves the cursor there and a second tap on the same row
                    // confirms it.
                    if((app.joyCnt & 0x4C9) == 0 && (app.joyTrg & 0xFC000) != 0) {
                        idx = get_sc_key_idx( app.joyTrg & 0xFC000 ) + app.menu_idx_start;
                        if(app.menu_csr != idx) {
                            snd_req_sub( app, KEY_DIR_SC_UP, 1 );
                            app.menu_csr = idx;
                        }else{
                            key_on_flg = 1;
                        }
                    }
                    if((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_on_flg != 0) {

                        if(app.mnuMax > 0) {
                            snd_req_sub( app, KEY_DIR_SC_DN, 1 );
                            // @v0.0.0 ↓
                            if( app.shop_item_list[app.menu_csr] == 112 ) {
                                app.shop_all_price = 1;
                                app.selOpt = 3;
                                app.selAsk = 1;
                            } else {
                                // @v0.0.0 ↓
						        app.custom_add_exp = 0;
						        app.custom_sub_exp = 0;
						        app.shop_all_price = 1;
						        app.selOpt = 1;
                                app.selAsk = 2;

                                // Item ids from 96 up are decoded as (id-96)/4 and (id-96)%4; for
                                // example, 103 gives 1 and 3. Lower ids take the parameter from
                                // bits 8 to 15 of scr_hensu[1700+id].
                                if(app.have_item_list[app.itemIdx] >= 96) {
                                    wep_param = get_chr_wep_param_no( app, (app.have_item_list[app.itemIdx] - 96)/4, (app.have_item_list[app.itemIdx]-96)%4 );
                                } else {
                                    wep_param = (short)(app.scr_hensu[1700+app.have_item_list[app.itemIdx]]>>8&0xff);
                                }

                                // Slots marked 9999 level by exp, from the weapon's current level
                                // and exp up to 999. Every other slot uses a fixed 100 exp per
                                // level, starts from zero and gets a random level gain.
                                if(app.custom_idx_list[app.selEqu] == 9999) {

                                    app.custom_base_lv = (short)get_wep_param( app, wep_param, 1 );
                                    app.custom_add_lv = 0;
                                    app.custom_base_exp = get_wep_param( app, wep_param, 0 );
                                    exp = get_have_wep_next_exp( app, app.have_item_list[app.itemIdx] );
                                } else {

                                    exp = 100;
                                    app.custom_base_lv = 0;
                                    app.custom_base_exp = 0;

                                    // move and flg are reused as the row and column into
                                    // wep_custom_per_tbl, both taken from the material's
                                    // item_dat_tbl entry.
                                    move = item_dat_tbl[app.shop_item_list[app.menu_csr]][1] - 1;
                                    flg = item_dat_tbl[app.shop_item_list[app.menu_csr]][2];

                                    base_lv = wep_custom_per_tbl[move][flg][0] - wep_custom_per_tbl[move][flg][1];

                                    // The roll covers 0 to (upper-lower) inclusive, so
                                    // custom_add_lv ends between the two bounds. For example,
                                    // bounds 30 and 10 give a roll of 0..20 and a result of
                                    // 10..30.
                                    wep_start = srnd( app ) % (base_lv + 1);
                                    app.custom_add_lv = (short)(wep_start + wep_custom_per_tbl[move][flg][1]);

                                    // @v0.0.0 ↓
                                    if(app.kajiya_flg != 0) {
                                        if(app.shop_item_list[app.menu_csr] != 71 && 
                                            app.shop_item_list[app.menu_csr] != 72 && 
                                            app.shop_item_list[app.menu_csr] != USER_KEY_BUTTON_MAX) {

                                            // With kajiya_flg set, materials other than the three
                                            // excluded ids get 150% of the rolled gain, capped at
                                            // 100. For example, 30 becomes 45 and 80 becomes 120,
                                            // which is clipped to 100.
                                            app.custom_add_lv = (short)(app.custom_add_lv*(150)/100);
                                            if(app.custom_add_lv > 100) {
                                                app.custom_add_lv = 100;
                                            }
                                        }
                                    }
                                    // @v0.0.0 ↑

                                    app.selAsk = 1;
                                    // Slots whose entry is 0 confirm in state 7 and others in
                                    // state 5; both are resolved in the confirmation branch
                                    // further down.
                                    if(app.custom_idx_list[app.selEqu] == 0) {
                                        app.selOpt = 7;		// CUSTOM_PARAM_DRAM用
                                    } else {
                                        app.selOpt = 5;		// ENHANCE_DRAM用
                                    }
                                }
                                
                                // For exp-based slots, the first item's exp is added now. With
                                // kajiya_flg set it is scaled by 140/100, so 50 becomes 70.
                                if(app.custom_idx_list[app.selEqu] == 9999) {
                                    if(app.kajiya_flg == 0) {
                                        app.custom_add_exp += item_dat_tbl[app.shop_item_list[app.menu_csr]][2];
                                    } else {
                                        app.custom_add_exp += ((item_dat_tbl[app.shop_item_list[app.menu_csr]][2])*140/100);
                                    }

                                    // Levels are taken while the pool (base + added − spent)
                                    // covers the next requirement and the total stays below 999.
                                    // For example, base 80 + 50 added against 100 needed spends
                                    // 100, adds a level and fetches the next requirement for the
                                    // raised level.
                                    while(true) {
                                        if(app.custom_base_exp+app.custom_add_exp-app.custom_sub_exp >= exp && app.custom_base_lv+app.custom_add_lv < 999) {

                                            app.custom_sub_exp += exp;
                                            app.custom_add_lv++;
                                            if(app.custom_idx_list[app.selEqu] == 9999) {
                                                exp = get_have_wep_next_exp( app, app.have_item_list[app.itemIdx], app.custom_add_lv );
                                            }

                                        } else {
                                            break;
                                        }
                                    }

                                    // The drum maximum starts as the number of this material held,
                                    // then drops to 1 if a single item already reaches level 999.
                                    app.shop_price_list[0] = (short)get_have_item_num(app, app.shop_item_list[app.menu_csr], 0);	// 所持金
                                    if(app.custom_base_lv+app.custom_add_lv >= 999) {
                                        app.shop_price_list[0] = 1;
                                    } else {
                                        // The one-item preview is saved in idx, flg and boost_flg
                                        // so the simulation below can run ahead and then put it
                                        // back.
                                        idx = app.custom_add_lv;
                                        flg = app.custom_add_exp;
                                        boost_flg = app.custom_sub_exp;
                                        exp = get_have_wep_next_exp( app, app.have_item_list[app.itemIdx], app.custom_add_lv );

                                        while(true) {
                                            // The simulation keeps adding one more item while more
                                            // are held than counted and the total level is still
                                            // below 999. The count it ends on becomes the drum
                                            // maximum, so the player cannot pick items that would
                                            // be wasted past 999.
                                            if(get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) > app.shop_all_price && app.custom_base_lv+app.custom_add_lv < 999) {
                                                app.shop_all_price++;

                                                if(app.kajiya_flg == 0) {
                                                    app.custom_add_exp += item_dat_tbl[app.shop_item_list[app.menu_csr]][2];
                                                } else {
                                                    app.custom_add_exp += ((item_dat_tbl[app.shop_item_list[app.menu_csr]][2])*140/100);
                                                }

                                                while(true) {
                                                    if(app.custom_base_exp+app.custom_add_exp-app.custom_sub_exp >= exp && app.custom_base_lv+app.custom_add_lv < 999) {
                                                        app.custom_sub_exp += exp;
                                                        app.custom_add_lv++;
                                                        exp = get_have_wep_next_exp( app, app.have_item_list[app.itemIdx], app.custom_add_lv );
                                                    } else {
                                                        break;
                                                    }
                                                }
                                            } else {
                                                break;
                                            }
                                        }
                                        app.shop_price_list[0] = app.shop_all_price;

                                        // The preview is returned to the one-item state that the
                                        // drum starts on.
                                        app.shop_all_price = 1;
                                        app.custom_add_lv = (short)idx;
                                        app.custom_add_exp = flg;
                                        app.custom_sub_exp = boost_flg;
                                    }

                                    app.itemIdxStaBk = 0;

                                    // The drum values are 1..max, so drum index n stands for n+1
                                    // items.
                                    for(idx = 0;idx < app.shop_price_list[0]; idx++) {
                                        app.shop_buy_num_list[idx] = (short)(idx+1);
                                    }

                                    dram_roll_init( 2, 1, 300, 262, app.shop_buy_num_list, null, null, 300, 60, app.shop_price_list[0], 5, -2, 2 );
                                }
                                // @v0.0.0 ↑
                            }
                            // @v0.00 ↑
                        } else {
                            item_csr_ctrl3( app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
                        }
                    } else {
                        item_csr_ctrl3( app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
                    }
                }

                idx = app.menu_idx_start;
                move = menu_flick_ctrl( app, ref app.menu_idx_start, 6 );
                if(move != 0) {
                    if(app.menu_flick_jump_idx >= 0) {//MENU_FLICK_JUMP_IDX
                        app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;//MENU_FLICK_JUMP_IDX
                        if(app.menu_flick_jump_csr	>= 0) {//MENU_FLICK_JUMP_CSR
                            app.menu_csr = app.menu_flick_jump_csr;//MENU_FLICK_JUMP_CSR
                        }
                        app.menu_flick_jump_idx = -1;//MENU_FLICK_JUMP_IDX
                        app.menu_flick_jump_csr = -1;//MENU_FLICK_JUMP_CSR
                    } else {
                        app.menu_csr += (app.menu_idx_start-idx);
                    }
                    if(app.menu_csr >= app.mnuMax) {
                        app.menu_csr = app.mnuMax-1;
                    }
                }

                // @v0.0.0 ↑
            }
        } else {
            if(app.selOpt == 1 || app.selOpt == 2) {			// 数量選択
                // In state 1 a tapped row becomes selAsk; in touch_mode a tap confirms at once,
                // otherwise only a repeat tap does. In state 2 any tap sets genCnt and confirms.
                if((app.joyCnt & 0x4C9) == 0) {
                    if(app.selOpt == 1) {
                        if((app.joyTrg & 0xC000) != 0) {
                            idx = get_sc_key_idx( app.joyTrg & 0xC000 );
                            if(app.selAsk != idx) {
                                app.selAsk = idx;
                                if(touch_mode == 0) {	// @v0.0.0
                                    snd_req_sub( app, KEY_DIR_SC_UP, 1 );
                                } else {
                                    key_on_flg = 1;
                                }
                            } else {
                                key_on_flg = 1;
                            }
                        }
                    } else {
                        if((app.joyTrg & 0xC000) != 0) {
                            idx = get_sc_key_idx( app.joyTrg & 0xC000 );
                            if(app.genCnt != idx) {
                                app.genCnt = idx;
                                key_on_flg = 1;
                            } else {
                                key_on_flg = 1;
                            }
                        }
                    }
                }

                // In state 1 the 0xC0 keys only cycle selAsk through func_tbl2; the count and exp
                // update below waits for a later frame.
                if((app.joyTrg & 0xC0) != 0 && app.selOpt == 1) {
                    snd_req_sub( app, KEY_DIR_SC_UP, 1 );
                    idx = 0;
                    if((app.joyTrg & 0x40) != 0) {
                        idx = 1;
                    }
                    app.selAsk = func_tbl2[app.selAsk, idx];
                } else {
                    flg = 0;
                    if(app.selOpt == 1) {
                        if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
                            flg = 1;
                        }
                        // The drum receives held input only while selAsk is 2, and the chosen drum
                        // entry gives the wanted item count in idx.
                        app.selUse = dram_item_list_ctrl( app, 2, app.selAsk==2? app.joyCnt : 0 );
                        idx = app.shop_buy_num_list[app.selUse];					// 個数
                    } else {
                        idx = app.shop_buy_num_list[app.selUse];					// 個数
                    }

                    // alert becomes the level cap used when adding items: 100 for fixed-step slots
                    // and 999 for 9999 slots, whose exp requirement is taken at the current
                    // previewed level.
                    alert = 100;				// 最大Lv
                    exp = 100;					// 次のLvまで
                    if(app.custom_idx_list[app.selEqu] == 9999) {
                        alert = 999;				// 最大Lv
                        exp = get_have_wep_next_exp( app, app.have_item_list[app.itemIdx], app.custom_add_lv );
                    }

                    // Selection and the exp update run only while drag_button_stat_chk(2) returns
                    // 0.
                    if(drag_button_stat_chk(2) == 0) {			// @v0.0.0
                        if(app.selOpt == 1) {
                            if((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_on_flg == 1) {
                                snd_req_sub( app, KEY_DIR_SC_DN, 1 );
                                if(flg == 0 && key_on_flg == 0) {
                                    app.selAsk = 2;
                                }
                                // selAsk 1 or 2 goes to the OK/CANCEL step with CANCEL
                                // preselected; selAsk 0 returns to the material list.
                                if(app.selAsk >= 1) {
                                    app.selOpt = 2;		// 選択：OK／CANCEL
                                    app.genCnt = 1;		// CANCEL
                                    // With selAsk 1 the drum jumps to its last entry and idx is
                                    // set to the maximum, so the preview below moves to the
                                    // maximum count in this same frame. For example, a maximum of
                                    // 7 sets selUse 6, whose drum value is 7.
                                    if(app.selAsk == 1) {
                                        idx = app.shop_price_list[0];								// 所持数
                                        app.selUse = app.shop_price_list[0]-1;									// 選択：個数（単位を初期化）
                                    }
                                } else {
                                    app.selOpt = 0;		// 選択：デフォルト値
                                }
                            }
                        } else if(app.selOpt == 2) {
                            if((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_on_flg == 1) {
                                snd_req_sub( app, KEY_DIR_SC_DN, 1 );

                                // On OK with kajiya_flg set, the price (kyoka_price_tbl entry ×
                                // count) is compared through sint_cmp with the value at scr_hensu
                                // index 308; a negative result leads to state 10 rather than 9.
                                if(app.genCnt != 0) {
                                    // @v0.00 ↓
                                    if(app.kajiya_flg != 0 && sint_cmp(app, app.scr_hensu, 308, kyoka_price_tbl[app.shop_item_list[app.menu_csr]-KEY_DIR_MENU]*app.shop_buy_num_list[app.selUse]) < 0) {
                                        app.selOpt = 10;		// 選択：所持金が足りない場合
                                    } else {
                                        app.selOpt = 9;		// 選択：OK
                                    }
                                    // @v0.00 ↑
                                } else {
                                    app.selOpt = 1;		// 選択：デフォルト値[数量選択に戻る]
                                }
                            } else if((app.joyCnt & 0xC0) != 0) {
                                snd_req_sub( app, KEY_DIR_SC_UP, 1 );
                                // The 0xC0 keys flip genCnt between 0 and 1.
                                app.genCnt =  ((app.genCnt+1)&1);
                            }
                        }

                        // The preview is moved toward the drum count one item at a time. It stops
                        // early when no more items are held or the level cap in alert is reached,
                        // so shop_all_price can end below the drum value.
                        if(idx > app.shop_all_price) {
                            flg = idx - app.shop_all_price;

                            // 表示金額の更新 @v0.00
                            for(idx = 0;idx < flg; idx++) {
                                if(get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) > app.shop_all_price && app.custom_base_lv+app.custom_add_lv < alert) {
                                    app.shop_all_price++;

                                    if(app.kajiya_flg == 0) {
                                        app.custom_add_exp += item_dat_tbl[app.shop_item_list[app.menu_csr]][2];
                                    } else {
                                        app.custom_add_exp += ((item_dat_tbl[app.shop_item_list[app.menu_csr]][2])*140/100);
                                    }

                                    while(true) {
                                        if(app.custom_base_exp+app.custom_add_exp-app.custom_sub_exp >= exp && app.custom_base_lv+app.custom_add_lv < 999) {

                                            app.custom_sub_exp += exp;
                                            app.custom_add_lv++;
                                            if(app.custom_idx_list[app.selEqu] == 9999) {
                                                exp = get_have_wep_next_exp( app, app.have_item_list[app.itemIdx], app.custom_add_lv );
                                            }

                                        } else {
                                            break;
                                        }
                                    }
                                } else {
                                    break;
                                }
                            }
                        } else if(idx < app.shop_all_price) {
                            // Removing items never goes below a count of 1. Each removed item's
                            // exp is taken back, then levels are undone while spent exp exceeds
                            // the pool.
                            flg = app.shop_all_price - idx;
                            for(idx = 0;idx < flg; idx++) {
                                if(app.shop_all_price > 1) {

                                    app.shop_all_price--;
                                    if(app.kajiya_flg == 0) {
                                        app.custom_add_exp -= item_dat_tbl[app.shop_item_list[app.menu_csr]][2];
                                    } else {
                                        app.custom_add_exp -= ((item_dat_tbl[app.shop_item_list[app.menu_csr]][2])*140/100);
                                    }

                                    while(true) {
                                        // For 9999 slots the requirement is fetched for the
                                        // already lowered level before it is refunded, so the
                                        // amount refunded is the amount spent on that level.
                                        if(app.custom_sub_exp > app.custom_base_exp+app.custom_add_exp) {
                                            app.custom_add_lv--;
                                            if(app.custom_idx_list[app.selEqu] == 9999) {
                                                exp = get_have_wep_next_exp( app, app.have_item_list[app.itemIdx], app.custom_add_lv );
                                            }
                                            app.custom_sub_exp -= exp;
                                        } else {
                                            break;
                                        }
                                    }

                                } else {
                                    break;
                                }
                            }
                        }

                        // State 9 applies the upgrade in the same frame; afterwards it falls to
                        // the last branch and waits there for a key to return.
                        if(app.selOpt == 9) {
                            custom_end( app, 0 );
                        }
                    }
                }

            } else if(app.selOpt == 3 || app.selOpt == 5 || app.selOpt == 7) {		// OKを選択した場合の強化・取引・解呪確認用
                if((app.joyCnt & 0x4C9) == 0 && (app.joyTrg & 0xC000) != 0) {
                    idx = get_sc_key_idx( app.joyTrg & 0xC000 );
                    if(app.selAsk != idx) {
                        app.selAsk = idx;
                        if(touch_mode == 0) {	// @v0.0.0
                            snd_req_sub( app, KEY_DIR_SC_UP, 1 );
                        } else {
                            key_on_flg = 1;
                        }
                    } else {
                        key_on_flg = 1;
                    }
                }
                if((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_on_flg == 1) {
                    snd_req_sub( app, KEY_DIR_SC_DN, 1 );

                    // The weapon id and parameter are decoded as in the list phase; for lower ids,
                    // the low byte of scr_hensu[1700+id] plus 115 gives the id.
                    if(app.have_item_list[app.itemIdx] >= 96) {
                        wep_id = get_chr_wep_item_no( app, (app.have_item_list[app.itemIdx]-96)/4, (app.have_item_list[app.itemIdx]-96)%4 );
                        wep_param = get_chr_wep_param_no( app, (app.have_item_list[app.itemIdx]-96)/4, (app.have_item_list[app.itemIdx]-96)%4 );
                    } else {
                        wep_id = (short)(app.scr_hensu[1700+app.have_item_list[app.itemIdx]]&0xFF)+115;	// 武器
                        wep_param = (short)(app.scr_hensu[1700+app.have_item_list[app.itemIdx]]>>8&0xff);	// 武器
                    }

                    flg = 0;
                    // With kajiya_flg set, a yes answer in states 5 and 7 is checked against
                    // custom_price_get, except for state 7 with one of the three excluded
                    // materials. A shortfall adds 8 to selOpt (5 to 13, 7 to 15) and flg skips the
                    // apply step.
                    if(app.selAsk != 0 && app.kajiya_flg != 0 && app.selOpt != 3) {	// 強化(所持金不足)

                        // @v0.0.0 ↓
                        if(app.selOpt != 7 || (app.shop_item_list[app.menu_csr] != 71 && app.shop_item_list[app.menu_csr] != 72 && app.shop_item_list[app.menu_csr] != USER_KEY_BUTTON_MAX)) {
                            if(sint_cmp(app, app.scr_hensu, 308, custom_price_get(app, 0, wep_id, wep_param)) < 0) {
                                app.selOpt += 8;		// ゼニー不足へ移行
                                flg = 1;
                            }
                        }
                        // @v0.0.0 ↑
                    }

                    if(flg == 0) {
                        // A yes answer moves to a result state (3 to 4, 7 to 8, 5 to 6) and calls
                        // custom_end, with argument 1 only for state 3. A no answer returns to the
                        // list.
                        if(app.selOpt == 3) {
                            if(app.selAsk != 0) {
                                app.selOpt = 4;
                                custom_end( app, 1 );
                            } else {
                                app.selOpt = 0;
                            }
                        } else if(app.selOpt == 7) {
                            if(app.selAsk != 0) {
                                app.selOpt = 8;
                                custom_end( app, 0 );
                            } else {
                                app.selOpt = 0;
                            }
                        } else {
                            if(app.selAsk != 0) {
                                app.selOpt = 6;
                                custom_end( app, 0 );
                            } else {
                                app.selOpt = 0;
                            }
                        }
                    }
                } else if((app.joyCnt & 0xC0) != 0) {
                    snd_req_sub( app, KEY_DIR_SC_UP, 1 );
                    // The 0xC0 keys flip selAsk between 0 and 1.
                    app.selAsk =  ((app.selAsk+1)&1);
                }
            } else {															// 中断
                // Result and shortage states wait for a 0x4400 key. State 10 returns to the count
                // drum, other states from 10 up return to the list, and lower states return to the
                // list or overview.
                if((app.joyTrg & 0x4400) != 0) {		// @v0.0.0
                    snd_req_sub( app, KEY_DIR_SC_DN, 1 );
                    if(app.selOpt >= 10) {
                        if(app.selOpt == 10) {
                            app.selOpt = 1;		// 選択：数量選択へ
                        } else {
                            app.selOpt = 0;		// 選択：終了へ
                        }
                    } else {
                        app.selOpt = 0;
                        app.selItm = 0;
                        // After an upgrade, slot 0 stays on its list unless the list is empty or
                        // the weapon has reached its limit; other slots always return to the
                        // overview. custom_idx_list is rebuilt because the upgrade may have
                        // changed what each slot offers.
                        if(app.selEqu == 0) {
                            if(app.mnuMax == 0 || chk_wep_lv_max( app, app.have_item_list[app.itemIdx], 1 )) {
                                app.show_equ_sel = 0;
                                custom_idx_list_set( app );
                            }
                        } else {
                            app.show_equ_sel = 0;
                            custom_idx_list_set( app );
                        }
                    }
                }
            }
        }
    }
}
