/*
 * Builds and orders the weapon lists used by equip and option menus, draws weapon option text,
 * works out weapon experience and slot checks, animates page flicks between menu pages, draws the
 * menu backdrop and runs the save screen. Held weapons live in app.scr_hensu[1700 + i] for i
 * 0..95: -1 marks an empty entry, the low byte plus 115 is the item number and bits 8..15 are the
 * parameter index passed to get_wep_param. List indices of 96 and above stand for equipped slots
 * as 96 + chr * 4 + slot. menu_flick_init, menu_flick_chk or menu_flick_set, then menu_flick_ctrl
 * share menu_pos_add_x, menu_pos_spd_x and menu_flick_jump_idx across frames. menu_save_init must
 * run before menu_save_ctrl, which moves through app.sys_menu_pha each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;

public partial class gameSystem {
	/// <summary>
	/// Slot values that gatya_only_chk reports as matching; it must be assigned before that check
	/// runs, because reading Length on a null array throws.
	/// </summary>
	public int[] gatya_only_tbl;
	/// <summary>
	/// Set to 1 once a save has been attempted on the save screen and back to 0 when the result is
	/// dismissed.
	/// </summary>
	public static int menu_ret_cancel_flg;
	/// <summary>
	/// Draws up to two option lines for the weapon at param_idx: param 10 + i is the option kind, a
	/// 1-based index into the name tables, and param 2 + i is its value.
	/// </summary>
	void wep_option_setumei_draw(gameSystem.GameLib app, int x, int y, int param_idx) {
		int i;
		int p_idx;
		int tmp_val;
		string msg;

		for(i=0;i<2;i++) {
			p_idx = get_wep_param(app, param_idx, 10 + i);
			// A kind of 0 or less means the option is empty; kind 59 is also skipped, as
			// chk_wep_slot_lv does.
			if(p_idx <= 0 || p_idx == 59) {continue;}
			tmp_val = get_wep_param(app, param_idx, 2 + i);
			if(japan) {
				if(p_idx == KEY_DIR_ASTER) {
					// KEY_DIR_ASTER options show only their name, with no value.
					msg = string.Format("{0}", add_para_name[p_idx - 1]);
				} else
				if(p_idx == KEY_DIR_ANA_ALL3 || p_idx == KEY_DIR_ANA_ALL4) {
					msg = string.Format("時刻が{0}{1}", get_str_large_num(app, tmp_val, 1), add_para_name[p_idx - 1]);
				} else
				if(p_idx == KEY_DIR_23 || p_idx == KEY_DIR_24) {
					// Negative values are printed as a minus sign followed by the magnitude, e.g.
					// -15 on an ordinary option gives name－15％.
					if(tmp_val < 0) {
						msg = string.Format("{0}－{1}", add_para_name[p_idx - 1], get_str_large_num(app, tmp_val * -1, 1));
					} else {
						msg = string.Format("{0}＋{1}", add_para_name[p_idx - 1], get_str_large_num(app, tmp_val, 1));
					}
				} else {
					if(tmp_val < 0) {
						msg = string.Format("{0}－{1}％", add_para_name[p_idx - 1], get_str_large_num(app, tmp_val * -1, 1));
					} else {
						msg = string.Format("{0}＋{1}％", add_para_name[p_idx - 1], get_str_large_num(app, tmp_val, 1));
					}
				}
			} else {
				if(p_idx == KEY_DIR_ASTER) {
					msg = string.Format("{0}", e_add_para_name[p_idx - 1]);
				} else
				if(p_idx == KEY_DIR_ANA_ALL3 || p_idx == KEY_DIR_ANA_ALL4) {
					msg = string.Format("Time: {0}{1}", get_str_large_num(app, tmp_val, 1), e_add_para_name[p_idx - 1]);
				} else
				if(p_idx == KEY_DIR_23 || p_idx == KEY_DIR_24) {
					if(tmp_val < 0) {
						msg = string.Format("{0}-{1}", e_add_para_name[p_idx - 1], get_str_large_num(app, tmp_val * -1, 1));
					} else {
						msg = string.Format("{0}+{1}", e_add_para_name[p_idx - 1], get_str_large_num(app, tmp_val, 1));
					}
				} else {
					if(tmp_val < 0) {
						msg = string.Format("{0}-{1}%", e_add_para_name[p_idx - 1], get_str_large_num(app, tmp_val * -1, 1));
					} else {
						msg = string.Format("{0}+{1}%", e_add_para_name[p_idx - 1], get_str_large_num(app, tmp_val, 1));
					}
				}
			}
			// The icon pattern is 265 plus the option's rarity minus 1, drawn 2 pixels above the
			// text; (i % 2) * 495 puts the second option in a right-hand column, and i / 2 is
			// always 0 here, so both lines share one row.
			draw_ptn_sub(app, 265 + option_rare_tbl[p_idx - 1] - 1, x + (i % 2) * 495, y + (i / 2) * KEY_DIR_14 - 2, 100, 100, 0);
			// The text begins KEY_DIR_24 pixels right of its icon.
			drawString_sub(app, msg, x + (i % 2) * 495 + KEY_DIR_24, y + (i / 2) * KEY_DIR_14, 8);
		}
	}
	/// <summary>
	/// Lists 9999 when item 112 is held, then equipped entries (96 + chr * 4 + slot), then owned indices 0..95
	/// the character can equip. Only the owned part is sorted, since max_num counts the entries
	/// before it. With mode &gt;= 0 only weapons passing chk_wep_slot_lv are listed.
	/// </summary>
	void wep_list_set2(gameSystem.GameLib app, int chr, int sel_list_idx, int mode) {
		int i, j;
		int max_num = 0;
		int item_no;

		app.mnuMax = 0;
		// max_num moves past each fixed entry, so wep_sort_list later leaves the 9999 row and the
		// equipped rows in their place.
		if(mode >= 0 && get_have_item_num(app, 112, 0) > 0) {
			app.shop_price_list[app.mnuMax] = 0;
			app.shop_item_list[app.mnuMax++] = 9999;
			max_num = app.mnuMax;
		}
		//武器
		if(sel_list_idx < 96) {
			for(j = 0;j < 4;j++) {
				item_no = get_chr_wep_item_no(app, chr, j);
				// Only item numbers 115..194 count as weapons; any other equipment in the slot is
				// skipped.
				if(item_no < 115 || item_no >= 195) { continue; }
				if(mode >= 0 && !chk_wep_slot_lv(app, 96 + chr * 4 + j, mode, KEY_DIR_ANA_ALL, sel_list_idx)) { continue; }
				app.shop_price_list[app.mnuMax] = 0;
				app.shop_item_list[app.mnuMax++] = (short)(96 + chr * 4 + j);
				max_num = app.mnuMax;
			}
		}
		//所持武器
		for(i = 0;i < 96;i++) {
			// The selected held weapon is kept out of its own candidate list.
			if(sel_list_idx < 96 && sel_list_idx == i) { continue; }
			if(app.scr_hensu[1700 + i] == -1) { continue; }
			if(mode >= 0 && !chk_wep_slot_lv(app, i, mode, KEY_DIR_ANA_ALL, sel_list_idx)) { continue; }
			item_no = (short)(app.scr_hensu[1700 + i] & 255) + 115;
			// Column 3 of item_dat_tbl is a bit mask of characters; chr 2 needs bit value 4 set.
			if((item_dat_tbl[item_no][3] & (1 << chr)) == 0) { continue; }
			app.shop_price_list[app.mnuMax] = 0;
			app.shop_item_list[app.mnuMax++] = (short)i;
		}
		wep_sort_list(app, app.shop_item_list, max_num, app.mnuMax);
	}
	/// <summary>
	/// Fills have_item_list with the character's equipped weapons in slot order, then held weapons
	/// that character can use and whose param KEY_DIR_1 is 0; max_num counts the equipped rows so
	/// the sort starts after them.
	/// </summary>
	void wep_list_set(gameSystem.GameLib app, int chr) {
		int i, j;
		int max_num = 0;
		int item_no;

		app.have_item_list_max = 0;
		//武器
		for(j = 0;j < 4;j++) {
			item_no = get_chr_wep_item_no(app, chr, j);
			if(item_no < 115 || item_no >= 195) { continue; }
			app.have_item_list[app.have_item_list_max++] = (short)(96 + chr * 4 + j);
			max_num++;
		}
		//所持武器
		for(i = 0;i < 96;i++) {
			if(app.scr_hensu[1700 + i] == -1) { continue; }
			item_no = (short)(app.scr_hensu[1700 + i] & 255) + 115;
			if((item_dat_tbl[item_no][3] & (1 << chr)) == 0) { continue; }
			if(get_wep_param(app, (short)(app.scr_hensu[1700 + i] >> 8 & 255), KEY_DIR_1) != 0) { continue; }	//装備中
			app.have_item_list[app.have_item_list_max++] = (short)i;
		}
		wep_sort_list(app, app.have_item_list, max_num, app.have_item_list_max);
	}
	/// <summary>
	/// Sorts list[start_idx .. sort_max) in place: entries are grouped by item kind (low byte) in
	/// ascending kind order, and within a kind ordered by ascending slot count, then ascending
	/// param 1. Every sorted entry must be a held index 0..95, since it indexes scr_hensu[1700 +
	/// entry].
	/// </summary>
	void wep_sort_list(gameSystem.GameLib app, short[] list, int start_idx, int sort_max) {
		int i, j, k;
		int item;
		int insert_idx;
		int tmp_val;
		int par;
		int num;
		int item_top_idx;
		int h_cnt = 0;
		// 96 covers the worst case, since there are at most 96 held entries and so at most 96
		// distinct kinds.
		int[] item_no_tbl = new int[96];
		List<short> new_list = new List<short>(96);

		i = start_idx;
		while(i < sort_max) {
			// Reaching j == h_cnt means the kind was not yet seen, so it is appended; kinds 7, 3,
			// 7 give the table 7, 3.
			for(j = 0;j < 96;j++) {
				if(j == h_cnt) {
					item_no_tbl[j] = (short)(app.scr_hensu[1700 + list[i]] & 255);
					h_cnt++;
					break;
				}
				if(item_no_tbl[j] == (short)(app.scr_hensu[1700 + list[i]] & 255)) { break; }
			}
			i++;
		}
		// An exchange sort puts the distinct kinds in ascending order, turning 7, 3 into 3, 7.
		for(i = 0;i < h_cnt;i++) {
			for(j = i + 1;j < h_cnt;j++) {
				if(item_no_tbl[i] > item_no_tbl[j]) {
					tmp_val = item_no_tbl[i];
					item_no_tbl[i] = item_no_tbl[j];
					item_no_tbl[j] = tmp_val;
				}
			}
		}
		i = start_idx;
		while(i < sort_max) {
			item = (short)(app.scr_hensu[1700 + list[i]] & 255);
			// The first entry of a kind is simply appended; later ones are placed inside their
			// kind's run in new_list.
			insert_idx = new_list.FindLastIndex(list_idx => (short)(app.scr_hensu[1700 + list_idx] & 255) == item);
			if(insert_idx == -1) {
				new_list.Add(list[i]);
			} else {
				num = get_wep_slot_num(app, (short)(app.scr_hensu[1700 + list[i]] >> 8 & 255));
				par = get_wep_param(app, (short)(app.scr_hensu[1700 + list[i]] >> 8 & 255), 1);
				item_top_idx = new_list.FindIndex(list_idx => (short)(app.scr_hensu[1700 + list_idx] & 255) == item);
				// The scan walks backward from the end of the run and inserts after the last entry
				// with a lower slot count, or an equal count and lower param 1; equal entries go
				// before the ones already placed.
				for(j = insert_idx;j >= item_top_idx;j--) {
					if(num < get_wep_slot_num(app, (short)(app.scr_hensu[1700 + new_list[j]] >> 8 & 255))) {
						continue;
					}
					if(num == get_wep_slot_num(app, (short)(app.scr_hensu[1700 + new_list[j]] >> 8 & 255))
						&& par <= get_wep_param(app, (short)(app.scr_hensu[1700 + new_list[j]] >> 8 & 255), 1)) {
						continue;
					}
					new_list.Insert(j + 1, list[i]);
					break;
				}
				// If no entry in the run ranks below the new one, it becomes the first entry of
				// its kind.
				if(j < item_top_idx) {
					new_list.Insert(item_top_idx, list[i]);
				}
			}
			i++;
		}
		// Runs are copied back in ascending kind order starting at start_idx, so the rows before
		// start_idx stay unchanged.
		j = 0;
		for(i = 0;i < h_cnt;i++) {
			insert_idx = new_list.FindIndex(list_idx => (short)(app.scr_hensu[1700 + list_idx] & 255) == item_no_tbl[i]);
			if(insert_idx < 0) { continue; }
			while(new_list.Count > insert_idx && (short)(app.scr_hensu[1700 + new_list[insert_idx]] & 255) == item_no_tbl[i]) {
				list[start_idx + j] = new_list[insert_idx];
				insert_idx++;
				j++;
			}
		}
	}
	/// <summary>
	/// Mode 0 lists item ids KEY_DIR_MENU..KEY_DIR_ALL whose count in scr_flg[660 + id] is
	/// positive; mode 1 shows only item 112, whose count sits at 660 + 112 = 772; any other mode
	/// lists KEY_DIR_MAX..114 without 112.
	/// </summary>
	void custom_item_list_set(gameSystem.GameLib app, int mode) {
		int i;

		app.mnuMax = 0;
		if(mode == 0) {
			for(i = KEY_DIR_MENU;i <= KEY_DIR_ALL;i++) {
				if(app.scr_flg[660 + i] <= 0) { continue; }
				app.shop_item_list[app.mnuMax++] = (short)i;
			}
		} else if(mode == 1) {
			if(app.scr_flg[772] > 0) {
				app.shop_item_list[app.mnuMax++] = 112;
			}
		} else {
			//武具
			for(i = KEY_DIR_MAX;i < 115;i++) {
				if(app.scr_flg[660 + i] <= 0 || i == 112) { continue; }
				app.shop_item_list[app.mnuMax++] = (short)i;
			}
		}
	}
	/// <summary>
	/// The rate grows from 0.5 by atk / 200, so atk 40 gives rate 0.7 and 28 exp, atk 100 gives
	/// 100, and atk 400 gives 1000, which is capped to 999; the cast truncates toward zero.
	/// </summary>
	int get_wep_next_exp(int atk) {
		decimal add_rate;
		int exp;

		add_rate = 0.5M + (atk / 100.0M) * 0.5M;
		exp = (int)(atk * add_rate);
		if(exp > 999) { exp = 999; }
		return exp;
	}
	/// <summary>
	/// These overloads fetch attack with mode 3, optionally with an added level, from an equipped
	/// slot or a held entry, and feed it to get_wep_next_exp.
	/// </summary>
	int get_equ_wep_next_exp(gameSystem.GameLib app, int chr, int wep_idx) {
		int atk;
		int exp;

		atk = get_equ_wep_atk(app, chr, 3, wep_idx);
		exp = get_wep_next_exp(atk);
		return exp;
	}
	int get_equ_wep_next_exp(gameSystem.GameLib app, int chr, int add_lv, int wep_idx) {
		int atk;
		int exp;

		atk = get_equ_wep_atk(app, chr, 3, add_lv, wep_idx);
		exp = get_wep_next_exp(atk);
		return exp;
	}
	int get_have_wep_next_exp(gameSystem.GameLib app, int list_idx) {
		int atk;
		int exp;

		atk = get_have_wep_atk(app, list_idx, 3);
		exp = get_wep_next_exp(atk);
		return exp;
	}
	int get_have_wep_next_exp(gameSystem.GameLib app, int list_idx, int add_lv) {
		int atk;
		int exp;

		atk = get_have_wep_atk(app, list_idx, 3, add_lv);
		exp = get_wep_next_exp(atk);
		return exp;
	}
	/// <summary>
	/// Index 105 resolves to character (105 - 96) / 4 = 2, slot 1; lower indices read the parameter
	/// index from bits 8..15 of the held entry. Only mode 1 can return true, once param 1 has
	/// reached 999.
	/// </summary>
	bool chk_wep_lv_max(gameSystem.GameLib app, int list_idx, int mode) {
		int par;
		bool result = false;

		if(list_idx >= 96) {
			par = get_chr_wep_param_no(app, (list_idx - 96) / 4, (list_idx - 96) % 4);
		} else {
			par = (short)(app.scr_hensu[1700 + list_idx] >> 8 & 255);
		}
		if(mode == 1) {
			if(get_wep_param(app, par, 1) >= 999) { result = true; }
		} else if(mode >= 2 && mode <= 5) {
		}
		return result;
	}
	/// <summary>
	/// Slot type 0 accepts the first non-empty option (not kind 59) whose value is at least lv and
	/// which the weapon at sel_list_idx lacks according to chk_have_wep_slot; an option the
	/// selected weapon already has is passed over for the other one.
	/// </summary>
	bool chk_wep_slot_lv(gameSystem.GameLib app, int list_idx, int slot_type, int lv, int sel_list_idx) {
		int i;
		int slot;
		int par;
		bool result = false;

		if(list_idx >= 96) {
			par = get_chr_wep_param_no(app, (list_idx - 96) / 4, (list_idx - 96) % 4);
		} else {
			par = (short)(app.scr_hensu[1700 + list_idx] >> 8 & 255);
		}
		if(slot_type == 0) {
			for(i = 0;i < 2;i++) {
				slot = get_wep_param(app, par, 10 + i);
				if(slot > 0 && slot != 59 && get_wep_param(app, par, 2 + i) >= lv) {
					result = true;
					if(chk_have_wep_slot(app, sel_list_idx, slot)) {
						result = false;
						continue;
					}
					break;
				}
			}
		} else {
			// A specific slot type must be on one of the two options with value at least lv, and
			// the selected weapon must not already have it.
			for(i = 0;i < 2;i++) {
				if(get_wep_param(app, par, 10 + i) == slot_type && get_wep_param(app, par, 2 + i) >= lv) {
					result = true;
					break;
				}
			}
			if(result && chk_have_wep_slot(app, sel_list_idx, slot_type)) { result = false; }
		}
		return result;
	}
	int get_now_wep_have_max(gameSystem.GameLib app) {
		int now_max;
		int now_stopper;
		int i;

		now_max = 0;
		// The cap starts at KEY_DIR_10, grows by KEY_DIR_10 once scr_hensu[KEY_DIR_6] reaches 65
		// and by KEY_DIR_SHARP at 160, and never exceeds the 96 held entries.
		now_stopper = KEY_DIR_10;
		if(app.scr_hensu[KEY_DIR_6] >= 65) { now_stopper += KEY_DIR_10; }
		if(app.scr_hensu[KEY_DIR_6] >= 160) { now_stopper += KEY_DIR_SHARP; }
		if(now_stopper > 96) { now_stopper = 96; }
		return now_stopper;
	}
	/// <summary>
	/// Returns 1 if any party member, whose character ids sit in scr_hensu[269 + i], has an
	/// equipped weapon with a nonzero param KEY_DIR_2, or if a held weapon has that param with
	/// KEY_DIR_1 at 0; otherwise 0.
	/// </summary>
	int esto_wep_have_num(gameSystem.GameLib app) {
		int i, j;
		int item_no;
		int param;
		int result = 0;

		for(i = 0;i < player_num_get(app);i++) {
			for(j = 0;j < 4;j++) {
				item_no = get_chr_wep_item_no(app, app.scr_hensu[269 + i], j);
				param = get_chr_wep_param_no(app, app.scr_hensu[269 + i], j);
				if(item_no >= 115 && item_no < 195 && get_wep_param(app, param, KEY_DIR_2) != 0) {
					result = 1;
					break;
				}
			}
			// j stops below 4 only when the inner loop broke on a match, which ends the party scan
			// as well.
			if(j < 4) { break; };
		}
		if(result == 0) {
			//所持武器
			for(i = 0;i < 96;i++) {
				if(app.scr_hensu[1700 + i] == -1) { continue; }
				param = (short)(app.scr_hensu[1700 + i] >> 8 & 255);
				if(get_wep_param(app, param, KEY_DIR_2) != 0 && get_wep_param(app, param, KEY_DIR_1) == 0) {
					result = 1;
					break;
				}
			}
		}
		return result;
	}
	int gatya_only_chk(gameSystem.GameLib app, int slot) {
		int i;
		int result = 0;

		for(i = 0;i < gatya_only_tbl.Length;i++) {
			if(slot == gatya_only_tbl[i]) {
				result = 1;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Reads a drag only while no slide is running. Returns 0 for no action, 1 when a slide starts
	/// or is already running, 2 for a forward flick on the last page (sel == max) and 3 for a
	/// backward flick on page 0; a max of 0 or less disables paging.
	/// </summary>
	int menu_flick_chk(gameSystem.GameLib app, int sel, int max) {
		int sc_key;
		int result = 0;
		int rx;
		int ry;
		int reg_rx;
		int reg_ry;
		int abs_x;

		if(app.menu_pos_spd_x == 0) {
			sc_key = drag_ctrl(0, out rx, out ry, out reg_rx, out reg_ry, out abs_x, true, KEY_DIR_1, 6);
			if(sc_key == 0 || sc_key == KEY_DIR_5) {
				app.menu_pos_add_x = 0;
			} else
			if(max > 0) {
				if(sc_key >= 10 && sc_key <= KEY_DIR_SC_DN) {
					if(sel == max) {
						result = 2;
					} else {
						app.menu_pos_add_x = 0;
						// Speed -1 slides forward and +1 backward; menu_flick_ctrl later applies
						// the cursor change.
						app.menu_pos_spd_x = -1;
						result = 1;
					}
				} else if(sc_key >= 2 && sc_key <= 5) {
					if(sel == 0) {
						result = 3;
					} else {
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
						result = 1;
					}
				} else {
				}
			}
		} else {
			result = 1;
		}
		return result;
	}

	int menu_flick_ctrl(gameSystem.GameLib app, ref int sel, int add) {
		int tgt_x;
		int tgt_diff_x;
		int result = 0;

		if(app.menu_pos_spd_x != 0) {
			// Each frame covers 85% of the distance left to 960 * speed, clamped to 100 pixels.
			// From 0 toward -960 the steps are -100 until 100 remain, then -85, then -15 * 85 /
			// 100 = -12, leaving 3, which ends the slide.
			tgt_x = (int)(960 * app.menu_pos_spd_x) - app.menu_pos_add_x;
			tgt_diff_x = tgt_x * 85 / 100;
			if(tgt_diff_x > 100) {
				tgt_diff_x = 100;
			} else if(tgt_diff_x < -100) {
				tgt_diff_x = -100;
			}
			app.menu_pos_add_x += tgt_diff_x;
			if((app.menu_pos_spd_x < 0 && tgt_x > -10) || (app.menu_pos_spd_x > 0 && tgt_x < 10)) {
				// On completion speed -1 adds add to sel and +1 subtracts it; the offset and speed
				// reset so the next flick can start.
				sel -= (short)(app.menu_pos_spd_x * add);
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				result = 1;
			}
		}
		return result;
	}

	/// <summary>
	/// Stores the target index jump_idx * disp_max and slides forward when it lies past idx_start;
	/// loop reverses the direction so a wrap from the last page to the first still moves the way
	/// the flick went.
	/// </summary>
	void menu_flick_set(gameSystem.GameLib app, int jump_idx, int idx_start, int disp_max, int loop) {
		app.menu_flick_jump_idx = jump_idx * disp_max;
		if(app.menu_flick_jump_idx > idx_start) {
			if(loop == 0) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			} else {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			}
		} else {
			if(loop == 0) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			} else {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			}
		}
	}

	void menu_flick_init(gameSystem.GameLib app) {
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		// -1 marks no pending jump target.
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
	}

	void draw_menu_back(gameSystem.GameLib app) {
		int i;
		int j;
		int tmp_val;
		int tmp_val2;
		int tmp_val3;
		int tmp_val4;
		int img;
		// msy holds the pattern width and steps the columns, while msx holds the height and steps
		// the rows.
		int msy = get_ptn_width(app, 137);
		int msx = get_ptn_height(app, 137);
		int base_pos = 548;

		img = app.all_idx[137];
		tmp_val = app.all_ptn[base_pos];
		tmp_val2 = app.all_ptn[base_pos + 1];
		tmp_val3 = app.all_ptn[base_pos + 2];
		tmp_val4 = app.all_ptn[base_pos + 3];
		// Pattern 137 is tiled 10 across and 6 down with the four values from all_ptn[548..551],
		// then a seventh row whose last value is reduced by KEY_DIR_18.
		for(i = 0;i < 10;i++) {
			for(j = 0;j < 6;j++) {
				SprReq(img, i * msy, j * msx, tmp_val, tmp_val2, tmp_val3, tmp_val4, 0, 0, 100, 100, 0, -1, 0);
			}
		}
		for(i = 0;i < 10;i++) {
			SprReq(img, i * msy, 6 * msx, tmp_val, tmp_val2, tmp_val3, tmp_val4 - KEY_DIR_18, 0, 0, 100, 100, 0, -1, 0);
		}
		// A black fill over the 960 by 640 screen dims the tiles before the window frame is drawn.
		fillRectGradationRGB(0, 0, 960, 640, 0, 0, 0, 70, 0);
		window_draw(app, 0, 0, 960, 640, 1, 11, 100);
	}

	void title_menu_back(gameSystem.GameLib app) {
		// The backdrop is skipped once the title menu has ended and no menu animation is running.
		if(app.menu_act_time == 0 && app.title_menu_end_flg != 0) { return; }

		//最後に作られたメニューの背景
		draw_menu_back(app);
	}

	void title_menu_back_end(gameSystem.GameLib app) {
	}

	//セーブ画面
	void menu_save_init(gameSystem.GameLib app) {
		app.sftKeyChg = 3;

		// The selector state is saved here so that leaving back to the title can restore it in
		// menu_save_ctrl.
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;

		app.selSys = 0;
		// The cursor starts on the slot stored in sys_save[4] and falls back to 0 when it is not
		// below the 3 slots set in selEqu.
		app.menu_csr = app.sys_save[4];
		app.menu_idx_start = app.menu_csr;
		save_item_make(app);
		// Opened from the game, the save screen registers its control, draw and return handlers;
		// opened from the title, only the game phase changes.
		if(app.title_jump == 0) {
			add_menu(menu_save_ctrl, menu_save_draw, menu_save_ret);
			app.sub_cock_draw_cancel_flg = 1;
		} else {
			app.sftKeyChg2 = 0;
			app.gamPha = KEY_DIR_11;
		}

		if(app.clr_save_flg != 0) {
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		if(app.taiken_save_flg != 0) {
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		app.genCnt = 0;
		app.genFlg = 0;

		// menu_save_ctrl lets menu_proc take selections only while selGrp or title_jump is
		// nonzero.
		app.selGrp = 1;

		app.selEqu = 3;
		if(app.menu_csr >= app.selEqu) {
			app.menu_csr = 0;
		}

		if(japan) {
			app.menu_title = "セーブ";
		} else {
			app.menu_title = "Save";
		}

		menu_flick_init(app);
		page_window_touch_init(app);
		// Phase KEY_DIR_11 is slot selection, KEY_DIR_12 the save confirmation, KEY_DIR_13 a
		// successful save and KEY_DIR_14 a failed one.
		app.sys_menu_pha = KEY_DIR_11;
	}

	void menu_save_ctrl(gameSystem.GameLib app) {
		long read_time;
		long for_key_valid_time;
		int cancel_flg = 0;
		int data_no;

		// While returning to the shop or gacha, bit 26 (67108864) of cptDrw is set every frame.
		if(app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0) {
			app.cptDrw |= 67108864;
		}
		// Input is taken only when no menu animation runs and the title menu has not ended.
		if(app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
			int menu_flick_result;

			if(app.sys_menu_pha == KEY_DIR_11) {
				menu_flick_result = menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
				if(menu_flick_result == 0) {
					// The touched page comes back 1-based; touching the current page only resets
					// the touch state.
					menu_flick_result = page_window_touch_ctrl(app, 480, 100, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_csr);
					if(menu_flick_result > 0) {
						if(menu_flick_result - 1 != app.menu_idx_start) {
							snd_req_sub(app, KEY_DIR_SC_DN, 1);
							menu_flick_set(app, menu_flick_result - 1, app.menu_idx_start, 1, 0);
						} else {
							page_window_touch_init(app);
						}
					}
				} else if(menu_flick_result == 2) {
					// Result 2 wraps to page 0 and result 3 to the last page, both sliding in the
					// flick's direction.
					menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
				} else if(menu_flick_result == 3) {
					menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
				}
				if(app.genCnt == 0 && (app.selGrp != 0 || app.title_jump != 0) ) {
					app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, USER_KEY_BUTTON_MAX, 3);
				} else {
					app.menu_sel = -1;
				}
				// When a slide finishes, a pending jump target sets both cursor and page;
				// otherwise menu_flick_ctrl has already moved the cursor by one and the page
				// follows it.
				menu_flick_result = menu_flick_ctrl(app, ref app.menu_csr, 1);
				if(menu_flick_result != 0) {
					if(app.menu_flick_jump_idx >= 0) {
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					} else {
						app.menu_idx_start = app.menu_csr;
					}
				}
				if((app.selGrp != 0 || app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0) || app.genCnt != 0) {
					// A slot choice opens the confirmation with answer 0 preselected, unless a
					// button in mask 0x300 was also pressed this frame or the two-choice prompt is
					// open.
					if(app.menu_sel != -1 && (app.joyTrg & 0x300) == 0 && app.genCnt == 0) {
						app.selAsk = 0;
						sel_ctrl_init(app, 1, app.selAsk, 2);
						app.sys_menu_pha = KEY_DIR_12;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						app.joy_wait = 3;
					} else if(app.genCnt != 0) {
						// genCnt marks the two-choice prompt opened from the title path below,
						// with genFlg as the choice. A touch on a new choice selects it (or
						// confirms at once in touch mode), and a touch on the current choice
						// confirms.
						cancel_flg = 0;

						if((app.joyCnt & (((1 << 0) | (1 << 3) | (1 << 6) | (1 << 7) | (1 << 10)))) == 0
						  && (((app.joyTrg & (3 << 18)) != 0L)) ) {
							int dataNo = get_sc_key_idx(app.joyTrg & (3 << 18)) - 4;
							if(app.genFlg != dataNo) {
								app.genFlg = (sbyte)dataNo;
								if(touch_mode == 0) {
									snd_req_sub(app, KEY_DIR_SC_UP, 1);
								} else {
									cancel_flg = 1;
								}
							} else {
								cancel_flg = 1;
							}
						}
						if(((app.joyTrg & (_KEY_DIR_SELECT | _KEY_DIR_SOFT1))) != 0L || cancel_flg != 0) {
							if (((app.joyTrg & (_KEY_DIR_SELECT))) != 0L || cancel_flg != 0) {
								snd_req_sub(app, KEY_DIR_SC_DN, 1);
								// Confirming choice 0 at the first level sets gamPha to 5; every
								// other confirm or cancel steps genCnt down, never below 0.
								if (app.genCnt == 1 && app.genFlg == 0) {
									app.gamPha = 5;
								} else {
									if (app.clr_save_flg == 0) {
										app.sftKeyChg = 3;
									} else {
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									if (app.taiken_save_flg != 0) {
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									app.genCnt--;
									if (app.genCnt < 0) app.genCnt = 0;
								}
							} else {
								snd_req_sub(app, 14, 1);
								if (app.clr_save_flg == 0) {
									app.sftKeyChg = 3;
								} else {
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								if (app.taiken_save_flg != 0) {
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								app.genCnt--;
								if (app.genCnt < 0) app.genCnt = 0;
							}
						} else if ((app.joyCnt & ((1 << 6) | (1 << 7)))!=0L && app.genCnt <= 2) {
							// Keys 6 and 7 toggle the choice between 0 and 1.
							app.genFlg = (sbyte)((app.genFlg + 1) & 1);
							snd_req_sub(app, KEY_DIR_SC_UP, 1);
						}
						// Returning once genCnt has dropped to 0 keeps the final block from
						// treating the same Soft1 press as a fresh exit.
						if(app.genCnt != 1) return;
					}
				}
			} else if (app.sys_menu_pha == KEY_DIR_12) {
				// The time read here is passed to both game_save calls.
				read_time = for_key_valid_time = now_get_game_time(app);
				if ((app.joyTrg & (1 << 18 | 1 << 19)) != 0L) {
					int dataNo = get_sc_key_idx(app.joyTrg & (3 << 18)) - 4;
					if (app.selAsk != dataNo) {
						app.selAsk = dataNo;
						sel_ctrl_init(app, 1, app.selAsk, 2);
						if(touch_mode == 0) {
							snd_req_sub(app, KEY_DIR_SC_UP, 1);
						} else {
							cancel_flg = 1;
						}
					} else {
						cancel_flg = 1;
					}
				} else {
					app.selAsk = sel_ctrl(app);
				}
				// Soft1 returns to slot selection without saving; cancel_flg blocks the final exit
				// check this frame.
				if((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
					snd_req_sub(app, 14, 1);
					app.sys_menu_pha = KEY_DIR_11;
					cancel_flg = 1;
					if (app.clr_save_flg != 0) {
						app.sftKeyChg = 9;
					}
					app.sftKeyChg2 = 0;
				} else if (((app.joyTrg & _KEY_DIR_SELECT)) != 0L || cancel_flg != 0) {
					app.sys_menu_pha = KEY_DIR_11;
					cancel_flg = 1;
					app.joy_wait = 3;
					snd_req_sub(app, KEY_DIR_SC_DN, 1);
					if (app.clr_save_flg != 0 || app.taiken_save_flg != 0) {
						app.sftKeyChg = 9;
					}
					if (app.selAsk == 0)	{
						// During a shop, review or gacha return with no shop open, scr_hensu[7],
						// 276 and 277 are set for the save and restored from keep_msg_game after
						// it.
						if (app.kakin_jump_flg != 0 || app.review_flg != 0 || (app.kakin_gatya_flg > 0 && app.kakin_shop_flg == 0)) {
							if(app.kakin_shop_flg == 0) {
								app.scr_hensu[7] = 1;
								app.scr_hensu[276] = 0;
								app.scr_hensu[277] = 0;
							}
						}
						//開始時間保存
						app.startGameTime = currentTimeMillis();
						// Data number 3 is written by every save right after the chosen slot, so a
						// selection of 3 or more is shifted up by one.
						if(app.menu_sel < 3) {
							data_no = game_save(app, read_time, app.menu_sel);
						} else {
							data_no = game_save(app, read_time, app.menu_sel + 1);
						}
						game_save(app, read_time, 3);
						save_item_make(app);
						// Success is judged only by the chosen slot's save result, not by the
						// number-3 write.
						if(data_no > 0) {
							app.sys_menu_pha = KEY_DIR_13;
							analytics_item_send(app);
						} else {
							app.sys_menu_pha = KEY_DIR_14;
						}
						menu_ret_cancel_flg = 1;
						if (app.kakin_jump_flg != 0 || app.review_flg != 0 || (app.kakin_gatya_flg > 0 && app.kakin_shop_flg == 0)) {
							if(app.kakin_shop_flg == 0) {
								app.scr_hensu[276] = app.keep_msg_game[0];
								app.scr_hensu[277] = app.keep_msg_game[1];
								app.scr_hensu[7] = app.keep_msg_game[2];
							} else {
								app.kakin_shop_flg = 3;
							}
						}
					} else {
					}
				}
			} else if(app.sys_menu_pha == KEY_DIR_14) {
				// Keys 8, 10 or 14 close the failure message and return to slot selection; an open
				// shop is marked with kakin_shop_flg 2.
				if ((app.joyTrg & ((1<<8)|(1<<10)|(1<<14)))!=0L) {
					if((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
						snd_req_sub(app, 14, 1);
					} else {
						snd_req_sub(app, KEY_DIR_SC_DN, 1);
					}
					if (app.clr_save_flg == 0) {
						app.sftKeyChg = 3;
					} else {
						app.sftKeyChg = 9;
					}
					if (app.taiken_save_flg != 0) {
						app.sftKeyChg = 9;
					}
					app.genCnt = 0;
					app.sftKeyChg2 = 0;
					app.sys_menu_pha = KEY_DIR_11;
					app.joy_wait = 3;
					menu_ret_cancel_flg = 0;
					cancel_flg = 1;
					if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
						if (app.kakin_shop_flg != 0) {
							app.kakin_shop_flg = 2;
						}
					}
				}
			} else {
				// Closing the success message also leaves the save screen when it was opened for a
				// shop or review jump or for the gacha.
				if ((app.joyTrg & ((1 << 8) | (1 << 10) | (1 << 14))) != 0L) {
					if((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
						snd_req_sub(app, 14, 1);
					} else {
						snd_req_sub(app, KEY_DIR_SC_DN, 1);
					}
					if (app.clr_save_flg == 0) {
						app.sftKeyChg = 3;
					} else {
						app.sftKeyChg = 9;
					}
					if (app.taiken_save_flg != 0) {
						app.sftKeyChg = 9;
					}
					app.genCnt = 0;
					app.sftKeyChg2 = 0;
					app.sys_menu_pha = KEY_DIR_11;
					app.joy_wait = 3;
					menu_ret_cancel_flg = 0;
					cancel_flg = 1;
					if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
						menu_save_ret(app);
						if(app.review_flg == 0 && app.kakin_jump_flg != 3) {
							// The request value is the jump flag plus 5, except for reviews or
							// jump flag 3.
							kakin_req_flg = app.kakin_jump_flg + 5;
							back_draw_cnt = 3;
						}
						app.selSys = 0;
						app.selGrp = 0;
						app.kakin_jump_flg = 0;
						if (app.kakin_shop_flg == 0) {
							app.mnuFlg = 0;
							// -33 clears bit value 32 of cptDrw, and -49 below clears bit values
							// 16 and 32 of mnuFlg.
							app.cptDrw &= -33;	//メニュー解除
							app.scr_hensu[7] = 0;
						} else {
							app.kakin_shop_flg = 1;
						}

						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						if(app.review_flg != 0) {
							review_jump_set(app);
						} else if(japan) {
							app.menu_title = "ＧＳＰショップ";
						} else {
							app.menu_title = "GSP shop";
						}
						kakin_sel_ctrl_init(app, app.selGrp);
					} else
					if(app.kakin_gatya_flg > 0) {
						app.selItm = 7;
						menu_save_ret(app);
						if (app.kakin_shop_flg == 0) {
							app.mnuFlg = 0;
						}
						app.selOpt = 0;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						if(japan) {
							app.menu_title = "ＧＳＰショップ";
						} else {
							app.menu_title = "GSP shop";
						}
					}
				}
			}
		}
		// From the title, Soft1 on slot selection with no prompt open restores the saved selector,
		// game phase and music; with a clear or trial save flag set it opens the two-choice prompt
		// with choice 1 instead.
		if (app.title_jump != 0 && app.menu_act_time == 0
		  && cancel_flg == 0 && app.sys_menu_pha == KEY_DIR_11 && app.genCnt == 0
		  && (app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
			snd_req_sub(app, 14, 1);
			if (app.clr_save_flg == 0 && app.taiken_save_flg == 0) {
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0) {
					app.sftKeyChg2 = KEY_DIR_6;
					app.sync_time = KEY_DIR_ALL;
					app.mnuFlg &= -49;
					app.map_rewrite_flg = 1;
					app.scr_hensu[7] = 0;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				app.title_jump = 0;
			} else {
				app.genCnt = 1;
				app.genFlg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
			}
		}
	}
}
