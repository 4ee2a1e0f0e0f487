/*
 * Handles one step of shop-screen input: a six-per-page item list, a quantity roll, a yes/no
 * confirmation, and a commit that moves items and currency. Two helpers page a menu, and one
 * splits %-marked text. select_shop_item is a state machine driven by app.shop_sel_flg: 0 browses
 * the list, 1 to 10 pick a quantity on the roll, 11 to 20 ask for confirmation (roll state plus
 * 10), and 21 and above show a result until dismissed back to 0. app.shop_mode picks the balance
 * and direction: modes 0, 4 and 8 buy from three different balances, and mode 1 sells. All state
 * lives on app, and shop_item_list, shop_price_list and shop_buy_num_list are parallel arrays
 * indexed by list entry.
 */
using System.Text;
using UnityEngine;

public partial class gameSystem {

    /// <summary>
    /// Splits msg into two copies. ret_msg keeps only the text outside %...% spans. ret_msg2 keeps
    /// everything except each closing '%'. Example: "ab%cd%e" gives ret_msg "abe" and ret_msg2
    /// "ab%cde". If a '%' is never closed, the rest of msg goes to ret_msg2 only.
    /// </summary>
    private void del_com_str(GameLib app, System.Text.StringBuilder ret_msg, System.Text.StringBuilder ret_msg2, string msg) {
        int i;
        int msg_len = msg.Length;
        for (i = 0; i < msg_len; i++) {
            if (msg[i] == '%') {
                ret_msg2.Append(msg.Substring(i, 1));
                // Steps past the opening '%', which was already copied to ret_msg2.
                i++;
                while (i < msg_len) {
                    if (msg[i] == '%') {
                        // The closing '%' is not copied, and the outer loop's i++ then steps past
                        // it.
                        break;
                    } else {
                        ret_msg2.Append(msg.Substring(i, 1));
                    }
                    i++;
                }
            } else {
                ret_msg.Append(msg.Substring(i, 1));
                ret_msg2.Append(msg.Substring(i, 1));
            }
        }
    }

