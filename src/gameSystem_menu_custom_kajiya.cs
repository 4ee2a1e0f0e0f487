/*
 * Runs the weapon upgrade and dismantle menus and the status screen entry, with all state kept on
 * the shared GameLib app. menu_bunkai_* pick a character and then a weapon from have_item_list,
 * while running under the menu_custom_* handlers that add_menu registers. From the weapon list,
 * select opens menu_custom_sub_init; when selOpt is nonzero, menu_custom_ctrl shows a dismantle
 * confirmation and runs custom_bunkai_end, which fills the bunkai_* arrays that the result dialog
 * then reads. custom_end writes a confirmed upgrade or slot removal back through set_wep_param,
 * and custom_idx_list_set builds the slot list the upgrade screen uses. menu_kajiya_* is the
 * weapon fairy's three-button front end, and while its kajiya_flg is set, custom_end charges gold.
 */
using System;
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Used as an item number: the lowest entry of the descending chain custom_bunkai_end turns
	/// points into, and the base subtracted before indexing kyoka_price_tbl in custom_end.
	/// </summary>
	public const int KEY_DIR_MENU = 46;
	// Dismantling's chances in percent (custom_bunkai_end): [0] that the weapon's points come back as
	// upgrade stones, [1]-[4] that a trait of rarity 1-4 comes back as its item, [5] that a stack doubles.
	public int[] bunkai_rand__base_tbl = { 100, 50, 30, 20, 10, 10 };

	/// <summary>
	/// Back handler for the upgrade sub-screen; it steps selOpt back one layer, and only when
	/// selOpt is already 0 does it close the equipment selection or the whole menu.
	/// </summary>
	void menu_custom_sub_ret(GameLib app)
	{
		if (app.selOpt != 0) {
			// selOpt 10 returns to layer 1 and 11 or more returns to 0; 4, 6 and 8 also clear
			// show_equ_sel and rebuild the slot list, because the slot fields may have changed.
			if (app.selOpt == 4 || app.selOpt == 6 || app.selOpt == 8 || app.selOpt == 10 || app.selOpt >= 11) {
				if (app.selOpt == 10) {
					app.selOpt = 1;
				} else if (app.selOpt >= 11) {
					app.selOpt = 0;
				} else {
					app.show_equ_sel = 0;
					custom_idx_list_set(app);
					app.selOpt = 0;
				}
			} else if (app.selOpt == 2) {
				app.selOpt = 1;
			} else if (app.selOpt == 9) {
				app.selItm = 0;
				app.selOpt = 0;
				// After layer 9 the slot list is rebuilt only if no material is listed or
				// chk_wep_lv_max reports the weapon at its cap, so the selection is otherwise
				// kept.
				if (app.mnuMax == 0 || (chk_wep_lv_max(app, app.have_item_list[app.itemIdx], 1))) {
					app.show_equ_sel = 0;
					custom_idx_list_set(app);
				}
			} else {
				app.selOpt = 0;
			}
		} else if (app.show_equ_sel != 0) {
			app.show_equ_sel = 0;
		} else {
			kill_menu();
		}
	}

	/// <summary>
	/// Applies a confirmed action to the weapon at itemIdx. Mode 0 writes an upgrade: selEqu 0
	/// (list entry 9999) targets the weapon's fields 0 and 1, and selEqu 1 or 2 targets slot fields
	/// 10+, 2+ and 6+ at offset selEqu-1. Any other mode removes slot selEqu by shifting the later
	/// slot down. It then uses up the material and drops it from shop_item_list when none is left.
	/// </summary>
	void custom_end(GameLib app, int mode)
	{
		int i = 0;
		int param = 0;
		int wep_item_pos = 0;
		int wep_item_param = 0;
		
		// 装備を外しておく
		if (app.have_item_list[app.itemIdx] >= 96) {
			param          = get_chr_wep_param_no(app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
			wep_item_param = get_chr_wep_item_no (app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
		} else {
			param          = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]] >> 8) & 0xFF);
			wep_item_param = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]]     ) & 0xFF) + 115;
		}
		// For entries of 96 or more, item_soubi_sub is called with 9999 before the fields change
		// and with the repacked value afterwards, so both calls bracket the edit.
		if (app.have_item_list[app.itemIdx] >= 96) {
			wep_item_param = get_chr_wep_item_no (app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
			param          = get_chr_wep_param_no(app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
			wep_item_pos   = get_chr_wep_pos     (app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
			item_soubi_sub(app, wep_item_pos, 9999, (app.have_item_list[app.itemIdx] - 96) / 4, -1, 0, 1);
		}
		
		if (mode == 0) {
			if (app.custom_idx_list[app.selEqu] == 9999) {
				if (app.kajiya_flg != 0) {
					// Cost is kyoka_price_tbl at the material's offset from KEY_DIR_MENU times
					// shop_buy_num_list[selUse], negated to subtract gold.
					hen_gold_add(app, kyoka_price_tbl[app.shop_item_list[app.menu_csr] - KEY_DIR_MENU] * app.shop_buy_num_list[app.selUse] * -1);
				}
				// At a summed level of 999 or more, all three exp parts are zeroed, so the stored
				// exp becomes 0; slots use 100 as the limit.
				if (app.custom_base_lv + app.custom_add_lv >= 999) {
					app.custom_base_exp = 0;
					app.custom_add_exp  = 0;
					app.custom_sub_exp  = 0;
				}
				set_wep_param(app, param, 1, app.custom_base_lv + app.custom_add_lv);
				set_wep_param(app, param, 0, app.custom_base_exp + app.custom_add_exp  - app.custom_sub_exp);
				// scr_hensu[1078] keeps the highest weapon level reached so far, and
				// trophy_data_chk runs only when that value rises.
				if (app.scr_hensu[1078] < app.custom_base_lv + app.custom_add_lv) {
					app.scr_hensu[1078] = (short)(app.custom_base_lv + app.custom_add_lv);
					trophy_data_chk(app, 1078);
				}
			} else {
				if (app.kajiya_flg != 0 && app.shop_item_list[app.menu_csr] != 71 && app.shop_item_list[app.menu_csr] != 72 && app.shop_item_list[app.menu_csr] != USER_KEY_BUTTON_MAX) {
					// Slot upgrades cost custom_price_get mode 0 for this weapon, except for
					// materials 71, 72 and USER_KEY_BUTTON_MAX, which are free.
					hen_gold_add(app, custom_price_get(app, 0, wep_item_param, param) * -1);
				}
				if (app.custom_base_lv + app.custom_add_lv >= 100) {
					app.custom_base_exp = 0;
					app.custom_add_exp  = 0;
					app.custom_sub_exp  = 0;
				}
				set_wep_param(app, param,  10 + (app.selEqu - 1), item_dat_tbl[app.shop_item_list[app.menu_csr]][1]);
				set_wep_param(app, param,   2 + (app.selEqu - 1), app.custom_base_lv  + app.custom_add_lv);
				set_wep_param(app, param,   6 + (app.selEqu - 1), app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp);
				analytics_send_idx(app, 60, 1);
			}
		} else {
			// With two slots, selEqu 1 gives i = 0: slot index 1 is copied into 0 and the loop
			// ends with i = 1, so index 1 is cleared. selEqu 2 skips the copy and clears index 1
			// directly.
			i = app.selEqu - 1;
			for (; i < 1; ++i) {
				int param_t;
				param_t = get_wep_param(app, param, 10 + i + 1);
				set_wep_param(app, param,  10 + i, param_t);
				param_t = get_wep_param(app, param,  2 + i + 1);
				set_wep_param(app, param,   2 + i, param_t);
				param_t = get_wep_param(app, param,  6 + i + 1);
				set_wep_param(app, param,   6 + i, param_t);
			}
			set_wep_param(app, param,  10 + i, 0);
			set_wep_param(app, param,   2 + i, 0);
			set_wep_param(app, param,   6 + i, 0);
			analytics_send_idx(app, 62, 1);
		}
		
		// 外した武器を復帰
		if (app.have_item_list[app.itemIdx] >= 96) {
			// Repacks the param number into bits 16-23 above the 16-bit item number; for example,
			// param 3 and item 120 give 0x30078.
			wep_item_param = (((param & 0xFF) << 16) | (wep_item_param & 0xFFFF));
			item_soubi_sub(app, wep_item_pos, wep_item_param, (app.have_item_list[app.itemIdx] - 96) / 4, -1, 0, 1);
		}
		
		app.selItm = app.shop_item_list[app.menu_csr];

		// item_chk receives its count through item_chk_cnt, which is set from shop_all_price just
		// before the call.
		app.item_chk_cnt = app.shop_all_price;
		item_chk(app, app.shop_item_list[app.menu_csr], 0);
		
		// アイテム数が0になった場合リストから除外
		if (app.selEqu == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) <= 0) {
			for (i = app.menu_csr; i < app.mnuMax - 1; ++i) {
				app.shop_item_list[i] = app.shop_item_list[i + 1];
			}
			app.mnuMax--;

			if (app.mnuMax <= 6) {
				app.menu_idx_start = 0;
			} else if (app.menu_idx_start + 6 > app.mnuMax) {
				app.menu_idx_start = (app.mnuMax / 6) * 6;
				if (app.menu_idx_start == app.mnuMax) {
					app.menu_idx_start -= 6;
					app.menu_csr--;
				}
			}
			while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax) {
				app.menu_csr--;
			}
		}
	}

	/// <summary>
	/// Computes what dismantling the weapon at itemIdx yields, removes the weapon, then grants the
	/// items. Point-based items fill bunkai_item_no/num first and are counted in bunkai_atk_num;
	/// items from slot traits follow at offset bunkai_atk_num and are counted in bunkai_op_num.
	/// </summary>
	void custom_bunkai_end(GameLib app)
	{
		int up;
		int idx;
		int chk;
		int i = 0;
		int j = 0;
		int param = 0;
		int wep_item_pos = 0;
		int wep_item_param = 0;
		int point = 0;
		int item_param;
		int[] rand_tbl = bunkai_rand__base_tbl;
		
		if (app.have_item_list[app.itemIdx] >= 96) {
			param     = get_chr_wep_param_no(app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
			wep_item_param = get_chr_wep_item_no (app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
		} else {
			param     = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]] >> 8) & 0xFF);
			wep_item_param = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]]     ) & 0xFF) + 115;
		}
		
		// Every entry starts at -1 so that unused positions are skipped by the grant loop and by
		// the result dialog.
		for (i = 0; i < app.bunkai_item_no.Length; ++i) {
			app.bunkai_item_no[i]  = -1;
			app.bunkai_item_num[i] = 0;
		}
		app.bunkai_atk_num = 0;
		app.bunkai_op_num = 0;
		
		// Points are the weapon's field 0, plus ten times get_wep_atk kind 3 when kind 2 is
		// positive.
		point = get_wep_param(app, param, 0);
		if (get_wep_atk(app, wep_item_param, param, 2, 0) > 0) {
			point += get_wep_atk(app, wep_item_param, param, 3, 0) * 10;
		}
		
		// Greedy change-making from KEY_DIR_ALL down to KEY_DIR_MENU, using item_dat_tbl[x][2] as
		// each item's cost. For example, 250 points and a cost of 100 give two of that item, and
		// the remaining 50 go to cheaper ones. A positive remainder at the lowest item still
		// yields one more. Each non-empty item may double on the rand_tbl[5] roll and takes its
		// own index.
		if (point > 0 && srnd_i(app, 100) < rand_tbl[0]) {
			wep_item_param = KEY_DIR_ALL;
			idx = 0;
			while (wep_item_param >= KEY_DIR_MENU) {
				if (point >= item_dat_tbl[wep_item_param][2]) {
					point -= item_dat_tbl[wep_item_param][2];
					app.bunkai_item_no[idx] = (short)wep_item_param;
					app.bunkai_item_num[idx]++;
				} else {
					if (wep_item_param == KEY_DIR_MENU && point > 0) {
						if (app.bunkai_item_no[idx] == KEY_DIR_MENU) {
							app.bunkai_item_num[idx]++;
						} else {
							app.bunkai_item_no[idx] = (short)wep_item_param;
							app.bunkai_item_num[idx]++;
						}
					}
					wep_item_param--;
					if (app.bunkai_item_num[idx] > 0) {
						if (srnd_i(app, 100) < rand_tbl[5]) {
							app.bunkai_item_num[idx] *= 2;
						}
						idx++;
						app.bunkai_atk_num++;
					}
				}
			}
		}

		i = 0;
		for (up = 0; up < 2; ++up) {
			chk = get_wep_param(app, param, 10 + up);
			// Empty slots (0 or below), trait 59 and a negative slot level give nothing; the
			// chance of a return comes from the trait's rarity through option_rare_tbl.
			if (chk <= 0 || chk == 59) {
				continue;
			}
			item_param = get_wep_param(app, param, 2 + up);
			if (item_param < 0) {
				continue;
			}
			idx = 1;
			if (srnd_i(app, 100) < rand_tbl[option_rare_tbl[chk - 1]]) {
				chk = get_slot_to_item(app, chk, item_param);
				if (chk >= 0) {
					// If an item returned from one slot is already listed, its count is added to
					// that entry instead of opening a new one; each return is 1, or 2 on the
					// rand_tbl[5] roll.
					for (j = 0; j < i; ++j) {
						if (app.bunkai_item_no[j] == chk) {
							break;
						}
					}
					if (srnd_i(app, 100) < rand_tbl[5]) {
						idx = 2;
					}
					if (j < i) {
						app.bunkai_item_num[app.bunkai_atk_num + j] += (short)idx;
					} else {
						app.bunkai_item_num[app.bunkai_atk_num + i  ] = (short)idx;
						app.bunkai_item_no [app.bunkai_atk_num + i++] = (short)chk;
						app.bunkai_op_num++;
					}
				}
			}
		}
		
		// The weapon is removed before the items are granted, and the list is rebuilt for the
		// current character, so itemIdx must be clamped afterwards.
		if (app.have_item_list[app.itemIdx] < 96) {
			del_have_wep_item_list(app, app.have_item_list[app.itemIdx], 0);
		} else {
			wep_item_pos = get_chr_wep_pos(app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
			item_soubi_sub(app, wep_item_pos, 9999, (app.have_item_list[app.itemIdx] - 96) / 4, -1, 0, 2);
		}
		del_have_wep_item_list(app, -1, 1);
		wep_list_set(app, app.scr_hensu[269+app.show_chr]);
		
		for (up = 0; up < app.bunkai_atk_num + app.bunkai_op_num; ++up) {
			if (app.bunkai_item_no[up] >= 0) {
				app.item_chk_cnt = app.bunkai_item_num[up];
				item_chk(app, app.bunkai_item_no[up], 1);
			}
		}
		
		// Pages hold 8 entries: when the list shrinks to 16 with a start of 16, the start moves to
		// 8 and the cursor back one, and the loop keeps itemIdx below have_item_list_max.
		if (app.have_item_list_max <= 8) {
			app.itemIdxSta = 0;
		} else if (app.itemIdxSta + 8 > app.have_item_list_max) {
			app.itemIdxSta = (app.have_item_list_max/8) * 8;
			if (app.itemIdxSta == app.have_item_list_max) {
				app.itemIdxSta -= 8;
				app.itemIdx--;
			}
		}
		while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max) {
			app.itemIdx--;
		}
	}



	// 装備セレクトリスト作成
	void custom_idx_list_set(GameLib app)
	{
		// Entry 0 is always 9999, the weapon itself. Filled slots follow in order, and the first
		// empty slot (0) is added once before stopping; a negative value or 59 stops without an
		// entry. For example, slots 12 and 0 give [9999, 12, 0] with custom_idx_max 3.
		int idx = 0;
		int item_no;
		int wep_item_no;
		
		// 強化時は最初の項目「強化」
		app.custom_idx_max = 0;
		app.custom_idx_list[app.custom_idx_max++] = 9999;
		
		// 武器強化リストに登録する
		for (idx = 0; idx < 2; ++idx) {
			if (app.have_item_list[app.itemIdx] >= 96) {
				wep_item_no = get_chr_wep_param_no(app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
				item_no     = get_wep_param(app, wep_item_no, 10 + idx);
			} else {
				item_no     = get_wep_param(app, (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]] >> 8) & 0xFF), 10 + idx);
			}
			if (item_no > 0 && item_no != 59) {
				app.custom_idx_list[app.custom_idx_max++] = (short)item_no;
			} else {
				if (item_no == 0) {
					app.custom_idx_list[app.custom_idx_max++] = 0;
				}
				break;
			}
		}
		// The selector gets custom_idx_max + 1 rows.
		sel_ctrl_sub_init(app, 2, app.selOptSta, app.custom_idx_max + 1, 2, 1);

		// sel_window_enable_tbl[0] is for the weapon entry, [1] is set to 0, and [idx+2] matches
		// custom_idx_list[idx+1]. A row is disabled when custom_item_list_set leaves mnuMax at 0
		// for it, mode 2 being used for an empty slot and mode 1 for a filled one.
		app.sel_window_enable_tbl[0] = 1;
		app.sel_window_enable_tbl[1] = 0;

		custom_item_list_set(app, 0);
		if (app.mnuMax == 0) {
			app.sel_window_enable_tbl[0] = 0;
		}

		for (idx = 0; idx < app.custom_idx_max - 1; ++idx) {
			app.sel_window_enable_tbl[idx + 2] = 1;
			
			if (app.custom_idx_list[idx + 1] == 0) {
				custom_item_list_set(app, 2);
			} else {
				custom_item_list_set(app, 1);
			}
			if (app.mnuMax == 0) {
				app.sel_window_enable_tbl[idx + 2] = 0;
			}
		}
	}



	//--------------------------------------------------
	// 武器強化・分解メニュー（メインメニューと武器の妖精から）
	//	キャラと武器は menu_bunkai_* で選び、強化は menu_custom_sub_*、
	//	分解（menu_kaji_mode 1）はここで確認して custom_bunkai_end
	//--------------------------------------------------
	void menu_custom_init(GameLib app)
	{
		// -1 marks the field menu. The weapon fairy sets 0 (upgrade) or 1 (dismantle) right after
		// this call, together with its own title and sub_cock_draw_cancel_flg.
		app.menu_kaji_mode = -1;
		app.sub_cock_draw_cancel_flg = 1;
		app.selOpt = 0;
		// menu_bunkai_init pushes the menu_custom_* handlers and sets the title, so callers must
		// change the title and flags only after this call.
		menu_bunkai_init(app);
	}

	void menu_custom_ctrl(GameLib app)
	{
		int idx, key_on_flg = 0;

		// With no confirmation open, input goes to the character and weapon lists.
		if (app.selOpt == 0) {
			menu_bunkai_ctrl(app);
			return;
		}
		// 分解の確認：selAsk 1 で分解、0 でやめる
		if ((app.joyCnt & 0x4C9) == 0 && (app.joyTrg & 0xC000) != 0) {
			idx = get_sc_key_idx(app.joyTrg & 0xC000);
			if (app.selAsk != idx) {
				app.selAsk = idx;
				if (touch_mode == 0) {
					snd_req_sub(app, KEY_DIR_SC_UP, 1);
				} else {
					key_on_flg = 1;
				}
			} else {
				key_on_flg = 1;
			}
		}
		// Confirming always closes the dialog, and a nonzero selAsk also dismantles the weapon.
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_on_flg == 1) {
			snd_req_sub(app, KEY_DIR_SC_DN, 1);
			app.selOpt = 0;
			if (app.selAsk != 0) {
				custom_bunkai_end(app);
				// The materials and effect items gained are listed three to a line under the
				// message, in the dialog's three sub lines.
				string[] line = {"", "", ""};
				int n = 0;
				// At most nine results are shown, three per line, and unused -1 entries are
				// skipped; for example, four results give three on the first line and one on the
				// second.
				for (idx = 0; idx < app.bunkai_atk_num + app.bunkai_op_num && n < 9; ++idx) {
					if (app.bunkai_item_no[idx] < 0) {
						continue;
					}
					if (n % 3 != 0) {
						line[n / 3] += japan ? "　" : ", ";
					}
					if (japan) {
						line[n / 3] += item_nam_tbl[app.bunkai_item_no[idx]] + "×" + get_str_large_num(app, app.bunkai_item_num[idx], 1);
					} else {
						line[n / 3] += e_item_nam_tbl[app.bunkai_item_no[idx]] + " x" + get_str_large_num(app, app.bunkai_item_num[idx], 1);
					}
					n++;
				}
				app.diaSubStr = line[0];
				app.dia_sub_str[0] = line[1];
				app.dia_sub_str[1] = line[2];
				app.dialogFlg = 2;
				if (japan) {
					dialog(app, "分解しました。");
				} else {
					dialog(app, "Dismantled.");
				}
			}
		} else if ((app.joyCnt & 0xC0) != 0) {
			snd_req_sub(app, KEY_DIR_SC_UP, 1);
			app.selAsk = ((app.selAsk + 1) & 1);
		}
	}

	void menu_custom_draw(GameLib app)
	{
		int i;
		string[] str = new string[2];

		// The weapon list is always drawn; the confirmation is a half-transparent 960x640 overlay
		// on top of it that names the weapon at itemIdx.
		menu_bunkai_draw(app);
		if (app.selOpt != 0) {
			if (app.have_item_list[app.itemIdx] >= 96) {
				i = get_chr_wep_item_no(app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
			} else {
				i = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]]) & 0xFF) + 115;
			}
			fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
			if (japan) {
				str[0] = item_nam_tbl[i];
				str[1] = "を分解しますか？";
				sel_window_draw(app, 0, 205, str, new string[] {"やめる", "分解する"}, 2, app.selAsk, 14, 0);
			} else {
				str[0] = e_item_nam_tbl[i];
				str[1] = "Dismantle this weapon?";
				sel_window_draw(app, 0, 205, str, new string[] {"Cancel", "Dismantle"}, 2, app.selAsk, 14, 0);
			}
		}
	}

	void menu_custom_ret(GameLib app)
	{
		// Back closes the dismantling confirmation before leaving the list.
		if (app.selOpt != 0) {
			app.selOpt = 0;
		} else {
			menu_bunkai_ret(app);
		}
	}

	//--------------------------------------------------
	// 強化メニュー
	//	Ａ：　キャラ／アイテム 変更
	//	Ｂ：　前画面へ
	//--------------------------------------------------
	void menu_bunkai_init(GameLib app)
	{
		// Starts at the first character with a selector over player_max entries, and registers the
		// menu_custom_* handlers, which delegate to menu_bunkai_* while selOpt is 0.
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		
		app.show_chr = 0;
		sel_ctrl_sub_init(app, 0, app.show_chr, app.player_max, 1, 1);
		
		if (japan) {
			app.menu_title = "武器強化";
		} else {
			app.menu_title = "Upgrading";
		}
		add_menu(menu_custom_ctrl, menu_custom_draw, menu_custom_ret);
	}

	void menu_bunkai_ctrl(GameLib app)
	{
		int up, ypos;
		int sel = 0, sel_trg = 0;
		
		// show_chr_sel 0 is the character choice; choosing resets every weapon-list index, builds
		// the list from scr_hensu[269+show_chr] and switches to the list.
		if (app.show_chr_sel == 0) {
			if ((app.joyCnt & 0x04C9) == 0 && (app.joyTrg & 0x3C000) != 0) {
				up = get_sc_key_idx(app.joyTrg & 0x3C000);
				if (app.show_chr != up) {
					app.show_chr = (sbyte)up;
				}
				sel_trg = 1;
			}
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_trg != 0) {
				app.selEqu   = 0;
				app.selGrp   = 0;
				app.selSys   = 0;
				app.itemIdx  = 0;
				app.itemIdxSta = 0;
				wep_list_set(app, app.scr_hensu[269+app.show_chr]);
				menu_flick_init(app);
				page_window_touch_init(app);
				app.show_chr_sel = 1;
			} else {
				app.show_chr = (sbyte)sel_ctrl(app);
			}
		} else {
			// ypos is the start of the last page of 8: 17 weapons give 16, and 16 weapons give 8.
			ypos = (app.have_item_list_max/8) * 8;
			if (ypos == app.have_item_list_max) {
				ypos -= 8;
			}
			
			// menu_flick_chk result 2 jumps to the first page and 3 to the last; 0 lets the
			// page-window touch choose a page among (max+7)/8 pages.
			sel = menu_flick_chk(app, app.itemIdxSta, ypos);
			if (sel == 0) {
				sel = page_window_touch_ctrl(app, 480, 195, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1)/8, app.itemIdxSta / 8);
				if (sel > 0) {
					if (sel - 1 != app.itemIdxSta / 8) {
						snd_req_sub(app, KEY_DIR_SC_DN, 1);
						menu_flick_set(app, sel - 1, app.itemIdxSta, 8, 0);
					} else {
						page_window_touch_init(app);
					}
				}
			} else if (sel == 2) {
				menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
			} else if (sel == 3) {
				menu_flick_set(app, ypos / 8, app.itemIdxSta, 8, 1);
			}
			if (sel == 0) {
				// The first tap on a row moves the cursor; tapping the same row again selects it.
				// Selection opens the upgrade screen only when the list is not empty.
				if ((app.joyCnt & 0x04C9) == 0 && (app.joyTrg & 0x3FC000) != 0) {
					up = get_sc_key_idx(app.joyTrg & 0x3FC000) + app.itemIdxSta;
					if (app.itemIdx != up) {
						snd_req_sub(app, KEY_DIR_SC_UP, 1);
						app.itemIdx = up;
					} else {
						sel_trg = 1;
					}
				}
				if (((app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_trg != 0) && app.have_item_list_max > 0) {
					menu_custom_sub_init(app);
				} else {
					item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
				}
			}

			// After a flick, the cursor follows the scroll distance or jumps to the stored target,
			// and is then clamped to the last weapon.
			up = app.itemIdxSta;
			sel = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
			if (sel != 0) {
				if (app.menu_flick_jump_idx >= 0) {
					app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
					if (app.menu_flick_jump_csr >= 0) {
						app.itemIdx = app.menu_flick_jump_csr;
					}
					app.menu_flick_jump_idx = -1;
					app.menu_flick_jump_csr = -1;
				} else {
					app.itemIdx += app.itemIdxSta - up;
				}
				if (app.itemIdx >= app.have_item_list_max) {
					app.itemIdx = app.have_item_list_max - 1;
				}
			}
		}
	}

	void menu_bunkai_draw(GameLib app)
	{
		int i, up;
		
		if (app.show_chr_sel == 0) {
			__setColor(app, 0xFFFFFF);
			setShadowColor(app, 0);
			
			if (japan) {
				drawString_sub(app, menu_sel_str_tbl[KEY_DIR_19][0], 480, 80, 9);
			} else {
				drawString_sub(app, e_menu_sel_str_tbl[KEY_DIR_19][0], 480, 80, 9);
			}
			party_stat_draw(app, app.show_chr, -1, 3, 0, 0); // 変更可能者名前
		} else {
			// During a page jump, the page window shows the target page instead of the current
			// one.
			if (app.menu_flick_jump_idx >= 0) {
				page_window_draw(app, 480, 195, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.menu_flick_jump_idx/8, 0, 960);
			} else {
				page_window_draw(app, 480, 195, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1)/8, app.itemIdxSta/8, app.menu_pos_add_x, 960);
			}
			
			window_draw(app, 0, 90, 960, 100, 1, 3, 100);
			__setColor(app, 0xFFFFFF);
			// The three description lines come from item_setumei_tbl[i*3 .. i*3+2] and are drawn
			// only while the list is not scrolling.
			if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0) {
				if (app.have_item_list[app.itemIdx] >= 96) {
					i = get_chr_wep_item_no(app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
				} else {
					i = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]])     & 0xFF) + 115;
				}
				for (up = 0; up < 3; ++up) {
					if (japan) {
						drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[i*3+up]), 480, 114 + up*28, 9);
					} else {
						drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[i*3+up]), 480, 114 + up*28, 9);
					}
				}
			}

			drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			
			// アイテムリスト
			if (japan) {
				item_list_draw2(app, 68, 227, 406, 95, 426, 100, app.have_item_list, item_nam_tbl,  app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14);
			} else {
				item_list_draw2(app, 68, 227, 406, 95, 426, 100, app.have_item_list, e_item_nam_tbl,  app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14);
			}
		}
	}

	void menu_bunkai_ret(GameLib app)
	{
		// Back from the weapon list returns to the character choice; back from the character
		// choice leaves, restoring the fairy title when menu_kaji_mode is 0 or more, or the main
		// menu selector and title when it is -1.
		if (app.show_chr_sel == 0) {
			app.sftKeyChg2 = 0;
			app.genCnt = 0;
			
			if (app.menu_kaji_mode >= 0) {
				if (japan) {
					app.menu_title = "武器の妖精";
				} else {
					app.menu_title = "Weapon Fairy";
				}
			} else {
				sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
				app.sub_cock_draw_cancel_flg = 0;
				
				if (japan) {
					app.menu_title = "メニュー";
				} else {
					app.menu_title = "Menu";
				}
			}
			kill_menu();
		} else {
			app.show_chr_sel = 0;
			sel_ctrl_sub_init(app, 0, app.show_chr, app.player_max, 1, 1);
		}
	}

