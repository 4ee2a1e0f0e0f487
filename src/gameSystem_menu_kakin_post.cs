/*
 * Runs several menu screens over the shared GameLib state: leaving the system menu, the kakin shop
 * menu, a paged weapon list used for check-in, take-back and identification, and the zukan list
 * setup. The kakin shop and zukan screens register ctrl, draw and ret callbacks through add_menu.
 * post_item_list_set fills have_item_list. menu_post_ctrl then steps a selEqu state (0 list, 1
 * confirm, 2 result, 3 not enough Gold, 4 leave question), and menu_post_draw renders from the
 * same fields. Checked-in weapons are kept as 10-short records from scr_hensu[2900], with their
 * count in scr_hensu[2880]; post_item_end writes them and post_item_receive moves them back.
 */
using UnityEngine;
public partial class gameSystem {
	/// <summary>
	/// Rows of seven floats: position x, y, z, then Euler angles, then field of view;
	/// menu_zukan_init reads only row 0.
	/// </summary>
	public float[,] zukan_cam_tbl;
	/// <summary>
	/// Identification fee, indexed by scr_hensu[97]; both menu_post_ctrl and menu_post_draw use the
	/// same index, so the charged and shown fees match.
	/// </summary>
	public int[] kantei_price_tbl;
	/// <summary>
	/// Display order for the zukan list; every entry gets a list slot in menu_zukan_init, and
	/// entries below -1 are kept without a name.
	/// </summary>
	public short[] mon_zukan_narabi_tbl;
	/// <summary>
	/// English names, indexed by the same monster numbers as monster_name_tbl.
	/// </summary>
	public string[] e_monster_name_tbl;
	// Monster names by number (monster_dat_tbl2).
	public string[] monster_name_tbl = {
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		"ゴブリン", "オオコウモリ", "オーガ" };
	/// <summary>
	/// While efe_draw_flg is set, only the return sound is suppressed. A nonzero genCnt is cleared
	/// first, so the menu is left on a later call. Otherwise the selection goes back to the main
	/// menu grid or, when btl_jump is set, to the battle selection before kill_menu.
	/// </summary>
	private void menu_sys_ret(GameLib app) {
		if(app.efe_draw_flg == 0) {
			if(app.genCnt != 0) {
				app.genCnt = 0;
			} else {
				if(app.btl_jump == 0) {
					app.sftKeyChg2 = 0;
					sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
					app.selSys = 0;
					app.selGrp = 0;
					app.selOpt = 0;
				} else {
					app.btl_jump = 0;
					app.sftKeyChg=0;
					app.sftKeyChg2 = 6;
			
					sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
			
					app.ply_stat_draw_flg = 1;
					app.sync_time = 80;
					app.ply_stat_draw_flg = 2;
					shared_data.key_spr_not_draw = 1;

					shared_data.sys_window_flg |= KEY_DIR_18;
					menu_bup_sub_img_del(app);
				}
				if(japan) {
  				app.menu_title = "メニュー";
				} else {
  				app.menu_title = "Menu";
				}
				kill_menu();
			}
		} else {
			menu_ret_snd_cancel_flg = 1;
		}
	}
	/// <summary>
	/// selSys is saved in selOptSta so menu_kakin_ret can restore it when the shop closes; the shop
	/// opens with kakin_shop_flg 1.
	/// </summary>
	private void menu_kakin_init(GameLib app) {
		app.selOptSta = app.selSys;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.sftKeyChg = 4;
		app.sftKeyChg2 = 0;
		app.player_max = (sbyte)player_num_get(app);
		kakin_sel_ctrl_init(app, 0);
		app.kakin_shop_flg = 1;
		app.cptDrw |= 0x4000000;
		// Both the ctrl and ret callbacks run kakin_chk_ctrl, so shop input is processed on the
		// return path as well.
		add_menu(menu_kakin_ctrl, menu_kakin_draw, menu_kakin_ret);
		analytics_send_idx(app, KEY_DIR_MAX, 1L);
		app.selEqu = 0;
		if(japan) {
			app.menu_title = "ＧＳＰショップ";
		} else {
			app.menu_title = "GSP shop";
		}
		app.sub_cock_draw_cancel_flg = 1;
	}
	private void menu_kakin_ctrl(GameLib app) {
		kakin_chk_ctrl(app);
	}
	private void menu_kakin_draw(GameLib app) {
		app.cptDrw |= 0x4000000;
		// While the shop is at its top level (flag 1, selSys 0), sftKeyChg is reset to 3 every
		// frame, replacing the 4 set in menu_kakin_init.
		if(app.kakin_shop_flg == 1 && app.selSys==0) {
            app.sftKeyChg = 3;
		}
	}
	private void menu_kakin_ret(GameLib app) {
		kakin_chk_ctrl(app);
		menu_ret_snd_cancel_flg = 1;
		// The shop closes only once kakin_shop_flg is 99; any other value keeps it open.
		if (app.kakin_shop_flg == 99) {
			app.selOpt = 1;
			app.kakin_shop_flg = 0;
			app.selSys = app.selOptSta;
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			app.sub_cock_draw_cancel_flg = 0;
			if(japan) {
  				app.menu_title = "メニュー";
			} else {
  				app.menu_title = "Menu";
			}
			kill_menu();
		}
	}
	/// <summary>
	/// Entries below 0x60 index bag slots scr_hensu[1700 + i], whose high byte is a param number
	/// and low byte an item offset from 0x73; -1 marks an empty slot. Entries from 0x60 up encode
	/// an equipped weapon as 0x60 + character * 4 + slot, e.g. character 2, slot 3 gives 0x60 + 8 +
	/// 3 = 0x6B. Mode 0 lists equipped and bag weapons whose KEY_DIR_1 param is 0 and KEY_DIR_2
	/// param nonzero; mode 1 lists bag weapons whose KEY_DIR_1 param is nonzero.
	/// </summary>
	private void post_item_list_set(GameLib app, int mode) {
		int i;
		int count = 0;
		app.have_item_list_max = 0;
		if(mode == 0) {
			for(i=0; i<player_num_get(app); i++) {
				for(int j=0; j<4; j++) {
					int item = get_chr_wep_item_no(app, app.scr_hensu[269 + i], j);
					int param = get_chr_wep_param_no(app, app.scr_hensu[269 + i], j);
					// Only item numbers 0x73 to 0xC2 count as equipped weapons for this list.
					if (item >= 0x73 && item < 0xc3 && get_wep_param(app, param, KEY_DIR_2) !=  0) {
						app.have_item_list[app.have_item_list_max++] = (short)(0x60 + app.scr_hensu[269 + i] * 4 + j);
						count++;
					}
				}
			}
		}
		for(i=0; i<0x60; i++) {
			if (app.scr_hensu[1700 + i] != -1) {
				if((mode == 0 && get_wep_param(app,  (short) (app.scr_hensu[1700 + i] >> 8 & 0xff), KEY_DIR_1) == 0 && get_wep_param(app, (short) (app.scr_hensu[1700 + i] >> 8 & 0xff), KEY_DIR_2) != 0) || (mode == 1 && get_wep_param(app, (short) (app.scr_hensu[1700 + i] >> 8 & 0xff), KEY_DIR_1) != 0)) {
					app.have_item_list[app.have_item_list_max++] = (short)(i);
				}
			}
		}
		// Only mode 0 is sorted; count tells wep_sort_list how many equipped entries sit at the
		// front.
		if (mode == 0) {
			wep_sort_list(app, app.have_item_list, count, app.have_item_list_max);
		}
	}
	/// <summary>
	/// Decodes the selected entry into param number g and item number df the same way
	/// menu_post_draw does. The param record lies at scr_hensu[1796 + (g - 1) * 9], so g must be 1
	/// to 96; e.g. g = 3 gives 1814. The store record starts at 2900 + count * 10, e.g. count 2
	/// gives 2920.
	/// </summary>
	private void post_item_end(GameLib app, int mode) {
		int i;
		int j = 0;
		int g = 0;
		int db = 0;
		int dc;
		int df;
		if (app.have_item_list[app.itemIdx] >= 0x60) {
			g = get_chr_wep_param_no(app, (app.have_item_list[app.itemIdx] - 0x60) / 4, (app.have_item_list[app.itemIdx] - 0x60) % 4);
			df = get_chr_wep_item_no(app, (app.have_item_list[app.itemIdx] - 0x60) / 4, (app.have_item_list[app.itemIdx] - 0x60) % 4);
		} else {
			g = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xff);
			df = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff) + 0x73;
		}
		dc = g - 1;
		if (dc >= 0 && dc < 96) {
			dc = 1796 + dc * 9;
			j = 2900 + app.scr_hensu[2880] * 10;
			// The KEY_DIR_2 param is cleared for any valid g, before the mode check.
			set_wep_param(app, g, KEY_DIR_2, 0);
			if(mode == 0) {
				for(i=0; i<9; i++) {
					app.scr_hensu[j + i] = app.scr_hensu[dc + i];
				}
				// After the loop i is 9, so the item number fills the tenth short of the record,
				// which post_item_receive reads back.
				app.scr_hensu[j + i] = (short)df;
				app.scr_hensu[2880]++;
				// A bag weapon is removed from the bag; an equipped weapon is taken off its
				// character through item_soubi_sub instead.
				if (app.have_item_list[app.itemIdx] < 0x60) {
					del_have_wep_item_list(app, app.have_item_list[app.itemIdx], 0);
				} else {
					db = get_chr_wep_pos(app, (app.have_item_list[app.itemIdx] - 0x60) / 4, (app.have_item_list[app.itemIdx] - 0x60) % 4);
					item_soubi_sub(app, db, 9999, (app.have_item_list[app.itemIdx] - 0x60) / 4, -1, 0, 2);
				}
				del_have_wep_item_list(app, -1, 1);
				post_item_list_set(app, 0);
				// Keeps the page start valid after the list shrinks: with max 16 and start 16,
				// start becomes 16, equals max, so it drops to 8 and the cursor moves up one; with
				// max 17 it stays 16.
				if (app.have_item_list_max <= 8) {
					app.itemIdxSta = 0;
				} else {
					if (app.itemIdxSta + 8 > app.have_item_list_max) {
						app.itemIdxSta = app.have_item_list_max / 8 * 8;
						if (app.itemIdxSta == app.have_item_list_max) {
							app.itemIdxSta -= 8;
							app.itemIdx--;
						}
					}
				}
				while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max) {
					app.itemIdx--;
				}
			}
		}
	}
	/// <summary>
	/// Each stored record is added back as a bag weapon. The 9 saved param shorts are then copied
	/// into the record of whatever param number the new bag entry received. The store is then
	/// emptied.
	/// </summary>
	private void post_item_receive(GameLib app){
		for (int hh = 0; hh < app.scr_hensu[2880]; hh++) {
			int j, dc, de;
			int g = 2900 + hh * 10;
			de = add_have_wep_item(app, app.scr_hensu[g + 9], 2, new short[]{});
			int h = (short)(app.scr_hensu[1700 + de] >> 8 & 0xff);
			dc = h - 1;
			if (dc >= 0 && dc < 96) {
				dc = 1796 + dc * 9;
				for (j = 0; j < 9; j++) {
					app.scr_hensu[dc + j] = app.scr_hensu[g + j];
				}
			}
		}
		app.scr_hensu[2880] = 0;
	}
	/// <summary>
	/// mode 0 is the weapon screen, with mode2 0 for check-in and 1 for choosing; mode 1 is
	/// identification. mode2 is kept in selMnu for menu_post_ctrl.
	/// </summary>
	private void menu_post_init(GameLib app, int mode, int mode2){
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		if(japan) {
		if(mode == 0) {
			if(mode2 == 0) {
				app.menu_title = "武器預かり";
			} else {
				app.menu_title = "武器選択";
			}
		} else {
			app.menu_title = "鑑定所";
		}
		} else {
		if(mode == 0) {
			if(mode2 == 0) {
				app.menu_title = "Weapon check-in";
			} else {
				app.menu_title = "Choose a weapon";
			}
		} else {
			app.menu_title = "Identification";
		}
		}
		app.selEqu = 0;
		app.selMnu = mode2;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		post_item_list_set(app, mode);
		menu_flick_init(app);
		page_window_touch_init(app);
		// Cleared here; menu_post_ctrl sets it to 1 when a check-in or identification is carried
		// out.
		app.scr_hensu[2852] = 0;
	}
	private void menu_post_ctrl(GameLib app, int mode){
		int i;
		// j holds the action chosen this frame: 1 leave, 2 finish the weapon step, 3 finish
		// identification; it is applied at the end.
		int k = 0;
		int j = 0;
		if(mode == 0) {
			app.cptDrw |= 0x1000000;
		} else {
			app.cptDrw |= 0x20000;
		}
		// SOFT1 works as back: from the list it leaves check-in at once, or asks first (selEqu 4)
		// in the other list modes.
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app, 0xe, 1);
			if (app.selEqu == 0) {
				if (app.selMnu == 0) {
					j = 1;
				} else {
					app.selEqu = 4;
					app.selAsk = 0;
				}
			} else {
				if (app.selEqu == 2) {
					if (mode == 0) {
						j = 2;
					} else {
						j = 3;
					}
				} else {
					if (app.selEqu == 3 || app.selEqu == 4) {
						app.selEqu = 0;
					} else {
						app.selEqu--;
					}
				}
			}
		} else {
			if (app.selEqu == 0) {
				// Start index of the last page: 17 items give 16, 16 items give 16 and then 8,
				// since a full last page would otherwise start past the end.
				i = app.have_item_list_max / 8 * 8;
				if (i == app.have_item_list_max) {
					i -= 8;
				}
				int h = menu_flick_chk(app, app.itemIdxSta, i);
				if (h == 0) {
					// Page count is a ceiling division, e.g. 17 items give 3 pages.
					h = page_window_touch_ctrl(app, 480, 195, 28, 36, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
					if (h > 0) {
						if ((h - 1) != app.itemIdxSta / 8) {
							snd_req_sub(app, 0xd, 1);
							menu_flick_set(app, h - 1, app.itemIdxSta, 8, 0);
						} else {
							page_window_touch_init(app);
						}
					}
				} else if (h == 2) {
					menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
				} else if (h == 3) {
					menu_flick_set(app, i / 8, app.itemIdxSta, 8, 1);
				}
				if (h == 0) {
					// A direct row key moves the cursor to that row of the page; pressing the row
					// already under the cursor counts as selecting it.
					if((app.joyCnt & 0x4c9L) == 0 && (app.joyTrg & 4177920L) != 0) {
						i = get_sc_key_idx(app.joyTrg & 4177920L) +  app.itemIdxSta;
						if (app.itemIdx != i) {
							snd_req_sub(app, 0xc, 1);
							app.itemIdx = i;
						} else {
							k = 1;
						}
					}
					if (((app.joyTrg & _KEY_DIR_SELECT) != 0 || k != 0) && app.have_item_list_max > 0) {
						snd_req_sub(app, 0xd, 1);
						if(mode == 0) {
							// In check-in the confirmation opens only while fewer than 5 records
							// are stored, so the store holds at most 5.
							if (app.selMnu != 0 || app.scr_hensu[2880] < 5) {
								app.selEqu = 1;
								app.selAsk = 1;
							}
						} else {
							app.selEqu = 1;
							app.selAsk = 1;
						}
					} else {
						i = app.itemIdx;
						item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
					}
				}
				i = app.itemIdxSta;
				// After a flick, the cursor either jumps to the requested page and row or moves by
				// the same amount as the page start, then is clamped to the last item.
				h = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
				if (h != 0) {
					if (app.menu_flick_jump_idx >= 0) {
						app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
						if (app.menu_flick_jump_csr >= 0) {
							app.itemIdx = app.menu_flick_jump_csr;
						}
						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					} else {
						app.itemIdx += (app.itemIdxSta - i);
					}
					if (app.itemIdx >= app.have_item_list_max) {
						app.itemIdx = app.have_item_list_max - 1;
					}
				}
			} else {
				// selAsk 0 means no and 1 yes; no goes back to the list from either question.
				if (app.selEqu == 1 || app.selEqu == 4) {
					if((app.joyCnt & 0x4c9L) == 0 && (app.joyTrg & 49152L) != 0) {
						app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
						k = 1;
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || k != 0) {
						snd_req_sub(app, 0xd, 1);
						if (app.selAsk == 0) {
							if (app.selEqu == 4) {
								app.selEqu = 0;
							} else {
								app.selEqu--;
							}
						} else {
							if (app.selEqu == 4) {
								j = 1;
							} else{
								// Gold is read from scr_hensu[308] through sint_cmp; less than the
								// fee leads to the not-enough-Gold window without charging.
								if(mode == 1 && sint_cmp(app, app.scr_hensu, 308, kantei_price_tbl[app.scr_hensu[97]]) < 0) {
									app.selEqu = 3;
								} else {
									app.selEqu = 2;
									if (mode == 1) {
										hen_gold_add(app, kantei_price_tbl[app.scr_hensu[97]] * -1);
										// kantei_data keeps the item number in [0], the param
										// number in [2] and param 1 in [1], shown as the "+N"
										// suffix in the result.
										app.kantei_data[0] = (short)((short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff) + 0x73);
										app.kantei_data[2] = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xff);
										app.kantei_data[1] = (short)get_wep_param(app, app.kantei_data[2], 1);
									}
								}
							}
						}
					} else{
						if ((app.joyCnt & 192L) != 0) {
							snd_req_sub(app, 0xc, 1);
							// Left or right toggles the answer between 0 and 1.
							app.selAsk = app.selAsk + 1 & 1;
						}
					}
				} else{
					if (app.selEqu == 2 || app.selEqu == 3) {
						if ((app.joyTrg & 17408L) != 0) {
							snd_req_sub(app, 0xd, 1);
							if (app.selEqu == 2) {
								if (mode == 0) {
									j = 2;
								} else {
									j = 3;
								}
							} else {
								app.selEqu = 0;
							}
						}
					}
				}
			}
		}
		if (j != 0) {
			// post_item_end gets selMnu as its mode, so records are stored only for check-in.
			if (j == 2) {
				post_item_end(app, app.selMnu);
				if (app.selMnu == 0) {
					app.scr_hensu[2852] = 1;
				}
			}else if (j == 3) {
				app.scr_hensu[2852] = 1;
				// Params 0xE and 0xF of the identified weapon are cleared, the list is rebuilt,
				// and the page start and cursor are clamped as in post_item_end.
				set_wep_param(app, app.kantei_data[2], 0xe, 0);
				set_wep_param(app, app.kantei_data[2], 0xf, 0);
				post_item_list_set(app, mode);
				if (app.have_item_list_max <= 8) {
					app.itemIdxSta = 0;
				} else {
					if (app.itemIdxSta + 8 > app.have_item_list_max) {
						app.itemIdxSta = app.have_item_list_max / 8 * 8;
						if (app.itemIdxSta == app.have_item_list_max) {
							app.itemIdxSta -= 8;
							app.itemIdx--;
						}
					}
				}
				while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max) {
					app.itemIdx--;
				}
				// Resetting j keeps the identification screen open after a result.
				j = 0;
			} 
			// Only actions 1 and 2 set scr_hensu[276] and [277] and not_flip_cnt; identification
			// leaves them as they are.
			if (j != 0) {
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
			}
			// Any action returns to the list state and resets selMnu to 0.
			app.selEqu = 0;
			app.selMnu = 0;
		}		
	}
	private void menu_post_draw(GameLib app, int mode){
		int i;
		int j;
		int g = 14;
		draw_menu_back(app);
		menu_title_draw(app, 0, 0);
		if (mode == 1) {
			g = KEY_DIR_4;
		}		
		// While a flick jump is pending, the page indicator shows the target page without the
		// slide offset.
		if (app.menu_flick_jump_idx >= 0) {
			page_window_draw(app, 480, 195, 28, 36, (app.have_item_list_max + 8 - 1) / 8, app.menu_flick_jump_idx / 8, 0, 960);
		} else {
			page_window_draw(app, 480, 195, 28, 36, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8, app.menu_pos_add_x, 960);
		}
		window_draw(app, 0, KEY_SENSOR_INIT, 960, 0x88, 1, 3, 100);
		__setColor(app, 0xffffff);
		// The detail text is drawn only when the list has items and no horizontal slide is under
		// way.
		if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0) {
			if (app.have_item_list[app.itemIdx] >= 0x60) {
				i = get_chr_wep_item_no(app, (app.have_item_list[app.itemIdx] - 0x60) / 4, (app.have_item_list[app.itemIdx] - 0x60) % 4);
				j = get_chr_wep_param_no(app, (app.have_item_list[app.itemIdx] - 0x60) / 4, (app.have_item_list[app.itemIdx] - 0x60) % 4);
			} else {
				i = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff) + 0x73;
				j = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xff);
			}
			// In identification the real description is hidden and fixed text is shown instead.
			if (mode == 0) {
				if(japan) {
				drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[i * 3]), 480, 0x51, 9);
				} else {
				drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[i * 3]), 480, 0x51, 9);
				}
				wep_option_setumei_draw(app, KEY_DIR_3, 0x6d, j);
			} else{
				if(japan) {
				drawString_sub(app, "未鑑定の武器", 480, 0x72, 9);
				} else {
				drawString_sub(app, "Unidentified weapon", 480, 0x72, 9);
				}
			}
		}
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width , screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		if(japan) {
		item_list_draw2(app, 68, 227, 406, 0x5f, 426, 100, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, g, 0, (app.selEqu == 0 ? 14 : -1));
		} else {
		item_list_draw2(app, 68, 227, 406, 0x5f, 426, 100, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, g, 0, (app.selEqu == 0 ? 14 : -1));
		}
		if (app.selEqu > 0) {
			if (app.selEqu == 1) {
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
				if (mode == 0) {
					if(japan) {
					if (app.selMnu == 0) {
						sel_window_draw(app, 0, 0xcd, menu_sel_str_tbl[KEY_DIR_MENU], menu_sel_ans_str_tbl[KEY_DIR_MENU], 2, app.selAsk, 14, 0);
					} else {
						sel_window_draw(app, 0, 0xcd, menu_sel_str_tbl[KEY_DIR_SHARP], menu_sel_ans_str_tbl[KEY_DIR_SHARP], 2, app.selAsk, 14, 0);
					}
					} else {
					if (app.selMnu == 0) {
						sel_window_draw(app, 0, 0xcd, e_menu_sel_str_tbl[KEY_DIR_MENU], e_menu_sel_ans_str_tbl[KEY_DIR_MENU], 2, app.selAsk, 14, 0);
					} else {
						sel_window_draw(app, 0, 0xcd, e_menu_sel_str_tbl[KEY_DIR_SHARP], e_menu_sel_ans_str_tbl[KEY_DIR_SHARP], 2, app.selAsk, 14, 0);
					}
					}
				} else{
					if(japan) {
						sel_window_draw(app, 0, 0xcd, menu_sel_str_tbl[KEY_DIR_ASTER], menu_sel_ans_str_tbl[KEY_DIR_ASTER], 2, app.selAsk, 14, 0);
					} else {
						sel_window_draw(app, 0, 0xcd, e_menu_sel_str_tbl[KEY_DIR_ASTER], e_menu_sel_ans_str_tbl[KEY_DIR_ASTER], 2, app.selAsk, 14, 0);
					}
					__setColor(app, 0xffffff);
					setShadowColor(app, 0);
					if(japan) {
					drawString_sub(app, "鑑定料　" + get_str_large_num(app, kantei_price_tbl[app.scr_hensu[97]], 1) + "ゴールド", 480, 0x115, 9);
					} else {
					drawString_sub(app, "Identification fee: " + get_str_large_num(app, kantei_price_tbl[app.scr_hensu[97]], 1) + " Gold", 480, 0x115, 9);
					}
				}
			} else{
				if (app.selEqu == 2) {
					if (mode == 0) {
						fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
						window_draw(app, 0, 0xcd, 960, 230, 1, 4, 100);
						__setColor(app, 0xffffff);
						setShadowColor(app, 0);
						if(japan) {
						if (app.selMnu == 0) {
							drawString_sub(app, "選択した武器を預けました。", 480, 0x133, 9);
						} else {
							drawString_sub(app, "選択した武器を持ち帰ります。", 480, 0x133, 9);
						}
						} else {
						if (app.selMnu == 0) {
							drawString_sub(app, "The selected weapon has been checked in.", 480, 0x133, 9);
						} else {
							drawString_sub(app, "You can take back the selected weapon.", 480, 0x133, 9);
						}
						}
						// sysTim / 4 % 5 cycles the frame through patterns 355 to 359, one step
						// every 4 ticks.
						draw_ptn(app, 57, 860, 355 + app.sysTim / 4 % 5);
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width , screen_height, 1, 2);
					} else {
						fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
						window_draw(app, 0, 0xcd, 960, 230, 1, 4, 100);
						__setColor(app, 0xffffff);
						setShadowColor(app, 0);
						if(japan) {
						drawString_sub(app, "【鑑定結果】", 480, 0xeb, 9);
						} else {
						drawString_sub(app, "【Result】", 480, 0xeb, 9);
						}
						__setColor(app, col_tbl[get_have_wep_col_num(app, app.kantei_data[2])]);
						string gg;
						if(japan) {
							// The "+N" suffix is added only when param 1 is above zero.
							if (app.kantei_data[1] <= 0) {
								gg = item_nam_tbl[app.kantei_data[0]];
							} else {
								gg = string.Format("{0}＋{1}", item_nam_tbl[app.kantei_data[0]], get_str_large_num(app, app.kantei_data[1], 1));
							}
						} else {
							if (app.kantei_data[1] <= 0) {
								gg = e_item_nam_tbl[app.kantei_data[0]];
							} else {
								gg = string.Format("{0}+{1}", e_item_nam_tbl[app.kantei_data[0]], get_str_large_num(app, app.kantei_data[1], 1));
							}
						}
						drawString_sub(app, gg, 480, 0x11d, 9);
						i = get_item_icon(app.kantei_data[0]);
						if (i >= 0) {
							// The icon sits left of the centred name: x = 480 - width / 2 - 38.
							draw_ptn_sub2(app, i, 480 - get_str_width(gg) / 2 - 40 + 2, 279, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						}
						__setColor(app, 0xffffff);
						// The option row is centred by slot count: 440 - (n - 1) * 60, e.g. 3
						// slots start at 320.
						wep_option_draw(app, 440 - (get_wep_slot_num(app, app.kantei_data[2]) - 1) * 60, 355, app.kantei_data[2], 2);
						draw_ptn(app, 57, 860, 355 + app.sysTim / 4 % 5);
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width , screen_height, 1, 2);
					}
				} else {
					if (app.selEqu == 3) {
						fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
						window_draw(app, 0, 0xcd, 960, 230, 1, 4, 100);
						__setColor(app, 0xffffff);
						setShadowColor(app, 0);
						if(japan) {
						drawString_sub(app, "ゴールドが足りません。", 480, 0x133, 9);
						} else {
						drawString_sub(app, "You don't have enough Gold.", 480, 0x133, 9);
						}
						draw_ptn(app, 57, 860, 355 + app.sysTim / 4 % 5);
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width , screen_height, 1, 2);
					} else {
						if (app.selEqu == 4) {
							fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
							if(japan) {
								sel_window_draw(app, 0, 0xcd, menu_sel_str_tbl[KEY_DIR_ANA_ALL2], menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL2], 2, app.selAsk, 14, 0);
							} else {
								sel_window_draw(app, 0, 0xcd, e_menu_sel_str_tbl[KEY_DIR_ANA_ALL2], e_menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL2], 2, app.selAsk, 14, 0);
							}
						}
					}
				}
			}
		}
		// The identification screen also shows the current Gold from scr_hensu[308] in a small
		// top-right window.
		if (mode == 1) {
			int kk = 598;
			window_draw(app, kk + 152, 0, 210, 0x37, 1, 4, 100);
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			__setColor(app, 0xffffff);
			draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, kk + 152 + 152, KEY_DIR_1, 1, 8, 16);
			draw_ptn(app, 96, kk + 152 + 175, 14);
		}
	}
	/// <summary>
	/// Empty body; menu_kantei_ctrl and menu_kantei_draw below are empty too, and the
	/// identification screen runs through the menu_post_* methods with mode 1.
	/// </summary>
	private void menu_kantei_init(GameLib app){

	}
	private void menu_kantei_ctrl(GameLib app){

	}
	private void menu_kantei_draw(GameLib app){

	}
	/// <summary>
	/// Every entry of mon_zukan_narabi_tbl gets a slot, so have_item_list_max ends equal to the
	/// table length. A slot stays -1 unless the entry is below -1 or its flag bit number * 2 (in
	/// 100 bytes of scr_flg from 1331) is set. For monster 31 the bits are 62 and 63.
	/// shop_price_list is 1 when the second bit, number * 2 + 1, is clear.
	/// </summary>
	private void menu_zukan_init(GameLib app){
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.have_item_list_max = 0;
		app.genCnt = 0;
		app.selAsk = 0;
		app.selGrp = 0;
		int i;
		for (i=0; i<6; i++) {
			app.now_monster_group_tbl[i] = -1;
		}
		int bb = mon_zukan_narabi_tbl.Length;
		for (i=0; i<bb; i++) {
			app.have_item_list[app.have_item_list_max] = -1;
			app.shop_price_list[app.have_item_list_max] = 0;
			if (mon_zukan_narabi_tbl[i] < -1 || byte_bit_get(app, app.scr_flg, 1331, 100, mon_zukan_narabi_tbl[i] << 1) != 0) {
				app.have_item_list[app.have_item_list_max] =  mon_zukan_narabi_tbl[i];
				if (mon_zukan_narabi_tbl[i] > -1) {
					if(japan) {
						app.menu_one_page_data[app.have_item_list_max] = monster_name_tbl[mon_zukan_narabi_tbl[i]];
					} else {
						app.menu_one_page_data[app.have_item_list_max] = e_monster_name_tbl[mon_zukan_narabi_tbl[i]];
					}
					if (byte_bit_get(app, app.scr_flg, 1331, 100, (mon_zukan_narabi_tbl[i] << 1) + 1) == 0) {
						app.shop_price_list[app.have_item_list_max] = 1;
					}
				}
			}
			app.have_item_list_max++;
		}
		dram_roll_init(0, 1, 300, 0x106, app.have_item_list, app.menu_one_page_data, null, 300, 60, app.have_item_list_max, 5, -2, 2);
		app.sub_cock_draw_cancel_flg = 1;
		i = 0;
		// The camera uses row 0 of zukan_cam_tbl; Quaternion.Euler takes the angle columns in
		// degrees.
		_cam = new Vector3(zukan_cam_tbl[i,0],zukan_cam_tbl[i,1],zukan_cam_tbl[i,2]);
		_rot = Quaternion.Euler(zukan_cam_tbl[i,3],zukan_cam_tbl[i,4],zukan_cam_tbl[i,5]);
		field_of_view = zukan_cam_tbl[i,6];
		sel_ctrl_init(app, 0, app.selAsk, 2);
		add_menu(menu_zukan_ctrl, menu_zukan_draw, menu_zukan_ret);
	}
}