    /// <summary>
    /// Reads app.joyTrg (keys that fired this call) and app.joyCnt, and moves app.shop_sel_flg
    /// between list, roll, confirmation and result states. Touch presses set tap_ok to 1, or to 10
    /// for the group keys, so the confirm paths below treat a second tap on the same target like
    /// the 0x400 key. Nothing runs while app.dialogFlg is non-zero.
    /// </summary>
    private void select_shop_item(GameLib app, int mode) {
        int i;
        int j = 0;
        int buy_num = 0;
        int itm_id = 0;
        int opt_rare = 0;
        int tap_ok = 0;
        int m = 0;
        // Page-indicator width and x offset passed to page_window_touch_ctrl. The item-sale layout
        // (mode 1 with shop_sell_type non-zero) uses narrower values.
        int pg_width = 28;
        int pg_ofx = 36;
        // Three-way ring for app.selMnu in the roll state. Row is the current choice; column 0 is
        // taken on joyTrg bit 0x80 and column 1 on bit 0x40. From 0 they lead to 2 and 1, from 1
        // to 0 and 2, and from 2 to 1 and 0, so both keys cycle through all three.
        int[,] sel_ring = new int[,] { { 2, 1 }, { 0, 2 }, { 1, 0 } };
        if ((app.shop_mode == 1) && (app.shop_sell_type != 0)) {
            pg_width = 21;
            pg_ofx = 26;
        }
        // Bit 0x1000 of cptDrw is set on every call and cleared only when the shop is left from
        // the list state (the cancel path below).
        app.cptDrw |= 0x1000;
        if (app.dialogFlg == 0) {
            // Touch keys are read only when none of the 0x4c9 bits are held in joyCnt, and the
            // list keys also wait until app.menu_pos_spd_x is 0.
            if ((app.joyCnt & 0x4c9L) == 0L) {
                if ((app.shop_sel_flg == 0) && (app.menu_pos_spd_x == 0)) {
                    // Both branches set tap_ok to 10, so tapping either group key runs that group's
                    // action at once.
                    if ((app.shop_mode == 1) && ((app.shop_sell_type == 0) && ((app.joyTrg & 50331648L) != 0L))) {
                        m = get_sc_key_idx(app.joyTrg & 50331648L) - 10;
                        if (app.selGrp != m) {
                            app.selGrp = m;
                            tap_ok = 10;
                        } else {
                            tap_ok = 10;
                        }
                    }
                } else if (app.shop_sel_flg < 11) {
                    // In the roll state the two touch keys map to selMnu 0 or 2. With touch_mode 0
                    // a new choice only moves the selection. Otherwise it also confirms at once,
                    // as does tapping the choice already selected.
                    if ((app.joyTrg & 49152L) != 0L) {
                        m = get_sc_key_idx(app.joyTrg & 49152L);
                        if (app.selMnu != (m * 2)) {
                            app.selMnu = m * 2;
                            sel_ctrl_init(app, 1, app.selMnu, 2);
                            if (this.touch_mode == 0) {
                                snd_req_sub(app, 12, 1);
                            } else {
                                tap_ok = 1;
                            }
                        } else {
                            tap_ok = 1;
                        }
                    }
                } else if ((app.shop_sel_flg < 21) && ((app.joyTrg & 49152L) != 0L)) {
                    // In the confirmation state the same two keys pick the answer directly and
                    // confirm it.
                    app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
                    tap_ok = 1;
                }
            }
            // The 256 bit in joyTrg backs out one level, after a sound. This is ignored while the
            // list is still sliding.
            if (((app.joyTrg & 256L) != 0L) && (app.menu_pos_spd_x == 0)) {
                snd_req_sub(app, 14, 1);
                if (app.shop_sel_flg < 21) {
                    // Leaving the shop from the list. Which scr_hensu and flag values are written
                    // depends on shop_mode and on scr_hensu[0x114]. All paths then request a map
                    // redraw and clear the 0x1000 draw bit set at entry.
                    if (app.shop_sel_flg == 0) {
                        if (app.shop_mode == 8) {
                            app.selItm = 1;
                            app.sftKeyChg = 3;
                            if (app.kakin_shop_flg != 0) {
                                app.selMnu = 9;
                            }
                        } else if (app.scr_hensu[0x114] == 3) {
                            app.scr_hensu[0x12d] = 0;
                            app.scr_hensu[0x114] = 1;
                            app.not_flip_cnt = 1;
                        } else if (((((app.shop_mode == 4) || (app.shop_mode == 5)) || ((app.shop_mode == 6) || (app.shop_mode == 7))) || (app.shop_mode == 3)) || (app.shop_mode == 2)) {
                            app.scr_hensu[3] = 0x20;
                            app.scr_hensu[0] = 1;
                            app.not_flip_cnt = 3;
                        } else {
                            app.scr_hensu[3] = 0x19;
                            app.scr_hensu[0] = 1;
                            app.not_flip_cnt = 3;
                            app.shop_sel_wait = 3;
                            app.scr_flg[26] = 0;
                            if (app.shop_mode == 1) {
                                app.scr_flg[26] = 1;
                            }
                        }
                        app.map_rewrite_flg = 1;
                        // -4097 is ~0x1000.
                        app.cptDrw &= -4097;
                    } else if (!((app.shop_mode == 1) && (app.shop_sell_type == 0)) && (app.shop_sel_flg >= 11)) {
                        app.shop_sel_flg -= 10;
                        app.not_flip_cnt = 1;
                    } else {
                        // From the roll state, or from the weapon-sale confirmation, back to the
                        // list. Outside the weapon sale the pending count and total of the current
                        // entry are dropped. In the weapon sale, marks are kept and only group
                        // mode is left, and only when sys_save[31] is 0.
                        app.shop_sel_flg = 0;
                        if (!((app.shop_mode == 1) && (app.shop_sell_type == 0))) {
                            app.shop_buy_num_list[app.menu_csr] = 0;
                            app.shop_all_price = 0;
                        } else if ((app.selOdr != 0) && (app.sys_save[31] == 0)) {
                            app.selOdr = 0;
                        }
                        app.not_flip_cnt = 1;
                    }
                } else {
                    // Any result state (21 and up) returns straight to the list.
                    app.shop_sel_flg = 0;
                }
            } else {
                // Items per roll step. It is 1 except in mode 8, where column 3 of kakin_item_para
                // gives the bundle size and column 4 gives the holding cap used below.
                int bundle = 1;
                int num9;
                if (app.shop_mode == 8) {
                    bundle = kakin_item_para[app.menu_csr, 3];
                }
                if (app.shop_sel_flg != 0) {
                    if (app.shop_sel_flg < 21) {
                        if (app.shop_sel_flg < 11) {
                            num9 = 0;
                            if ((app.joyTrg & 0x400L) != 0L) {
                                num9 = 1;
                            }
                            // The roll shows the values stored in have_item_list, so itemIdx
                            // indexes that array. joyCnt is passed only while selMnu is 1, so the
                            // roll moves only when that choice is selected.
                            app.itemIdx = dram_item_list_ctrl(app, 2, (app.selMnu != 1) ? 0L : app.joyCnt);
                            if (app.shop_mode == 8) {
                                // In mode 8 the roll holds multiples of the bundle size bundle, so
                                // the charge is the unit price times the number of bundles.
                                // Example: bundle = 5 and 15 chosen gives 3 times the price.
                                app.shop_buy_num_list[app.menu_csr] = app.have_item_list[app.itemIdx];
                                app.shop_all_price = app.shop_price_list[app.menu_csr] * (app.have_item_list[app.itemIdx] / bundle);
                            } else {
                                // Example: price 120 and 3 on the roll gives a total of 360.
                                app.shop_buy_num_list[app.menu_csr] = app.have_item_list[app.itemIdx];
                                app.shop_all_price = app.shop_price_list[app.menu_csr] * app.have_item_list[app.itemIdx];
                            }
                            // On confirm, selMnu 0 cancels and clears this entry's count and
                            // total. Any other choice moves to confirmation with selAsk reset to
                            // 0, which defaults the answer to the non-committing side.
                            if (((app.joyTrg & 0x400L) != 0L) || (tap_ok != 0)) {
                                snd_req_sub(app, 13, 1);
                                if ((num9 == 0) && (tap_ok == 0)) {
                                    app.selMnu = 1;
                                }
                                if (app.selMnu == 0) {
                                    app.shop_buy_num_list[app.menu_csr] = 0;
                                    app.shop_all_price = 0;
                                    app.shop_sel_flg = 0;
                                } else {
                                    app.shop_sel_flg += 10;
                                    app.selAsk = 0;
                                }
                            } else {
                                // A sound plays only when the ring actually changed selMnu.
                                i = app.selMnu;
                                num9 = -1;
                                if ((app.joyTrg & 0x80L) != 0L) {
                                    num9 = 0;
                                } else if ((app.joyTrg & 0x40L) != 0L) {
                                    num9 = 1;
                                }
                                if (num9 >= 0) {
                                    app.selMnu = sel_ring[app.selMnu, num9];
                                }
                                if (i != app.selMnu) {
                                    snd_req_sub(app, 12, 1);
                                }
                            }
                        } else if (((app.joyTrg & 0x400L) != 0L) || (tap_ok != 0)) {
                            // A negative selAsk ignores the confirm.
                            if (app.selAsk >= 0) {
                                snd_req_sub(app, 13, 1);
                                if (app.selAsk == 1) {
                                    int itm_no = 0;
                                    int chk_cnt = 0;
                                    // Buying modes make the total negative, so the same add calls
                                    // below take currency away. Selling totals stay positive and
                                    // add it.
                                    if (((app.shop_mode == 0) || (app.shop_mode == 4)) || (app.shop_mode == 8)) {
                                        app.shop_all_price *= -1;
                                    }
                                    // Commits every entry with a positive count, not only the one
                                    // under the cursor. This lets the weapon sale apply all of its
                                    // marks at once. Each count is cleared afterwards.
                                    for (i = 0; i < app.mnuMax; i++) {
                                        if (app.shop_buy_num_list[i] <= 0) {
                                            continue;
                                        }
                                        if ((((app.shop_mode == 0) || (app.shop_mode == 4)) || (app.shop_mode == 6)) || (app.shop_mode == 8)) {
                                            itm_no = app.shop_item_list[i];
                                            short buy_cnt = app.shop_buy_num_list[i];
                                            // item_chk receives the count through
                                            // app.item_chk_cnt, so that field is set right before
                                            // each call.
                                            chk_cnt = app.item_chk_cnt = buy_cnt;
                                            // Bit 0 of item_dat_tbl[id][0] marks an entry this
                                            // method counts as a weapon. Weapon ids start at 0x73,
                                            // so that offset indexes wep_fast_skill_tbl.
                                            if ((this.item_dat_tbl[app.shop_item_list[i]][0] & 1) != 0) {
                                                app.wep_set_skill = gameSystem.wep_fast_skill_tbl[app.shop_item_list[i] - 0x73];
                                            }
                                            item_chk(app, app.shop_item_list[i], 1);
                                        } else if (((app.shop_mode == 1) || (app.shop_mode == 5)) || (app.shop_mode == 7)) {
                                            if ((app.shop_mode == 1) && (app.shop_sell_type == 0)) {
                                                // The weapon sale passes the weapon slot index held
                                                // in have_item_list rather than an item id. After
                                                // the loop it makes one more call with -1 and 1,
                                                // before the list is rebuilt.
                                                del_have_wep_item_list(app, app.have_item_list[i], 0);
                                            } else {
                                                app.item_chk_cnt = app.shop_buy_num_list[i];
                                                item_chk(app, app.shop_item_list[i], 0);
                                            }
                                        }
                                        app.shop_buy_num_list[i] = 0;
                                    }
                                    // Modes 5 and 7 change no balance here. Modes 4 and 6 use
                                    // scr_hensu[0xff]. Mode 8 uses kakin_hensu, and the rest use
                                    // gold.
                                    if (((app.shop_mode != 4) && (app.shop_mode != 5)) && ((app.shop_mode != 6) && (app.shop_mode != 7))) {
                                        if (app.shop_mode == 8) {
                                            sint_add(app, app.kakin_hensu, 0, app.shop_all_price);
                                            // itm_no and chk_cnt hold the id and count of the last
                                            // entry processed by the loop, or 0 if none was.
                                            analytics_item_req(itm_no, chk_cnt, bundle);
                                        } else {
                                            hen_gold_add(app, app.shop_all_price);
                                        }
                                    } else if ((app.shop_mode == 4) || (app.shop_mode == 6)) {
                                        app.scr_hensu[0xff] += (short) app.shop_all_price;
                                        // Only spending (a negative total) adds to the running
                                        // amount at scr_hensu index 0x3ef. That amount is capped
                                        // at 0x5f5e0ff, which is 99,999,999.
                                        if (app.shop_all_price < 0) {
                                            sint_add(app, app.scr_hensu, 0x3ef, app.shop_all_price * -1);
                                            if (sint_get(app, app.scr_hensu, 0x3ef) > 0x5f5e0ff) {
                                                sint_set(app, app.scr_hensu, 0x3ef, 0x5f5e0ff);
                                            }
                                        }
                                    }
                                    // Only modes 0, 1, 4 and 8 move to a new state here. Other
                                    // modes keep their current shop_sel_flg.
                                    app.shop_all_price = 0;
                                    if (app.shop_mode == 0) {
                                        app.shop_sel_flg = 21;
                                    } else if (app.shop_mode == 1) {
                                        if ((app.shop_mode == 1) && (app.shop_sell_type == 0)) {
                                            del_have_wep_item_list(app, -1, 1);
                                        }
                                        // After a sale the list is rebuilt from current holdings,
                                        // because sold entries are gone and prices may change.
                                        have_item_list_reset(app);
                                        app.mnuMax = 0;
                                        num9 = 0;
                                        // num9 becomes a percentage bonus on sale prices. It is
                                        // the sum of get_wep_param_chk(..., 0x2d) over every
                                        // player and each of their four weapon parameter slots.
                                        for (int chr_idx = 0; chr_idx < app.player_max; chr_idx++) {
                                            for (i = 0; i < 4; i++) {
                                                num9 += get_wep_param_chk(app, get_chr_wep_param_no(app, chr_idx, i), 0x2d);
                                            }
                                        }
                                        if (app.shop_sell_type == 0) {
                                            for (i = 0; i < get_now_wep_have_max(app); i++) {
                                                // Each weapon slot word is -1 when empty. Otherwise
                                                // the high byte is the weapon number and the low
                                                // byte is the item id minus 0x73. Slots whose weapon
                                                // parameter 16 is non-zero are left out of the sale
                                                // list.
                                                if ((app.scr_hensu[0x6a4 + i] != -1) && (get_wep_param(app, (short) ((app.scr_hensu[0x6a4 + i] >> 8) & 0xff), 16) == 0)) {
                                                    app.have_item_list[app.mnuMax++] = (short) i;
                                                }
                                            }
                                            wep_sort_list(app, app.have_item_list, 0, app.mnuMax);
                                            for (i = 0; i < app.mnuMax; i++) {
                                                itm_id = (short) ((app.scr_hensu[0x6a4 + app.have_item_list[i]] & 0xff) + 0x73);
                                                int wep_no = (short) ((app.scr_hensu[0x6a4 + app.have_item_list[i]] >> 8) & 0xff);
                                                app.shop_item_list[i] = (short) itm_id;
                                                // A negative base price means unsellable, so -1 is
                                                // stored. The confirm path then shows a dialog
                                                // instead of marking the entry.
                                                if (this.item_price_tbl[itm_id] >= 0) {
                                                    app.shop_price_list[i] = this.item_price_tbl[itm_id] / 10;
                                                    opt_rare = 0;
                                                    for (int slot = 0; slot < get_wep_slot_num(app, wep_no); slot++) {
                                                        int opt = get_wep_param(app, wep_no, 10 + slot);
                                                        // Options are 1-based into option_rare_tbl. Zero,
                                                        // and option 0x3b, add no rarity.
                                                        if ((opt > 0) && (opt != 0x3b)) {
                                                            opt_rare += this.option_rare_tbl[opt - 1];
                                                        }
                                                    }
                                                    int rare_add = opt_rare * 100;
                                                    // The attack share is rounded up. Example: price 150
                                                    // and attack 3 gives 450/100 = 4 with remainder 50,
                                                    // so atk_add is 5.
                                                    int atk_add = (app.shop_price_list[i] * get_wep_atk(app, itm_id, wep_no, 2, 0)) / 100;
                                                    if (((app.shop_price_list[i] * get_wep_atk(app, itm_id, wep_no, 2, 0)) % 100) > 0) {
                                                        atk_add++;
                                                    }
                                                    // Example: base 1000 gives 100; an option rarity sum
                                                    // of 2 adds 200; attack 15 adds 15, for 315. Then
                                                    // num9 = 10 adds 31, giving 346.
                                                    app.shop_price_list[i] += rare_add + atk_add;
                                                    app.shop_price_list[i] += (app.shop_price_list[i] * num9) / 100;
                                                } else {
                                                    app.shop_price_list[i] = -1;
                                                }
                                                app.shop_buy_num_list[i] = 0;
                                            }
                                            // The rebuilt weapon list starts outside group mode.
                                            app.selOdr = 0;
                                        } else {
                                            // The item sale lists three id ranges, each gated by
                                            // its own scr_flg entry. Ids below 0x73 sell for a
                                            // twentieth of the base price. Ids 0x73 to 0x126
                                            // without the weapon bit sell for a fifth, as do the
                                            // 31 ids from 0x127. Each gets the same num9
                                            // percentage bonus.
                                            for (i = 0; i < 0x73; i++) {
                                                if ((app.scr_flg[660 + i] != 0) && ((this.item_dat_tbl[i][0] & 1) == 0)) {
                                                    if (japan) {
                                                        app.menu_one_page_data[app.mnuMax] = item_nam_tbl[i];
                                                    } else {
                                                        app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[i];
                                                    }
                                                    app.shop_item_list[app.mnuMax] = (short) i;
                                                    if (this.item_price_tbl[i] >= 0) {
                                                        app.shop_price_list[app.mnuMax] = this.item_price_tbl[i] / 20;
                                                        app.shop_price_list[app.mnuMax] += app.shop_price_list[app.mnuMax] * num9 / 100;
                                                    } else {
                                                        app.shop_price_list[app.mnuMax] = -1;
                                                    }
                                                    app.shop_buy_num_list[app.mnuMax] = 0;
                                                    app.mnuMax++;
                                                }
                                            }
                                            for (i = 0x73; i < 0x127; i++) {
                                                if ((app.scr_flg[660 + i] != 0) && ((this.item_dat_tbl[i][0] & 1) == 0)) {
                                                    if (japan) {
                                                        app.menu_one_page_data[app.mnuMax] = item_nam_tbl[i];
                                                    } else {
                                                        app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[i];
                                                    }
                                                    app.shop_item_list[app.mnuMax] = (short) i;
                                                    if (this.item_price_tbl[i] >= 0) {
                                                        app.shop_price_list[app.mnuMax] = this.item_price_tbl[i] / 5;
                                                        app.shop_price_list[app.mnuMax] += app.shop_price_list[app.mnuMax] * num9 / 100;
                                                    } else {
                                                        app.shop_price_list[app.mnuMax] = -1;
                                                    }
                                                    app.shop_buy_num_list[app.mnuMax] = 0;
                                                    app.mnuMax++;
                                                }
                                            }
                                            for (i = 0; i < 31; i++) {
                                                if (app.scr_flg[600 + i] != 0) {
                                                    app.shop_item_list[app.mnuMax] = (short) (i + 0x127);
                                                    if (japan) {
                                                        app.menu_one_page_data[app.mnuMax] = item_nam_tbl[app.shop_item_list[app.mnuMax]];
                                                    } else {
                                                        app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[app.shop_item_list[app.mnuMax]];
                                                    }
                                                    if (this.item_price_tbl[app.shop_item_list[app.mnuMax]] >= 0) {
                                                        app.shop_price_list[app.mnuMax] = this.item_price_tbl[app.shop_item_list[app.mnuMax]] / 5;
                                                        app.shop_price_list[app.mnuMax] += app.shop_price_list[app.mnuMax] * num9 / 100;
                                                    } else {
                                                        app.shop_price_list[app.mnuMax] = -1;
                                                    }
                                                    app.shop_buy_num_list[app.mnuMax] = 0;
                                                    app.mnuMax++;
                                                }
                                            }
                                        }
                                        // Keeps the page start valid for the shorter list.
                                        // Example: 12 entries and a start of 12 gives 12/6*6 = 12,
                                        // which equals mnuMax, so the start steps back to 6 and
                                        // the cursor moves up by one.
                                        if (app.mnuMax <= 6) {
                                            app.menu_idx_start = 0;
                                        } else if ((app.menu_idx_start + 6) > app.mnuMax) {
                                            app.menu_idx_start = (app.mnuMax / 6) * 6;
                                            if (app.menu_idx_start == app.mnuMax) {
                                                app.menu_idx_start -= 6;
                                                app.menu_csr--;
                                            }
                                        }
                                        // Clamps the cursor to the last entry. With an empty list
                                        // the cursor is left as is.
                                        while ((app.mnuMax > 0) && (app.menu_csr >= app.mnuMax)) {
                                            app.menu_csr--;
                                        }
                                        app.shop_sel_flg = 0x16;
                                    } else if (app.shop_mode == 4) {
                                        app.shop_sel_flg = 24;
                                    } else if (app.shop_mode == 8) {
                                        app.shop_sel_flg = 28;
                                    }
                                } else {
                                    if ((app.shop_mode == 1) && (app.shop_sell_type == 0)) {
                                        app.shop_sel_flg = 0;
                                    } else {
                                        app.shop_sel_flg -= 10;
                                    }
                                    app.not_flip_cnt = 1;
                                }
                            }
                        } else if ((app.joyTrg & 0xc0L) != 0L) {
                            app.selAsk = (app.selAsk + 1) & 1;
                            snd_req_sub(app, 12, 1);
                        }
                    } else if ((app.joyTrg & 0x4400L) != 0L) {
                        app.sftKeyChg = 3;
                        snd_req_sub(app, 13, 1);
                        app.shop_sel_flg = 0;
                    }
                } else {
                    // Soft-key state 0 is used while the list is sliding between pages.
                    if (app.menu_pos_spd_x != 0) {
                        app.sftKeyChg = 0;
                    } else {
                        app.sftKeyChg = 3;
                    }
                    // Start index of the last page. Example: 13 entries give 12. 12 entries give
                    // 12, which equals mnuMax, so it becomes 6.
                    int last_start = (app.mnuMax / 6) * 6;
                    if (last_start == app.mnuMax) {
                        last_start -= 6;
                    }
                    // menu_flick_chk returns 0 when no flick was seen. A result of 2 jumps to the
                    // first page and 3 to the last. Otherwise the page window is checked for a
                    // tapped page number, 1-based, with (mnuMax + 5) / 6 pages in total, so 13
                    // entries give 3 pages.
                    int num = menu_flick_chk(app, app.menu_idx_start, last_start);
                    if (num == 0) {
                        num = page_window_touch_ctrl(app, 480, 0xc3, pg_width, pg_ofx, (app.mnuMax + 6 - 1) / 6, app.menu_idx_start / 6);
                        if (num > 0) {
                            if ((num - 1) != (app.menu_idx_start / 6)) {
                                snd_req_sub(app, 13, 1);
                                menu_flick_set(app, num - 1, app.menu_idx_start, 6, 0);
                            } else {
                                page_window_touch_init(app);
                            }
                        }
                    } else if (num == 2) {
                        menu_flick_set(app, 0, app.menu_idx_start, 6, 1);
                    } else if (num == 3) {
                        menu_flick_set(app, last_start / 6, app.menu_idx_start, 6, 1);
                    }
                    if (num == 0) {
                        if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0x3fc000L) != 0L)) {
                            // The eight list touch keys give a slot on the visible page, so the
                            // page start is added. The first tap moves the cursor, and a second
                            // tap on the same entry confirms it.
                            i = get_sc_key_idx(app.joyTrg & 0x3fc000L) + app.menu_idx_start;
                            if (app.menu_csr != i) {
                                snd_req_sub(app, 12, 1);
                                app.menu_csr = i;
                            } else {
                                tap_ok = 1;
                            }
                        }
                        if (((app.joyTrg & 0x400L) != 0L) || (tap_ok != 0)) {
                            if (app.mnuMax > 0) {
                                // A single-entry tap in the weapon sale leaves group mode, so it
                                // toggles that entry instead of running a group action.
                                if (((tap_ok == 1) && ((app.shop_mode == 1) && (app.shop_sell_type == 0))) && (app.selOdr != 0)) {
                                    app.selOdr = 0;
                                }
                                // Group action in the weapon sale list, reached from group mode or
                                // the direct group keys (tap_ok = 10). Group 0 marks every unmarked
                                // sellable entry on the page. If none are unmarked it clears them
                                // all instead, keeping the total in step. Group 1 goes to
                                // confirmation only when something is marked.
                                if (((app.shop_mode == 1) && (app.shop_sell_type == 0)) && ((app.selOdr != 0) || (tap_ok == 10))) {
                                    if (app.selGrp == 0) {
                                        if (app.mnuMax > 0) {
                                            snd_req_sub(app, 13, 1);
                                            num9 = 0;
                                            for (i = 0; i < 6; i++) {
                                                j = app.menu_idx_start + i;
                                                // Only entries on the visible page count, and only
                                                // those that exist and are sellable (price 0 or
                                                // more).
                                                if (((j < app.mnuMax) && (app.shop_price_list[j] >= 0)) && (app.shop_buy_num_list[j] == 0)) {
                                                    num9 = 1;
                                                    break;
                                                }
                                            }
                                            if (num9 == 0) {
                                                for (i = 0; i < 6; i++) {
                                                    j = app.menu_idx_start + i;
                                                    if (((j < app.mnuMax) && (app.shop_price_list[j] >= 0)) && (app.shop_buy_num_list[j] != 0)) {
                                                        app.shop_buy_num_list[j] = 0;
                                                        app.shop_all_price -= app.shop_price_list[j];
                                                    }
                                                }
                                            } else {
                                                for (i = 0; i < 6; i++) {
                                                    j = app.menu_idx_start + i;
                                                    if (((j < app.mnuMax) && (app.shop_price_list[j] >= 0)) && (app.shop_buy_num_list[j] == 0)) {
                                                        app.shop_buy_num_list[j] = 1;
                                                        app.shop_all_price += app.shop_price_list[j];
                                                    }
                                                }
                                            }
                                        }
                                    } else if ((app.selGrp == 1) && (app.shop_all_price > 0)) {
                                        // Group 1 opens confirmation directly at state 12 (sale
                                        // roll state 2 plus 10) with the selection preset to 1.
                                        app.shop_sel_flg = 12;
                                        snd_req_sub(app, 13, 1);
                                        app.selMnu = 1;
                                        sel_ctrl_init(app, 1, app.selMnu, 2);
                                    }
                                } else if ((((app.shop_mode == 0) && (sint_cmp(app, app.scr_hensu, 0x134, app.shop_price_list[app.menu_csr]) >= 0)) && ((((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0) && (get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < 0x63)) || (((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0) && (get_have_wep_num(app) < get_now_wep_have_max(app))))) || ((app.shop_mode == 1) && (app.shop_price_list[app.menu_csr] >= 0))) {
                                    buy_num = 0;
                                    if ((app.shop_mode == 1) && (app.shop_sell_type == 0)) {
                                        snd_req_sub(app, 13, 1);
                                        // Each press toggles the mark and keeps shop_all_price
                                        // equal to the sum of marked prices.
                                        if (app.shop_buy_num_list[app.menu_csr] == 0) {
                                            app.shop_buy_num_list[app.menu_csr] = 1;
                                            app.shop_all_price += app.shop_price_list[app.menu_csr];
                                        } else {
                                            app.shop_buy_num_list[app.menu_csr] = 0;
                                            app.shop_all_price -= app.shop_price_list[app.menu_csr];
                                        }
                                    } else {
                                        snd_req_sub(app, 13, 1);
                                        // Other modes start the roll at one unit priced at one
                                        // unit.
                                        app.shop_buy_num_list[app.menu_csr] = 1;
                                        app.shop_all_price = app.shop_price_list[app.menu_csr];
                                        app.selMnu = 1;
                                        sel_ctrl_init(app, 1, app.selMnu, 2);
                                        if (app.shop_mode == 0) {
                                            app.shop_sel_flg = 1;
                                            num9 = app.shop_all_price;
                                            buy_num = app.shop_buy_num_list[app.menu_csr];
                                            // Finds the largest affordable count that still fits.
                                            // Example: price 100, balance 350 and 97 already held.
                                            // Count 1 is 100; 200 fits and 97+1 < 99, so the count
                                            // is 2. Then 97+2 is not below 99, so the roll offers
                                            // 1 and 2.
                                            while (sint_cmp(app, app.scr_hensu, 0x134, num9 + app.shop_price_list[app.menu_csr]) >= 0) {
                                                if (((((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0) && ((get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + buy_num) < 0x63)) || (((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0) && ((get_have_wep_num(app) + buy_num) < get_now_wep_have_max(app))))) {
                                                    buy_num++;
                                                    num9 += app.shop_price_list[app.menu_csr];
                                                    continue;
                                                }
                                                break;
                                            }
                                            app.have_item_list_max = (short) buy_num;
                                        } else if (app.shop_mode == 1) {
                                            app.shop_sel_flg = 2;
                                            // When selling, the roll goes up to the number held,
                                            // as returned by get_have_item_num with its last
                                            // argument 1.
                                            app.have_item_list_max = (short) get_have_item_num(app, app.shop_item_list[app.menu_csr], 1);
                                        }
                                        // have_item_list is reused as the roll's value buffer,
                                        // holding 1 to N. This is why the roll state reads counts
                                        // back from it by itemIdx.
                                        for (i = 0; i < app.have_item_list_max; i++) {
                                            app.have_item_list[i] = (short) (i + 1);
                                        }
                                        app.itemIdxSta = 0;
                                        app.itemIdx = 0;
                                        dram_roll_init(2, 1, 300, 0x106, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
                                    }
                                } else if ((app.shop_mode == 1) && (app.shop_price_list[app.menu_csr] < 0)) {
                                    // Unsellable entries open a dialog, which stops this method
                                    // from running until dialogFlg is cleared.
                                    snd_req_sub(app, 13, 1);
                                    app.dialogFlg = 3;
                                    if (japan) {
                                        dialog(app, "このアイテムは売却できません！");
                                    } else {
                                        dialog(app, "You can't sell this item!");
                                    }
                                } else if (((app.shop_mode == 4) && (app.scr_hensu[0xff] >= app.shop_price_list[app.menu_csr])) && (get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < 0x63)) {
                                    buy_num = 0;
                                    app.shop_sel_flg = 4;
                                    snd_req_sub(app, 13, 1);
                                    app.selMnu = 1;
                                    sel_ctrl_init(app, 1, app.selMnu, 2);
                                    app.shop_buy_num_list[app.menu_csr] = 1;
                                    app.shop_all_price = app.shop_price_list[app.menu_csr];
                                    num9 = app.shop_all_price;
                                    buy_num = app.shop_buy_num_list[app.menu_csr];
                                    while (true) {
                                        if ((app.scr_hensu[0xff] >= (num9 + app.shop_price_list[app.menu_csr])) && (((((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0) && ((get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + buy_num) < 0x63)) || (((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0) && ((get_have_wep_num(app) + buy_num) < get_now_wep_have_max(app)))))) {
                                            buy_num++;
                                            num9 += app.shop_price_list[app.menu_csr];
                                            continue;
                                        }
                                        app.have_item_list_max = (short) buy_num;
                                        for (i = 0; i < app.have_item_list_max; i++) {
                                            app.have_item_list[i] = (short) (i + 1);
                                        }
                                        app.itemIdxSta = 0;
                                        app.itemIdx = 0;
                                        dram_roll_init(2, 1, 300, 0x106, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
                                        break;
                                    }
                                } else if (((app.shop_mode == 8) && (sint_get(app, app.kakin_hensu, 0) >= app.shop_price_list[app.menu_csr])) && (get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < kakin_item_para[app.menu_csr, 4])) {
                                    app.shop_sel_flg = 8;
                                    snd_req_sub(app, 13, 1);
                                    app.selMnu = 1;
                                    sel_ctrl_init(app, 1, app.selMnu, 2);
                                    app.shop_buy_num_list[app.menu_csr] = (short) bundle;
                                    app.shop_all_price = app.shop_price_list[app.menu_csr];
                                    num9 = app.shop_all_price;
                                    buy_num = app.shop_buy_num_list[app.menu_csr];
                                    while (true) {
                                        // The cap test uses the count held before the next bundle
                                        // is added. buy_num counts single items, so it is divided
                                        // by bundle for the roll length. Example: bundle = 10, cap 50,
                                        // none held and currency for three bundles gives a roll of
                                        // 10, 20, 30.
                                        if ((sint_cmp(app, app.kakin_hensu, 0, num9 + app.shop_price_list[app.menu_csr]) >= 0) && ((get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + buy_num) < kakin_item_para[app.menu_csr, 4])) {
                                            buy_num += bundle;
                                            num9 += app.shop_price_list[app.menu_csr];
                                            continue;
                                        }
                                        app.have_item_list_max = (short) (buy_num / bundle);
                                        // Roll entries are whole bundles, as bundle times 1, 2 and
                                        // so on.
                                        for (i = 0; i < app.have_item_list_max; i++) {
                                            app.have_item_list[i] = (short) ((i + 1) * bundle);
                                        }
                                        app.itemIdxSta = 0;
                                        app.itemIdx = 0;
                                        dram_roll_init(2, 1, 300, 0x106, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
                                        break;
                                    }
                                }
                            }
                        } else if (((app.shop_mode == 1) && (app.shop_sell_type == 0)) && (app.selOdr != 0)) {
                            // In weapon-sale group mode the held bits 0x80 and 0x40 cycle selGrp
                            // between 0 and 1 in either direction. Bits 1 and 8 leave group mode
                            // with the cursor on the bottom or top row of the page.
                            if ((app.joyCnt & 0x80L) != 0L) {
                                snd_req_sub(app, 12, 1);
                                app.selGrp--;
                                if (app.selGrp < 0) {
                                    app.selGrp = 1;
                                }
                            } else if ((app.joyCnt & 0x40L) != 0L) {
                                snd_req_sub(app, 12, 1);
                                app.selGrp++;
                                if (app.selGrp >= 2) {
                                    app.selGrp = 0;
                                }
                            } else if ((app.joyCnt & 1L) != 0L) {
                                app.selOdr = 0;
                                snd_req_sub(app, 12, 1);
                                // start + 4 is the left slot of the page's last two-column row. It
                                // then steps up a row at a time until it points at an existing
                                // entry.
                                app.menu_csr = (app.menu_idx_start + 6) - 2;
                                while (app.menu_csr >= app.mnuMax) {
                                    app.menu_csr -= 2;
                                }
                            } else if ((app.joyCnt & 8L) != 0L) {
                                app.selOdr = 0;
                                snd_req_sub(app, 12, 1);
                                app.menu_csr = app.menu_idx_start;
                            }
                        } else {
                            i = app.menu_csr;
                            // item_csr_ctrl3 moves the cursor on a two-column grid. A cursor that
                            // did not move means it was already at an edge.
                            item_csr_ctrl3(app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
                            if ((app.shop_mode == 1) && (app.shop_sell_type == 0)) {
                                // In the weapon sale, pushing past the top or bottom edge (bits 1
                                // or 8) enters group mode instead of wrapping, with group 0
                                // selected and the cursor kept.
                                if (((app.mnuMax > 0) && ((app.joyCnt & 9L) != 0L)) && (i == app.menu_csr)) {
                                    if (i == app.menu_csr) {
                                        snd_req_sub(app, 12, 1);
                                    }
                                    app.selOdr = 1;
                                    app.selGrp = 0;
                                    app.menu_csr = i;
                                }
                            } else if ((i == app.menu_csr) && (app.mnuMax > 0)) {
                                if ((app.joyCnt & 1L) != 0L) {
                                    snd_req_sub(app, 12, 1);
                                    // Wraps past an edge within the page, keeping the column. For
                                    // example, with start 0, cursor 1 goes to 5, or to 3 if only
                                    // four entries exist.
                                    app.menu_csr = (app.menu_csr + 6) - 2;
                                    while (app.menu_csr >= app.mnuMax) {
                                        app.menu_csr -= 2;
                                    }
                                } else if ((app.joyCnt & 8L) != 0L) {
                                    snd_req_sub(app, 12, 1);
                                    // Page starts are multiples of 6, so menu_csr % 2 keeps the
                                    // column on the top row.
                                    app.menu_csr = app.menu_idx_start + (app.menu_csr % 2);
                                }
                            }
                        }
                    }
                    i = app.menu_idx_start;
                    // menu_flick_ctrl may move menu_idx_start. A pending jump index sets both
                    // start and cursor, with an optional separate cursor, and both jump fields are
                    // then reset to -1. Otherwise the cursor shifts by the same amount the start
                    // moved.
                    num = menu_flick_ctrl(app, ref app.menu_idx_start, 6);
                    if (num != 0) {
                        if (app.menu_flick_jump_idx >= 0) {
                            app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
                            if (app.menu_flick_jump_csr >= 0) {
                                app.menu_csr = app.menu_flick_jump_csr;
                            }
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                        } else {
                            app.menu_csr = app.menu_csr + (app.menu_idx_start - i);
                        }
                        // Keeps the cursor on an existing entry after the last, shorter page.
                        if (app.menu_csr >= app.mnuMax) {
                            app.menu_csr = app.mnuMax - 1;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves back one page of menu_show_max entries, wrapping from the first page to the last. The
    /// cursor moves by the same page offset and is clamped to the last entry. Example: 14 entries,
    /// 6 per page, start 0 and cursor 3 give start 12 and cursor 15, clamped to 13.
    /// </summary>
    private void menu_page_up(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max) {
        if ((menu_start - menu_show_max) < 0) {
            menu_start = (menu_max / menu_show_max) * menu_show_max;
            // An exact multiple would start an empty page. Example: 12 entries give start 12, so
            // the last full page starting at 6 is used, and the cursor moves by 6.
            if (menu_start == menu_max) {
                menu_start = menu_max - menu_show_max;
                menu_csr += ((menu_max - menu_show_max) / menu_show_max) * menu_show_max;
            } else {
                menu_csr += (menu_max / menu_show_max) * menu_show_max;
            }
            if (menu_csr >= menu_max) {
                menu_csr = menu_max - 1;
            }
        } else {
            menu_start = menu_start - menu_show_max;
            menu_csr = menu_csr - menu_show_max;
        }
    }

    /// <summary>
    /// Moves forward one page, wrapping to the first page after the last. On wrap, cursor %
    /// menu_show_max keeps its place within the page, given that pages start at multiples of
    /// menu_show_max.
    /// </summary>
    private void menu_page_down(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max, int menu_xlen) {
        if ((menu_start + menu_show_max) >= menu_max) {
            menu_start = 0;
            menu_csr = menu_csr % menu_show_max;
        } else {
            menu_start = menu_start + menu_show_max;
            menu_csr = menu_csr + menu_show_max;
            if (menu_csr >= menu_max) {
                // When the next page is shorter, the cursor lands on the first slot of the last
                // row, menu_xlen entries wide. Example: 14 entries, 2 per row, cursor 11 from
                // start 6 becomes 17, which is out of range, so it is set to 13/2*2 = 12.
                menu_csr = ((menu_max - 1) / menu_xlen) * menu_xlen;
            }
        }
    }
}