//--------------------------------------------------
	// 武器屋
	void menu_kajiya_init(GameLib app)
	{
		// kajiya_flg is set here and cleared on exit; while it is set, custom_end charges gold.
		app.sftKeyChg = 3;
		app.selOdr = 0;
		app.selAsk = 0;

		if (japan) {
			app.menu_title = "武器の妖精";
		} else {
			app.menu_title = "Weapon Fairy";
		}
		app.show_chr_sel = 0;
		app.player_max = (sbyte)player_num_get(app);
		app.kajiya_flg = 1;
	}
	
	void menu_kajiya_ctrl(GameLib app)
	{
		int flg  = 0;
		int flg2 = 0;

		app.cptDrw |= 0x20000000;
		
		// Soft key 1 leaves from the top buttons; inside a sub-menu it forwards to menu_exec mode
		// 2, and when delegate_idx returns to 0, the top level comes back with the button of the
		// last mode highlighted.
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app, 14, 1);
			if (app.selOdr == 0) {
				flg2 = 1;
			} else {
				menu_exec(app, 2);
				if (delegate_idx == 0) {
					app.selOdr = 0;
					app.selAsk = app.menu_kaji_mode + 1;
				}
			}
		} else {
			// Button 0 exits; buttons 1 and 2 open the upgrade menu with menu_kaji_mode 0 or 1
			// (upgrade or dismantle), and later input is passed to that menu through menu_exec.
			if (app.selOdr == 0) {
				if ((app.joyCnt & 0x04C9) == 0 && (app.joyTrg & 0x1C000) != 0) {
					app.selAsk = get_sc_key_idx(app.joyTrg & 0x1C000);
					flg = 1;
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || flg == 1) {
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
					if (app.selAsk == 0) {
						flg2 = 1;
					} else {
						app.selOdr = 1;
						
						// 武器強化解除メニューへ
						menu_custom_init(app);
						app.menu_kaji_mode = (short)(app.selAsk - 1);
						app.sub_cock_draw_cancel_flg = 0;

						if (japan) {
							if (app.menu_kaji_mode == 0) {
								app.menu_title = "武器強化";
							} else {
								app.menu_title = "武器分解";
							}
						} else {
							if (app.menu_kaji_mode == 0) {
								app.menu_title = "Upgrading";
							} else {
								app.menu_title = "Dismantling";
							}
						}
					}
				} else if ((app.joyCnt & 0x80) != 0) {
					snd_req_sub(app, KEY_DIR_SC_UP, 1);
					app.selAsk--;
					if (app.selAsk < 0) {
						app.selAsk = 2;
					}
				} else if ((app.joyCnt & 0x40) != 0) {
					snd_req_sub(app, KEY_DIR_SC_UP, 1);
					app.selAsk++;
					if (app.selAsk >= 3) {
						app.selAsk = 0;
					}
				}
			} else {
				menu_exec(app, 0);
			}
		}
		// Exiting writes scr_hensu[276] and [277] and sets not_flip_cnt, and clears kajiya_flg so
		// later upgrades are free.
		if (flg2 != 0) {
			app.scr_hensu[276] = 1;
			app.scr_hensu[277] = 0;
			app.not_flip_cnt = 1;
			app.kajiya_flg = 0;
		}
	}

	void menu_kajiya_draw(GameLib app)
	{
		int i, up;
		int[] menu_tbl = new int[] {KEY_DIR_18,KEY_DIR_21,KEY_DIR_22};

		draw_menu_back(app);
		menu_title_draw(app, 0, 0);
		if (app.selOdr == 0) {
			for(i = 0; i < 3; ++i) {
				up = 100;
				// The highlight colour from icade_col_par_get is used only when
				// sys_save[KEY_DIR_17] is nonzero; otherwise every button draws at 100.
				if (i == app.selAsk && app.sys_save[KEY_DIR_17] != 0) {
					up = icade_col_par_get();
				}
				draw_menu_icon_button(app, menu_tbl[i], 239 + i*180, 261, 100, 14 + i, 100, up, 0, 0, 0, 0);
			}
		} else {
			menu_exec(app, 1);
		}
	}

	int custom_price_get(GameLib app, int mode, int item_no, int param_idx)
	{
		int sum = 0;
		
		// 武器あたり
		if (mode == 0) {
			// Mode 0 prices a weapon at 100 times get_wep_atk kind 3, so a value of 5 costs 500;
			// any other mode reads item_price_tbl.
			sum = get_wep_atk(app, item_no, param_idx, 3, 0) * 100;
		} else {
			sum = item_price_tbl[item_no];
		}
		return sum;
	}
