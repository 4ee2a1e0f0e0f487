/*
 * Draws one frame of the weapon customization menu from state held on the GameLib instance. It
 * first resolves the weapon under edit into an item number p and a parameter record m, and later
 * panels read stats through get_wep_param and get_have_wep_atk with that record. show_equ_sel
 * picks between the slot overview and the material list. Within the list, selOpt picks which
 * dialog or result message is laid over it. When kajiya_flg is set, fees are drawn and the
 * player's gold is shown at the top right.
 */
using System;
public partial class gameSystem {
	/// <summary>
	/// Parameter id that is shown by name alone, with no value, in the slot cells, the
	/// current-effect line and the applied message.
	/// </summary>
	public const int KEY_DIR_ASTER = 47;
	// The weapon fairy's fee for each upgrade material used, by material (item - KEY_DIR_MENU): the
	// stones 46-55, each the experience it gives.
	public int[] kyoka_price_tbl = { 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000 };
	/// <summary>
	/// Japanese names of applied parameters, indexed by parameter id minus one; e_add_para_name is
	/// the English table read when japan is false.
	/// </summary>
	public string[] add_para_name;
	public string[] e_add_para_name;
	/// <summary>
	/// Layout assumes a 960 by 640 screen, as the full-screen dim rectangles show; selOpt,
	/// custom_idx_list and the custom_* preview levels must already be set when this is called.
	/// </summary>
	private void menu_custom_sub_draw(GameLib app) {
		int i = 0, j, k, l = 0, m = 0, n, o;
		int p, q, r;
		int dp, du;
		String ss;
		// ms1/me1 label the two quantity picker buttons; ms2/me2 are the stat prefixes picked by
		// l, ATK by default and MGC when wep_rod_chk returns non-zero.
		String[] ms1 = {"やめる", "最大"};
		String[] ms2 = {"ＡＴＫ", "ＭＧＣ"};
		String[] me1 = {"Cancel", "Max"};
		String[] me2 = {"ATK ", "MGC " };

		// Values of 96 and up are split into (value-96)/4 and (value-96)%4 for the get_chr_wep_*
		// lookups, so 105 gives 2 and 1; lower values are owned items whose data is packed in
		// scr_hensu[1700 + value].
		if (app.have_item_list[app.itemIdx] >= 96) {
			p = get_chr_wep_item_no(app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
			m = get_chr_wep_param_no(app, (app.have_item_list[app.itemIdx] - 96) / 4, (app.have_item_list[app.itemIdx] - 96) % 4);
		} else {
			// Low byte plus 115 is the item number and the next byte is the parameter record, so a
			// stored 0x0305 gives p = 120 and m = 3.
			p = (app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff) + 115;
			m = (app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xff);
		}

		window_draw(app, 0, KEY_SENSOR_INIT, 960, 136, 1, 3, 100);
		__setColor(app, 0xffffff);

		// l indexes ms2/me2 and stays 0 unless the check returns non-zero.
		if (wep_rod_chk(app, p) != 0) l = 1;

		// Zero shows the slot overview; any other value shows the material list with its dialogs.
		if (app.show_equ_sel == 0) {
			if (japan) {
				// Description and skill tables hold three strings per entry, hence the *3; only
				// the first string of each entry is drawn here.
				drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[p*3]), 480, 100, 9);
				drawString_sub(app, "スキル効果：" + skill_one_setumei_tbl[get_wep_param(app, m, KEY_DIR_3)*3], 480, 128, 9);
			} else {
				drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[p*3]), 480, 100, 9);
				drawString_sub(app, "Skill effect: " + e_skill_one_setumei_tbl[get_wep_param(app, m, KEY_DIR_3)*3], 480, 128, 9);
			}

			wep_option_setumei_draw(app, KEY_DIR_3, 156, m);

			// Cells form a 2 by 2 grid, 426 px apart across and 140 px down: n=0 at (68,227), n=2
			// at (68,367), n=3 at (494,367); n=1, the top-right cell, is skipped.
			for (n = 0;n < 4;n++) {
				if (n == 1) continue;

				j = 68 + n % 2 * 426;
				k = 227 + n / 2 * 140;

				du = 8;
				o = 0;

				__setColor(app, 0xffffff);
				// Bit 0x4000 marks the focused cell and is set only while sys_save[KEY_DIR_17] is
				// non-zero; it also turns the cell text yellow below.
				if (n == app.selOptSta && app.sys_save[KEY_DIR_17] != 0) du |= 0x4000;

				// q maps cells n=0, 2, 3 to custom_idx_list entries 0, 1, 2, and r passes 14, 15,
				// 16 to draw_win_cur_area; an open dialog clears r to 0.
				if (n == 0) {
					r = 14;
					q = n;
				} else {
					r = 14 + n - 1;
					q = n - 1;
				}
				if (app.dialogFlg != 0) {
					r = 0;
				}

				// Cells past custom_idx_max get style 5, r 0 and no contents: with custom_idx_max
				// 2, n=3 is drawn empty while n=0 and n=2 are filled.
				if (n >= app.custom_idx_max + 1) {
					o = 5;
					r = 0;
					q = -1;
				}

				draw_win_cur_area(app, j, k, 406, 95, du, o, 100, r);

				if (q >= 0) {
					// 9999 marks the base entry, which shows the weapon's own stat and experience
					// instead of an applied parameter.
					if (app.custom_idx_list[q] == 9999) {
						if (japan) {
							drawString_sub(app, ms2[l] + "Slot", j + 2, k - KEY_DIR_13, 8);
						} else {
							drawString_sub(app, me2[l] + "Slot", j + 2, k - KEY_DIR_13, 8);
						}

						if ((du & 0x4000) != 0) __setColor(app, 0xffff00);

						r = get_item_icon(p);
						if (r >= 0) {
							// When parameter KEY_DIR_2 is non-zero, the icon id is shifted by 306
							// - 157 = 149 into another pattern range.
							if (get_wep_param(app, m, KEY_DIR_2) != 0)  r = r - 157 + 306;
							draw_ptn_sub2(app, r, j + 4 - 2, k + 4 - 2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						}

						if (japan) {
							drawString_sub(app, "基本" + ms2[l], j + KEY_DIR_26, k + 8, 8);
							draw_kazu_str_sub(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 1), 1, j + 240, k + 8, 1, 8, KEY_DIR_2);
						} else {
							drawString_sub(app, "Basic " + me2[l], j + KEY_DIR_26, k + 8, 8);
							draw_kazu_str_sub(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 1), 1, j + 240, k + 8, 1, 8, KEY_DIR_2);
						}

						// Parameter 1 is the upgrade level: the bonus line appears only above 0,
						// and at 999 or more a 0-of-1 gauge and the minus_draw_str placeholder
						// replace the remaining experience.
						du = get_wep_param(app, m, 1);
						if (japan) {
							if (du > 0) {
								drawString_sub(app, "強化" + ms2[l] + "＋", j + KEY_DIR_26, k + 8 + KEY_DIR_14, 8);
								draw_kazu_str_sub(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 2), 1, j + 240, k + 8 + KEY_DIR_14, 1, 8, KEY_DIR_2);
							}

							drawString_sub(app, "強化に必要な経験値", j + KEY_DIR_26, k + 8 + KEY_DIR_MAX, 8);
						} else {
							if (du > 0) {
								drawString_sub(app, "Upgraded " + me2[l] + "+", j + KEY_DIR_26, k + 8 + KEY_DIR_14, 8);
								draw_kazu_str_sub(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 2), 1, j + 240, k + 8 + KEY_DIR_14, 1, 8, KEY_DIR_2);
							}

							drawString_sub(app, "EXP needed", j + KEY_DIR_26, k + 8 + KEY_DIR_MAX, 8);
						}

						if (du < 999) {
							// Parameter 0 is current experience, and the number drawn is what
							// remains to the next level: 80 of 120 draws 40.
							dp = get_wep_param(app, m, 0);
							wep_exp_gage_draw(app, dp, get_have_wep_next_exp(app, app.have_item_list[app.itemIdx]), j + 265, k + KEY_DIR_26, 0);
							draw_kazu_str_sub(app, get_have_wep_next_exp(app, app.have_item_list[app.itemIdx]) - dp, 1, j + 356, k + USER_KEY_BUTTON_MAX, 1, 8, KEY_DIR_2);
						} else {
							wep_exp_gage_draw(app, 0, 1, j + 265, k + KEY_DIR_26, 0);
							minus_draw_str(app, j + 356, k + USER_KEY_BUTTON_MAX, 4, 1, 8, KEY_DIR_2);
						}
					} else {
						if (japan) {
							drawString_sub(app, "付与スロット" + num_str_large[q], j + 2, k - KEY_DIR_13, 8);
						} else {
							drawString_sub(app, "Application slot " + e_num_str_large[q], j + 2, k - KEY_DIR_13, 8);
						}

						if ((du & 0x4000) != 0) __setColor(app, 0xffff00);

						// Entry 0 is an empty slot labelled Free; any other value is a parameter
						// id whose icon comes from para_icon_tbl[id-1].
						if (app.custom_idx_list[q] == 0) {
							if (n < app.custom_idx_max + 1) {
								if (japan) {
									drawString_sub(app, "空き", j + 203, k + 8 + KEY_DIR_14, 9);
								} else {
									drawString_sub(app, "Free", j + 203, k + 8 + KEY_DIR_14, 9);
								}
							}
						} else {
							draw_ptn_sub(app, para_icon_tbl[app.custom_idx_list[q]-1], j + 4 - 2, k + 4 - 2, 100, 100, 0);

							// Slot q reads its value from parameter 2 + (q - 1), so slot 1 uses
							// parameter 2 and slot 2 uses parameter 3.
							du = get_wep_param(app, m, 2 + (q - 1));
							// Formatting by id in both languages: KEY_DIR_ASTER shows only the
							// name, KEY_DIR_ANA_ALL3/4 put a time value before the name,
							// KEY_DIR_23/24 show a flat bonus, and every other id shows a
							// percentage; a plus sign is added only for positive values.
							if (japan) {
								if (app.custom_idx_list[q] == KEY_DIR_ASTER) {
									drawString_sub(app, add_para_name[app.custom_idx_list[q]-1], j + 203, k + 8 + KEY_DIR_14, 9);
								} else if (app.custom_idx_list[q] == KEY_DIR_ANA_ALL3 || app.custom_idx_list[q] == KEY_DIR_ANA_ALL4) {
									drawString_sub(app, "時刻が" + get_str_large_num(app, du, 1) + add_para_name[app.custom_idx_list[q]-1], j + 203, k + 8 + KEY_DIR_14, 9);
								} else if (app.custom_idx_list[q] == KEY_DIR_23 || app.custom_idx_list[q] == KEY_DIR_24) {
									if (du > 0) {
										drawString_sub(app, add_para_name[app.custom_idx_list[q]-1] + "＋" + get_str_large_num(app, du, 1), j + 203, k + 8 + KEY_DIR_14, 9);
									} else {
										drawString_sub(app, add_para_name[app.custom_idx_list[q]-1] + get_str_large_num(app, du, 1), j + 203, k + 8 + KEY_DIR_14, 9);
									}
								} else {
									if (du > 0) {
										drawString_sub(app, add_para_name[app.custom_idx_list[q]-1] + "＋" + get_str_large_num(app, du, 1) + "％", j + 203, k + 8 + KEY_DIR_14, 9);
									} else {
										drawString_sub(app, add_para_name[app.custom_idx_list[q]-1] + get_str_large_num(app, du, 1) + "％", j + 203, k + 8 + KEY_DIR_14, 9);
									}
								}
							} else {
								if (app.custom_idx_list[q] == KEY_DIR_ASTER) {
									drawString_sub(app, e_add_para_name[app.custom_idx_list[q]-1], j + 203, k + 8 + KEY_DIR_14, 9);
								} else if (app.custom_idx_list[q] == KEY_DIR_ANA_ALL3 || app.custom_idx_list[q] == KEY_DIR_ANA_ALL4) {
									drawString_sub(app, "Time" + get_str_large_num(app, du, 1) + e_add_para_name[app.custom_idx_list[q]-1], j + 203, k + 8 + KEY_DIR_14, 9);
								} else if (app.custom_idx_list[q] == KEY_DIR_23 || app.custom_idx_list[q] == KEY_DIR_24) {
									if (du > 0) {
										drawString_sub(app, e_add_para_name[app.custom_idx_list[q]-1] + "＋" + get_str_large_num(app, du, 1), j + 203, k + 8 + KEY_DIR_14, 9);
									} else {
										drawString_sub(app, e_add_para_name[app.custom_idx_list[q]-1] + get_str_large_num(app, du, 1), j + 203, k + 8 + KEY_DIR_14, 9);
									}
								} else {
									if (du > 0) {
										drawString_sub(app, e_add_para_name[app.custom_idx_list[q]-1] + "＋" + get_str_large_num(app, du, 1) + "％", j + 203, k + 8 + KEY_DIR_14, 9);
									} else {
										drawString_sub(app, e_add_para_name[app.custom_idx_list[q]-1] + get_str_large_num(app, du, 1) + "％", j + 203, k + 8 + KEY_DIR_14, 9);
									}
								}
							}
						}
					}
				}
			}

			// The lower window lists the applied skills and, beside them, two description lines of
			// the weapon's skill in a smaller font; the font is then reset to KEY_DIR_10, the size
			// the rest of the menu uses.
			j = 4; k = 488;
			window_draw(app, j, k, 952, KEY_ALL_WORK_IDX, 4, 5, 100);
			__setColor(app, 0xffffff);
			if (japan) {
				drawString_sub(app, "付与スキル", j + 67, k + KEY_DIR_13, 8);
				drawString_sub(app, "スキル効果", j + 359, k + KEY_DIR_13, 8);
			} else {
				drawString_sub(app, "Applied skills", j + 67, k + KEY_DIR_13, 8);
				drawString_sub(app, "Skill effect", j + 359, k + KEY_DIR_13, 8);
			}
			wep_skill_draw(app, j + KEY_SENSOR_INIT, k + 58, m, 1);
			setFont(0,KEY_DIR_4);
			for (n = 0;n < 2;n++) {
				if (japan) {
					drawString_sub(app, skill_setumei_tbl[get_wep_param(app, m, KEY_DIR_3)*3 + n], j + 366, k + 60 + n * KEY_DIR_10, 8);
				} else {
					drawString_sub(app, e_skill_setumei_tbl[get_wep_param(app, m, KEY_DIR_3)*3 + n], j + 366, k + 60 + n * KEY_DIR_10, 8);
				}
			}
			setFont(0,KEY_DIR_10);
		} else {

			// List mode starts with a bottom strip showing the current stat, upgrade bonus and
			// experience left to the next level, the same values the base cell shows.
			j = 0; k = 540;
			window_draw(app, j, k, 960, 100, 1, 3, 100);
			__setColor(app, 0xffffff);
			du = get_wep_param(app, m, 1);
			if (du > 0) {
				ss = get_str_large_num(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 1), 1) + "＋" + get_str_large_num(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 2), 1);
			} else {
				ss = get_str_large_num(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 1), 1);
			}
			if (japan) {
				drawString_sub(app, ms2[l] + (ss), j + 220, k + 10, 8);
			} else {
				drawString_sub(app, me2[l] + (ss), j + 220, k + 10, 8);
			}

			if (du < 999) {
				du = get_wep_param(app, m, 0);
				wep_exp_gage_draw(app, du, get_have_wep_next_exp(app, app.have_item_list[app.itemIdx]), j + 540, k + 14, 0);
				draw_kazu_str_sub(app, get_have_wep_next_exp(app, app.have_item_list[app.itemIdx]) - du, 1, j + 728, k + KEY_DIR_SC_UP, 1, 8, KEY_DIR_2);
			} else {
				wep_exp_gage_draw(app, 0, 1, j + 540, k + 14, 0);
				minus_draw_str(app, j + 728, k + KEY_DIR_SC_UP, 4, 1, 8, KEY_DIR_2);
			}

			// Page count rounds up, so 13 materials at 6 per page give (13 + 5) / 6 = 3 pages;
			// while a flick jump is pending, its target index sets the page and the scroll offset
			// is 0.
			if (app.menu_flick_jump_idx >= 0) {
				page_window_draw(app, 480, 195, KEY_DIR_14, KEY_DIR_22, (app.mnuMax + 6 - 1) / 6, app.menu_flick_jump_idx / 6, 0, 960);
			} else {
				page_window_draw(app, 480, 195, KEY_DIR_14, KEY_DIR_22, (app.mnuMax + 6 - 1) / 6, app.menu_idx_start / 6, app.menu_pos_add_x, 960);
			}

			// The description window is drawn after the page window, so it lies on top wherever
			// they overlap.
			window_draw(app, 0, KEY_SENSOR_INIT, 960, 136, 1, 3, 100);
			__setColor(app, 0xffffff);

			// The three description lines of the material under menu_csr are skipped when the list
			// is empty or still scrolling horizontally.
			if (app.mnuMax > 0 && app.menu_pos_spd_x == 0) {
				for (n = 0;n < 3;n++) {
					if (japan) {
						drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[app.shop_item_list[app.menu_csr]*3 + n]), 480, 114 + n * KEY_DIR_14, 9);
					} else {
						drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[app.shop_item_list[app.menu_csr]*3 + n]), 480, 114 + n * KEY_DIR_14, 9);
					}
				}
			}

			// Registers the whole screen as drag area 0 before the list is drawn.
			drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

			// j is the list's state argument: 1 during confirm dialogs 3, 5 and 7; 2 during
			// results 4, 6 and 8 when sys_save[KEY_DIR_17] is 0; otherwise 0.
			j = 0;
			if ((app.selOpt == 4 || app.selOpt == 6 || app.selOpt == 8) && app.sys_save[KEY_DIR_17] == 0) {
				j = 2;
			} else if (app.selOpt == 3 || app.selOpt == 5 || app.selOpt == 7) {
				j = 1;
			}
			if (japan) {
				// Six items per page in two columns, using the same grid geometry as the slot
				// cells; 14 is passed as the last argument only while selOpt is 0.
				item_list_draw2(app, 68, 227, 406, 95, 426, 100, app.shop_item_list, item_nam_tbl, app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, j, KEY_DIR_1, 0, app.selOpt == 0 ? 14 : -1);
			} else {
				item_list_draw2(app, 68, 227, 406, 95, 426, 100, app.shop_item_list, e_item_nam_tbl, app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, j, KEY_DIR_1, 0, app.selOpt == 0 ? 14 : -1);
			}

			// selOpt states as drawn here: 1 is the quantity picker, 2 the use confirmation, 3/5/7
			// slot dialogs, 4 deleted, 6/8 applied, 9 upgraded, and 10 or 11 and up not enough
			// gold.
			if (app.selOpt != 0) {
				if (app.selOpt > 2 && app.selOpt != 9 && app.selOpt != 10) {
					// Half-transparent black over the full 960 by 640 screen dims the list behind
					// the dialog.
					fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
					__setColor(app, 0xffffff);
					if (app.selOpt == 3 || app.selOpt == 5 || app.selOpt == 7) {
						// String table row: KEY_DIR_23 for state 3, KEY_DIR_27 for state 7,
						// KEY_DIR_22 for state 5; the message is then formatted with the slot
						// number selEqu.
						j = KEY_DIR_22;
						if (app.selOpt == 3) j = KEY_DIR_23; else if (app.selOpt == 7) j = KEY_DIR_27;

						setFont(0,KEY_DIR_10);
						if (japan) {
							sel_window_draw(app, 0, 205, null, menu_sel_ans_str_tbl[j], 2, app.selAsk, 14, 0);
						} else {
							sel_window_draw(app, 0, 205, null, e_menu_sel_ans_str_tbl[j], 2, app.selAsk, 14, 0);
						}
						__setColor(app, 0xffffff);
						if (japan) {
							ss = string.Format(menu_sel_str_tbl[j][0], get_str_large_num(app, app.selEqu, 1));
						} else {
							ss = string.Format(e_menu_sel_str_tbl[j][0], get_str_large_num(app, app.selEqu, 1));
						}
						drawString_sub(app, ss, 480, 225, 9);

						// For an occupied slot, the parameter id is read from parameter 10 +
						// (selEqu - 1) and its value from 2 + (selEqu - 1); negative values are
						// negated and get an explicit minus, so -5 on a percent id reads as the
						// name, minus sign, 5 and percent.
						if (app.custom_idx_list[app.selEqu] != 0) {
							int DO = get_wep_param(app, m, 10 + (app.selEqu-1));
							if (japan) {
								if (DO == KEY_DIR_ASTER) {
									ss = string.Format("{0}", add_para_name[DO-1]);
								} else if (DO == KEY_DIR_ANA_ALL3 || DO == KEY_DIR_ANA_ALL4) {
									ss = string.Format("時刻が{0}{1}", get_str_large_num(app, get_wep_param(app, m, 2 + (app.selEqu-1)), 1), add_para_name[DO-1]);
								} else if (DO == KEY_DIR_23 || DO == KEY_DIR_24) {
									dp = get_wep_param(app, m, 2 + (app.selEqu-1));
									if (dp >= 0) {
										ss = string.Format("{0}＋{1}", add_para_name[DO-1], get_str_large_num(app, dp, 1));
									} else {
										ss = string.Format("{0}－{1}", add_para_name[DO-1], get_str_large_num(app, dp * -1, 1));
									}
								} else {
									dp = get_wep_param(app, m, 2 + (app.selEqu-1));
									if (dp >= 0) {
										ss = string.Format("{0}＋{1}％", add_para_name[DO-1], get_str_large_num(app, dp, 1));
									} else {
										ss = string.Format("{0}－{1}％", add_para_name[DO-1], get_str_large_num(app, dp * -1, 1));
									}
								}
							} else {
								if (DO == KEY_DIR_ASTER) {
									ss = string.Format("{0}", e_add_para_name[DO-1]);
								} else if (DO == KEY_DIR_ANA_ALL3 || DO == KEY_DIR_ANA_ALL4) {
									ss = string.Format("Time: {0}{1}", get_str_large_num(app, get_wep_param(app, m, 2 + (app.selEqu-1)), 1), e_add_para_name[DO-1]);
								} else if (DO == KEY_DIR_23 || DO == KEY_DIR_24) {
									dp = get_wep_param(app, m, 2 + (app.selEqu-1));
									if (dp >= 0) {
										ss = string.Format("{0}+{1}", e_add_para_name[DO-1], get_str_large_num(app, dp, 1));
									} else {
										ss = string.Format("{0}-{1}", e_add_para_name[DO-1], get_str_large_num(app, dp * -1, 1));
									}
								} else {
									dp = get_wep_param(app, m, 2 + (app.selEqu-1));
									if (dp >= 0) {
										ss = string.Format("{0}+{1}%", e_add_para_name[DO-1], get_str_large_num(app, dp, 1));
									} else {
										ss = string.Format("{0}-{1}%", e_add_para_name[DO-1], get_str_large_num(app, dp * -1, 1));
									}
								}
							}
							if (japan) {
								drawString_sub(app, "現在の付与効果：" + ss, 480, 260, 9);
							} else {
								drawString_sub(app, "Current applied effect: " + ss, 480, 260, 9);
							}
							// i = 1 pushes the fee line one KEY_DIR_21 row further down, below the
							// current-effect line.
							i = 1;
						}

						// No fee line is drawn in state 3, nor in state 7 when the selected
						// material is 71, 72 or USER_KEY_BUTTON_MAX.
						if (app.kajiya_flg != 0 && app.selOpt != 3) {
							if (app.selOpt != 7 || (app.shop_item_list[app.menu_csr] != 71 && app.shop_item_list[app.menu_csr] != 72 && app.shop_item_list[app.menu_csr] != USER_KEY_BUTTON_MAX)) {
								if (japan) {
									drawString_sub(app, "手数料　" + get_str_large_num(app, custom_price_get(app, 0, p, m), 1) + "ゴールド", 480, 225 + KEY_DIR_21 * (1 + i), 9);
								} else {
									drawString_sub(app, "Fee: " + get_str_large_num(app, custom_price_get(app, 0, p, m), 1) + " Gold", 480, 225 + KEY_DIR_21 * (1 + i), 9);
								}
							}
						}

						setFont(0,KEY_DIR_10);
					} else if (app.selOpt == 4 || app.selOpt == 6 || app.selOpt == 8 || app.selOpt >= 11) {
						window_draw(app, 0, 205, 960, 230, 1, 4, 100);
						if (app.selOpt == 4) {
							if (japan) {
								drawString_sub(app, "削除しました。", 480, 307, 9);
							} else {
								drawString_sub(app, "Deleted.", 480, 307, 9);
							}
						} else if (app.selOpt >= 11) {
							if (japan) {
								drawString_sub(app, "ゴールドが足りません。", 480, 307, 9);
							} else {
								drawString_sub(app, "You don't have enough Gold.", 480, 307, 9);
							}
						} else {
							if (japan) {
								// The applied message takes the material's parameter id from
								// item_dat_tbl[selItm][1] and its level from custom_add_lv,
								// formatted by the same id rules as the current-effect line.
								if (item_dat_tbl[app.selItm][1] == KEY_DIR_ASTER) {
									ss = string.Format("{0}が付与されました。", add_para_name[item_dat_tbl[app.selItm][1]-1]);
								} else if (item_dat_tbl[app.selItm][1] == KEY_DIR_ANA_ALL3 || item_dat_tbl[app.selItm][1] == KEY_DIR_ANA_ALL4) {
									ss = string.Format("時刻が{0}{1}が付与されました。", get_str_large_num(app, app.custom_add_lv, 1), add_para_name[item_dat_tbl[app.selItm][1]-1]);
								} else if (item_dat_tbl[app.selItm][1] == KEY_DIR_23 || item_dat_tbl[app.selItm][1] == KEY_DIR_24) {
									if (app.custom_add_lv >= 0) {
										ss = string.Format("{0}＋{1}が付与されました。", add_para_name[item_dat_tbl[app.selItm][1]-1], get_str_large_num(app, app.custom_add_lv, 1));
									} else {
										ss = string.Format("{0}－{1}が付与されました。", add_para_name[item_dat_tbl[app.selItm][1]-1], get_str_large_num(app, app.custom_add_lv * -1, 1));
									}
								} else {
									if (app.custom_add_lv >= 0) {
										ss = string.Format("{0}＋{1}％が付与されました。", add_para_name[item_dat_tbl[app.selItm][1]-1], get_str_large_num(app, app.custom_add_lv, 1));
									} else {
										ss = string.Format("{0}－{1}％が付与されました。", add_para_name[item_dat_tbl[app.selItm][1]-1], get_str_large_num(app, app.custom_add_lv * -1, 1));
									}
								}
							} else {
								if (item_dat_tbl[app.selItm][1] == KEY_DIR_ASTER) {
									ss = string.Format("Applied: {0}.", e_add_para_name[item_dat_tbl[app.selItm][1]-1]);
								} else if (item_dat_tbl[app.selItm][1] == KEY_DIR_ANA_ALL3 || item_dat_tbl[app.selItm][1] == KEY_DIR_ANA_ALL4) {
									ss = string.Format("Applied: time {0}{1}.", get_str_large_num(app, app.custom_add_lv, 1), e_add_para_name[item_dat_tbl[app.selItm][1]-1]);
								} else if (item_dat_tbl[app.selItm][1] == KEY_DIR_23 || item_dat_tbl[app.selItm][1] == KEY_DIR_24) {
									if (app.custom_add_lv >= 0) {
										ss = string.Format("Applied: {0}+{1}.", e_add_para_name[item_dat_tbl[app.selItm][1]-1], get_str_large_num(app, app.custom_add_lv, 1));
									} else {
										ss = string.Format("Applied: {0}-{1}.", e_add_para_name[item_dat_tbl[app.selItm][1]-1], get_str_large_num(app, app.custom_add_lv * -1, 1));
									}
								} else {
									if (app.custom_add_lv >= 0) {
										ss = string.Format("Applied: {0}+{1}%.", e_add_para_name[item_dat_tbl[app.selItm][1]-1], get_str_large_num(app, app.custom_add_lv, 1));
									} else {
										ss = string.Format("Applied: {0}-{1}%.", e_add_para_name[item_dat_tbl[app.selItm][1]-1], get_str_large_num(app, app.custom_add_lv * -1, 1));
									}
								}
							}
							drawString_sub(app, ss, 480, 307, 9);
						}

						// The prompt marker steps through 5 offsets, advancing every 4 ticks:
						// sysTim 9 gives 355 + 2; key 14 is then requested over the whole screen
						// area.
						draw_ptn(app, 57, 860, 355 + app.sysTim/4%5);
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					}
				} else {
					// States 1, 2, 9 and 10 share this larger dialog window and the
					// current-versus-preview strips below it.
					fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
					window_draw(app, 0, 190, 960, 350, 1, 4, 100);
					__setColor(app, 0xffffff);
					setFont(0,KEY_DIR_16);
					if (app.selOpt == 1) {
						if (japan) {
							drawString_sub(app, "いくつ使用しますか?", 480, 203, 9);
							drawString_sub(app, "最大", 688, 203, 8);
							// In this dialog, shop_price_list[0] holds the maximum count offered.
							draw_kazu_str_sub(app, app.shop_price_list[0], 1, 771, 203, 1, 8, KEY_DIR_5);
							drawString_sub(app, "個", 794, 203, 8);
						} else {
							drawString_sub(app, "Use how many?", 480, 203, 9);
							drawString_sub(app, "Max", 688, 203, 8);
							draw_kazu_str_sub(app, app.shop_price_list[0], 1, 771, 203, 1, 8, KEY_DIR_5);
							drawString_sub(app, " ", 794, 203, 8);
						}

						for (n = 0;n < 2;n++) {
							du = 8;
							__setColor(app, 0xffffff);
							// selAsk picks which of the two buttons is highlighted, again only
							// while sys_save[KEY_DIR_17] is non-zero.
							if (n == app.selAsk && app.sys_save[KEY_DIR_17] != 0) {
								du |= 0x4000; __setColor(app, 0xffff00);
							}
							draw_win_cur_area(app, 80 + n * 640, 323, 160, 94, du, 0, 100, 14 + n);
							setFont(0,KEY_DIR_10);
							if (japan) {
								drawString_sub(app, ms1[n], 80 + n * 640 + 80, 358, 9);
							} else {
								drawString_sub(app, me1[n], 80 + n * 640 + 80, 358, 9);
							}
						}

						if (app.kajiya_flg != 0) {
							setFont(0,KEY_DIR_16);
							__setColor(app, 0xffffff);
							if (japan) {
								drawString_sub(app, "手数料", 688, 240, 9);
							} else {
								drawString_sub(app, "Fee", 688, 240, 9);
							}
							draw_ptn(app, 96, 918, 243);
							__setColor(app, 0xffffff);
							// Fee is the per-unit price times the chosen count, so the third
							// material at 3 units gives 50 * 3 = 150; it is not drawn while
							// drag_button_stat_chk(2) returns non-zero.
							if (drag_button_stat_chk(2) == 0) {
								draw_kazu_str_sub(app, kyoka_price_tbl[app.shop_item_list[app.menu_csr]-KEY_DIR_MENU] * app.shop_buy_num_list[app.selUse], 1, 888, 240, 1, 8, KEY_DIR_5);
							}
							setFont(0,KEY_DIR_10);
						}
					} else if (app.selOpt == 2) {
						if (japan) {
							drawString_sub(app, menu_sel_str_tbl[KEY_DIR_21][0], 480, 205, 9);
						} else {
							drawString_sub(app, e_menu_sel_str_tbl[KEY_DIR_21][0], 480, 205, 9);
						}

						for (n = 0;n < 2;n++) {
							du = 8;
							__setColor(app, 0xffffff);
							// genCnt picks which of the two answers is highlighted in the use
							// confirmation.
							if (n == app.genCnt && app.sys_save[KEY_DIR_17] != 0) {
								du |= 0x4000; __setColor(app, 0xffff00);
							}
							draw_win_cur_area(app, USER_KEY_BUTTON_MAX + n * 426, 323, 406, 89, du, 0, 100, 14 + n);
							setFont(0,KEY_DIR_10);
							if (japan) {
								drawString_sub(app, menu_sel_ans_str_tbl[KEY_DIR_21][n], 267 + n * 426, 355, 9);
							} else {
								drawString_sub(app, e_menu_sel_ans_str_tbl[KEY_DIR_21][n], 267 + n * 426, 355, 9);
							}
						}

						__setColor(app, 0xffffff);
						if (japan) {
							ss = "使用個数：" + get_str_large_num(app, app.shop_buy_num_list[app.selUse], 1) + "個";
						} else {
							ss = "Item(s) used: " + get_str_large_num(app, app.shop_buy_num_list[app.selUse], 1) + "";
						}
						drawString_sub(app, ss, 480, 255, 9);

						if (app.kajiya_flg != 0) {
							if (japan) {
								drawString_sub(app, "手数料　" + get_str_large_num(app, kyoka_price_tbl[app.shop_item_list[app.menu_csr]-KEY_DIR_MENU] * app.shop_buy_num_list[app.selUse], 1) + "ゴールド", 480, 290, 9);
							} else {
								drawString_sub(app, "Fee: " + get_str_large_num(app, kyoka_price_tbl[app.shop_item_list[app.menu_csr]-KEY_DIR_MENU] * app.shop_buy_num_list[app.selUse], 1) + " Gold", 480, 290, 9);
							}
						}
					} else {
						if (japan) {
							if (app.selOpt == 10) {
								drawString_sub(app, "ゴールドが足りません。", 480, 345, 9);
							} else {
								drawString_sub(app, "強化しました。", 480, 345, 9);
							}
						} else {
							if (app.selOpt == 10) {
								drawString_sub(app, "You don't have enough Gold.", 480, 345, 9);
							} else {
								drawString_sub(app, "Upgraded.", 480, 345, 9);
							}
						}

						draw_ptn(app, 57, 860, 435 + app.sysTim/4%5);
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					}

					setFont(0,KEY_DIR_10);

					// This is the current stat strip, as in list mode; for states 1, 2 and 10 a
					// second strip below it shows the values after the chosen materials are used.
					window_draw(app, 0, 540, 960, 100, 1, 3, 100);
					du = get_wep_param(app, m, 1);
					if (du > 0) {
						ss = get_str_large_num(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 1), 1) + "＋" + get_str_large_num(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 2), 1);
					} else {
						ss = get_str_large_num(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 1), 1);
					}
					__setColor(app, 0xffffff);
					if (japan) {
						drawString_sub(app, ms2[l] + (ss), 220, 550, 8);
					} else {
						drawString_sub(app, me2[l] + (ss), 220, 550, 8);
					}

					if (du < 999) {
						du = get_wep_param(app, m, 0);
						wep_exp_gage_draw(app, du, get_have_wep_next_exp(app, app.have_item_list[app.itemIdx]), 540, 554, 0);
						draw_kazu_str_sub(app, get_have_wep_next_exp(app, app.have_item_list[app.itemIdx]) - du, 1, 728, 552, 1, 8, KEY_DIR_2);
					} else {
						wep_exp_gage_draw(app, 0, 1, 540, 554, 0);
						minus_draw_str(app, 728, 552, 4, 1, 8, KEY_DIR_2);
					}

					if (app.selOpt <= 2 || app.selOpt == 10) {
						if (app.selOpt == 1) {
							// The quantity roller is set up and drawn only in state 1;
							// itemIdxStaBk is passed by reference, so the roller call can change
							// it.
							dram_area_set(2, 321, 235, 271, 185, 400, 362);
							dram_roll_item_draw(app, 2, 321, 235, ref app.itemIdxStaBk, 1, 6);
						}
						// Three arrows between the two strips move upward through 4 offsets as
						// sysTim advances.
						draw_ptn_sub2(app, 251, 360, 578 - app.sysTim/4%4, 80, 80, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						draw_ptn_sub2(app, 251, 580, 578 - app.sysTim/4%4, 80, 80, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						draw_ptn_sub2(app, 251, 700, 578 - app.sysTim/4%4, 80, 80, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						// Preview level is the current level plus the gained custom_add_lv, and
						// that gain is passed as dp to get_have_wep_atk and get_have_wep_next_exp;
						// e.g. base 3 plus 2 shows values for level 5.
						du = app.custom_base_lv + app.custom_add_lv;
						dp = app.custom_add_lv;
						if (du > 0) {
							ss = get_str_large_num(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 1), 1) + "＋" + get_str_large_num(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 2, dp), 1);
						} else {
							ss = get_str_large_num(app, get_have_wep_atk(app, app.have_item_list[app.itemIdx], 1), 1);
						}
						__setColor(app, 0xffffff);
						if (japan) {
							drawString_sub(app, ms2[l] + (ss), 220, 606, 8);
						} else {
							drawString_sub(app, me2[l] + (ss), 220, 606, 8);
						}

						if (du < 999) {
							// Preview experience is base plus gained minus custom_sub_exp, e.g. 30
							// + 100 - 60 = 70, drawn against the next-level total after the dp
							// gain.
							du = app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp;
							wep_exp_gage_draw(app, du, get_have_wep_next_exp(app, app.have_item_list[app.itemIdx], dp), 540, 610, 0);
							draw_kazu_str_sub(app, get_have_wep_next_exp(app, app.have_item_list[app.itemIdx], dp) - du, 1, 728, 608, 1, 8, KEY_DIR_2);
						} else {
							wep_exp_gage_draw(app, 0, 1, 540, 610, 0);
							minus_draw_str(app, 728, 608, 4, 1, 8, KEY_DIR_2);
						}
					}
				}
			}
		}

		/* 手数料 */
		if (app.kajiya_flg != 0) {
			// The gold panel window starts at x 750; the amount read through sint_get from
			// scr_hensu at 308 is drawn beside pattern 96, the same pattern shown next to the fee.
			j = 598;
			window_draw(app, j + 152, 0, 210, KEY_DIR_ALL, 1, 4, 100);
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			__setColor(app, 0xffffff);

			draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, j + 152 + 152, KEY_DIR_1, 1, 8, KEY_DIR_2);
			draw_ptn(app, 96, j + 152 + 175, 14);
		}
	}
}