//--------------------------------------------------
	// ステータス
	void menu_stat_init(GameLib app)
	{
		// Works in two calls: the first, with show_chr_sel 0, sets up the character selector and
		// marks show_chr_sel; the next opens the status screen for show_chr and pushes its
		// handlers.
		if (app.show_chr_sel == 0) {
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 1;
			app.show_chr = 0;
			app.mnuFlg &= ~0x0010;
			
			if (japan) {
				app.menu_title = "ステータス";
			} else {
				app.menu_title = "Status";
			}
			sel_ctrl_sub_init(app, 0, app.show_chr, app.player_max, 1, 1);
		} else {
			int up;
			
			up = app.scr_hensu[269+app.show_chr];
			
			app.selGrp = app.show_chr;
			app.selSys = 0;
			app.selOpt = 0;
			app.selOptSta = 1;
			// genCnt starts from the clock's seconds modulo 10 minus one, wrapped into 0-9: second
			// 40 gives 9, and second 47 gives 6.
			app.genCnt = System.DateTime.Now.Second % 10 - 1;
			if (app.genCnt < 0) {
				app.genCnt += 10;
			}
			app.genFlg = 0;
			app.sub_cock_draw_cancel_flg = 1;
			
			menu_stat_img_set(app, up, 10);
			
			if (japan) {
				app.menu_title = "ステータス";
			} else {
				app.menu_title = "Status";
			}
			menu_flick_init(app);
			page_window_touch_init(app);
			add_menu(menu_stat_ctrl, menu_stat_draw, menu_stat_ret);
		}
	}

	void menu_stat_ctrl (GameLib app)
	{
		int up;
		int sel = 0;
		
		// Input is ignored while scr_hensu[305] is 1.
		if (app.scr_hensu[305] != 1) {
			int selGrpOld;
			
			selGrpOld = app.show_chr;
			
			sel = menu_flick_chk(app, app.selGrp, app.player_max-1);
			if (sel == 0) {
				sel = page_window_touch_ctrl(app, 480, 18, KEY_DIR_14, KEY_DIR_22, app.player_max, app.selGrp);
				if (sel > 0) {
					if (sel - 1 != app.selGrp) {
						snd_req_sub(app, KEY_DIR_SC_DN, 1);
						menu_flick_set(app, sel - 1, app.selGrp, 1, 0);
					} else {
						page_window_touch_init(app);
					}
				}
			} else if (sel == 2) {
				menu_flick_set(app, 0, app.selGrp, 1, 1);
			} else if (sel == 3) {
				menu_flick_set(app, app.player_max-1, app.selGrp, 1, 1);
			}
			if (sel == 0) {
				// 0x4400 opens the skill screen; stepping past the first or last character flicks
				// to the other end, so the selection wraps.
				if ((app.joyTrg & 0x4400) != 0) {
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
					menu_stat_skill_init(app);
				} else if ((app.joyCnt & 0x80) != 0 || (app.joyTrg & (_KEY_DIR_SC_UP)) != 0) {
					snd_req_sub(app, KEY_DIR_SC_UP, 1);
					if (app.selGrp > 0) {
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
					} else {
						menu_flick_set(app, app.player_max-1, app.selGrp, 1, 1);
					}
				} else if ((app.joyCnt & 0x40) != 0 || (app.joyTrg & (_KEY_DIR_SC_DN)) != 0) {
					snd_req_sub(app, KEY_DIR_SC_UP, 1);
					if (app.selGrp < app.player_max-1) {
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
					} else {
						menu_flick_set(app, 0, app.selGrp, 1, 1);
					}
				}
			}

			// When a scroll settles, show_chr follows selGrp, and the images are reloaded and
			// selOpt reset only if the character actually changed.
			sel = menu_flick_ctrl(app, ref app.selGrp, 1);
			if (sel != 0) {
				if (app.menu_flick_jump_idx >= 0) {
					app.selGrp = app.menu_flick_jump_idx;
					app.menu_flick_jump_idx = -1;
				}
				app.show_chr = (sbyte)app.selGrp;
				if (selGrpOld != app.show_chr) {
					up = app.scr_hensu[269+app.show_chr];
					app.selOpt = 0;
					menu_stat_img_set(app, up, 1);
				}
			}
		}
	}
}
