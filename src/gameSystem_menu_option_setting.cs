/*
 * Draws and drives the option menu, the pad position and transparency screen, and the setup of the
 * help menu, all as partial members of gameSystem that read and write the shared GameLib state.
 * The option list is indirect. A list position goes through opt_tbl to an option number, and that
 * number indexes the name, three-line description and value-name tables, and through sys_sav_tbl
 * the sys_save slot holding its current value. The position screen is pushed with add_menu as
 * control, draw and return delegates, except from the title, where only sub_menu_flg is set. While
 * it runs, selEqu and genCnt hold the pad's x and y offset, and selAsk picks Confirm, Reset or the
 * transparency button. Leaving the option menu saves sys_save, and leaving the position screen
 * stores the pad offset when genFlg is set.
 */
using System;
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Bit 51 of the long key mask. menu_setting_ctrl tests it against app.joy to tell that the pad
	/// area is being touched or dragged.
	/// </summary>
	public const long _KEY_DIR_ANA_ALL2 = 1L << 51;
	/// <summary>
	/// Passed as the key id of the transparency button in menu_setting_draw.
	/// </summary>
	public const long _KEY_DIR_DOWN_R = 16;
	/// <summary>
	/// English counterparts of the tables below, used whenever japan is false.
	/// </summary>
	public string[] e_opt_idx_str;
	public string[] e_opt_setumei_tbl;
	// Each option's name, three lines of description, and the names of its values (opt_idx_cnt).
	public string[] opt_idx_str = { "ＢＧＭ", "効果音", "ボイス", "難易度", "文字送り", "サウンドテスト", "ミニマップ", "配置図の位置", "タッチエフェクト", "影",
		"操作タイプ", "パッドの位置", "オートボタン", "カーソルボタン", "バトルエフェクト", "バイブレーション", "音量リセット", "設定リセット", "エンカウント予告", "データ送信", "コントローラー", "ツイッター連携" };
	/// <summary>
	/// Holds three entries per option number, so option n uses entries n*3 to n*3+2; for example,
	/// difficulty (3) uses 9 to 11. Unused lines are empty strings.
	/// </summary>
	public string[] opt_setumei_tbl = {
		"ＢＧＭの音量を変えます。", "", "",
		"効果音の音量を変えます。", "", "",
		"ボイスの音量を変えます。", "", "",
		"ゲームの難易度を変えます。", "難しいほど敵が強くなります。", "",
		"メッセージの文字が出る速さを変えます。", "", "",
		"ゲームの曲を聴くことができます。", "", "",
		"フィールドにミニマップを表示するかを選びます。", "", "",
		"バトルで味方と敵の配置図を出す場所を選びます。", "", "",
		"画面にタッチした所にエフェクトを出すかを選びます。", "", "",
		"キャラクターの影を表示するかを選びます。", "", "",
		"フィールドでの移動の方法を選びます。", "タッチは行きたい場所へのタッチで、", "パッドは画面のパッドで移動します。",
		"画面のパッドの位置と透明度を変えます。", "", "",
		"バトルにオートバトルのボタンを出すかを選びます。", "", "",
		"バトルにカーソルのボタンを出すかを選びます。", "", "",
		"バトルで技のエフェクトを表示するかを選びます。", "", "",
		"バイブレーションを使うかを選びます。", "", "",
		"音量を初期設定に戻します。", "", "",
		"全ての設定を初期設定に戻します。", "", "",
		"敵が近づくと画面の端の色で知らせます。", "", "",
		"ゲームの利用状況を匿名で送信するかを選びます。", "", "",
		"iCadeコントローラーのボタンを設定します。", "タイトル画面のオプションから設定できます。", "",
		"メニューからツイートできるようにするかを選びます。", "", "",
	};
	public string[][] e_opt_dat_str;
	/// <summary>
	/// Indexed first by option number, then by the saved value. The volume options 0 to 2 have null
	/// here; menu_option_draw reads this table only for rows outside list positions 16 to 18, which
	/// draw gauges instead.
	/// </summary>
	public string[][] opt_dat_str = { null, null, null,
		new string[] { "ＥＡＳＹ", "ＮＯＲＭＡＬ", "ＨＡＲＤ", "ＨＥＬＬ" }, new string[] { "普通", "速い" }, new string[] { "聴く" },
		new string[] { "表示しない", "表示する" }, new string[] { "左上", "右下" }, new string[] { "ＯＦＦ", "ＯＮ" }, new string[] { "ＯＦＦ", "ＯＮ" },
		new string[] { "タッチＡ", "タッチＢ", "パッド", "パッド（大）" }, new string[] { "設定する" },
		new string[] { "表示しない", "表示する" }, new string[] { "表示しない", "表示する" }, new string[] { "ＯＦＦ", "ＯＮ" }, new string[] { "ＯＦＦ", "ＯＮ" },
		new string[] { "実行" }, new string[] { "実行" }, new string[] { "ＯＦＦ", "ＯＮ" }, new string[] { "送信しない", "送信する" }, new string[] { "設定する" }, new string[] { "ＯＦＦ", "ＯＮ" } };

	/// <summary>
	/// Runs each frame: the description of the selected option, one page of up to four rows (two
	/// pages while sliding sideways), the version line, and an overlay for the confirm dialog or
	/// the tune picker. It also registers the touch areas that the option controller reads.
	/// </summary>
	private void menu_option_draw(gameSystem.GameLib app){

		int i;
		int j;
		int page;
		int idx;
		int opt;
		int bright;
		int win_type;
		int win_col;
		int row_num;
		int opt_num;
		int page_end;
		int key_x;
		int key_w;
		int val;
		int base_x;
		int base_y;
		bool locked;
		bool is_vol;
		string crack_str;
		string btn_str;
		int page_cnt = 1;
		int ofs_x = 0;
		int ofs_y = 0;
		int dir = 1;
		// Fixed count used only for the page indicator: (25 + 3) / 4 = 7 pages, whatever
		// opt_tbl.Length is.
		int item_num = 25;
		int top;
		// A nonzero sys_save[19] swaps in the other position-to-option table, so the rows shown
		// depend on that save value.
		sbyte[] opt_tbl = opt_dat_idx_nor;

		if (app.sys_save[19] != 0) {
			opt_tbl = opt_dat_idx_clr;
		}

		snd_on_off_chk(app);

		top = app.selOptSta;

		// During a flick jump, the indicator shows the target page with no slide offset.
		if (app.menu_flick_jump_idx >= 0) {
			page_window_draw(app, 480, 195, 28, 36, (item_num + 3) / 4, app.menu_flick_jump_idx / 4, 0, 960);
		} 
		else {
			page_window_draw(app, 480, 195, 28, 36, (item_num + 3) / 4, app.selOptSta / 4, app.menu_pos_add_x, 960);
		}

		window_draw(app, 0, 54, 960, 136, 1, 3, 100);
		window_draw(app, 3, 228, 954, 412, 4, 5, 100);
		__setColor(app, 16777215);
		setShadowColor(app, 0);

		// 説明文
		if (app.menu_pos_add_x == 0) {
			// List position 1 cannot be changed from the title, so the header says so instead of
			// giving the description; the row itself is greyed by locked below.
			if (app.selOpt == 1 && app.title_jump != 0) {
				if (japan) {
					drawString_sub(app, "タイトルでは変更できません。", 480, 100, 9);
				} 
				else {
					drawString_sub(app, "Cannot be changed from the title screen.", 480, 100, 9);
				}
			} 
			else {
				for (i = 0; i < 3; i++) {
					if (japan) {
						// The selected position goes through opt_tbl to an option number, and
						// times 3 plus the line gives the entry; for example, option 10 reads
						// entries 30 to 32.
						drawString_sub(app, opt_setumei_tbl[opt_tbl[app.selOpt] * 3 + i], 480, 100 + i * 28, 9);
					} 
					else {
						drawString_sub(app, e_opt_setumei_tbl[opt_tbl[app.selOpt] * 3 + i], 480, 100 + i * 28, 9);
					}
				}
			}
		}

		if (app.bk_bgm >= 0) {
			bgm_req(app, app.bk_bgm);
		}

		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

		// スクロール中は前後のページも描く
		if (app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], (float)(ofs_x + screen_ofx), (float)(ofs_y - screen_ofy), 960f, 640f, 480f, 320f);
			clip_enable_flg = false;
			ofs_x -= screen_ofx;
			ofs_y -= screen_ofy;
			page_cnt = 2;
		}

		// Page 0 is the current page moved by the slide offset. Page 1 is the next page, or the
		// previous one (dir -1) when the offset is positive. Example: top 8 and offset 200 give
		// page 1 a top of 4 at base_x 200 - 960 = -760.
		for (page = 0; page < page_cnt; page++) {
			base_x = ofs_x + app.menu_pos_add_x;
			if (page != 0 && app.menu_pos_add_x > 0) {
				dir = -1;
			}
			if (app.menu_flick_jump_idx >= 0 && page > 0) {
				top = app.menu_flick_jump_idx;
			} 
			else {
				top += 4 * page * dir;
			}
			base_x += 960 * (page * dir);
			base_y = ofs_y;

			// page_end is the first position of the last page. With 25 entries, page_end is 24, so
			// a page starting at 24 shows 25 % 4 = 1 row. With an exact multiple such as 24, the
			// subtraction keeps full pages at 4 rows.
			row_num = 4;
			opt_num = opt_tbl.Length;
			page_end = opt_num / 4 * 4;
			if (page_end == opt_num) {
				page_end -= 4;
			} 
			else if (top >= page_end) {
				row_num = opt_num % 4;
			}
			// Each table entry equal to 32 among the page's four slots lowers the row count by
			// one, and only the first row_num rows are drawn.
			for (j = 0; j < 4 && top + j < opt_num; j++) {
				if (opt_tbl[top + j] == 32) {
					row_num--;
				}
			}

			for (i = 0; i < row_num; i++) {
				idx = top + i;
				opt = opt_tbl[idx];
				// Positions 16 to 18 begin a page (16 / 4 = 4), so they are rows 0 to 2. This is
				// why their touch bands below sit at the fixed y values 252, 352 and 452.
				is_vol = (idx >= 16 && idx <= 18);
				locked = (idx == 1 && (app.btl_jump != 0 || app.title_jump != 0));

				bright = 3;
				if (app.selOpt == idx && (app.selGrp != 0 || app.title_jump != 0)) {
					bright = 0;
				}
				win_type = 8;
				win_col = 0;

				// Touch areas are registered only when no slide, confirm dialog or tune picker is
				// active. An unselected row takes the full 960 width so a tap selects it. The
				// selected row narrows to its value box (x 444, width 420) or its gauge (x 309,
				// width 604).
				if (app.menu_pos_add_x == 0) {
					if (app.selSubMnu == 0 && app.selItm == 0) {
						if (idx == 16) {
							if (app.selOpt == idx) {
								sys_key_req(KEY_DIR_ANA_ALL2, 309, 252, 604, 42, 1, 2);
							} 
							else {
								sys_key_req(KEY_DIR_ANA_ALL2, 0, 252, 960, 42, 1, 2);
							}
						} 
						else if (idx == 17) {
							if (app.selOpt == idx) {
								sys_key_req(KEY_DIR_ANA_ALL3, 309, 352, 604, 42, 1, 2);
							} 
							else {
								sys_key_req(KEY_DIR_ANA_ALL3, 0, 352, 960, 42, 1, 2);
							}
						} 
						else if (idx == 18) {
							if (app.selOpt == idx) {
								sys_key_req(KEY_DIR_ANA_ALL4, 309, 452, 604, 42, 1, 2);
							} 
							else {
								sys_key_req(KEY_DIR_ANA_ALL4, 0, 452, 960, 42, 1, 2);
							}
						} 
						else {
							key_x = 0;
							key_w = 960;
							if (app.selOpt == idx) {
								key_x = 444;
								key_w = 420;
							}
							sys_key_req(KEY_DIR_2 + i, key_x, 238 + i * 100, key_w, 70, 1, 2);
						}
					}

					// The selected row gets the window highlight bit and a translucent fill whose
					// colour components are scaled by bright as a percentage; & 0xFF keeps each in
					// byte range. With a sub window open, the highlight bit is cleared but the
					// fill stays at 100.
					if (app.selOpt == idx) {
						win_type |= 0x4000;
						win_col = 0;
						bright = 100;
						if (app.selSubMnu == 0 && app.selItm == 0) {
							bright = icade_col_par_get();
						} 
						else {
							win_type &= ~0x4000;
							win_col = 0;
						}
						fillRectRGB(base_x + 4, base_y + 238 + i * 100, 952, 70, (96 * bright / 100 & 0xFF) | ((207 * bright / 100 & 0xFF) << 8) | 0x7F000000, 0, 1);
					}
				}

				__setColor(app, 16777215);
				setShadowColor(app, 0);
				// Brightness is reset for the row's own windows; a locked row is drawn grey at 50.
				bright = 100;
				if (locked) {
					__setColor(app, 9737364);
					bright = 50;
				}

				// 項目名
				if (!is_vol) {
					window_draw(app, base_x + 444, base_y + 238 + i * 100, 420, 70, win_type, win_col, bright);
				}
				if (japan) {
					drawString_sub(app, opt_idx_str[opt], base_x + 108, base_y + (263 + 100 * i), 8);
				} 
				else {
					drawString_sub(app, e_opt_idx_str[opt], base_x + 108, base_y + (263 + 100 * i), 8);
				}

				setShadowColor(app, 0);
				// The value text of the selected row turns highlight colour only while the option
				// group has focus; otherwise it keeps the white set above.
				if (app.selOpt == idx) {
					if (app.selGrp != 0 || app.title_jump != 0) {
						__setColor(app, 16776960);
					}
				} 
				else {
					__setColor(app, 16777215);
				}
				if (locked) {
					__setColor(app, 9737364);
				}

				// 設定値
				if (!is_vol) {
					val = 0;
					// A negative sys_sav_tbl entry means the option stores no value, such as the
					// one-action items, so val stays 0 and the first value name is shown.
					if (sys_sav_tbl[opt] >= 0) {
						val = app.sys_save[sys_sav_tbl[opt]];
					}
					if (locked) {
						if (japan) {
							drawString_sub(app, "－－－", base_x + 654, base_y + 261 + 100 * i, 9);
						} 
						else {
							drawString_sub(app, "---", base_x + 654, base_y + 261 + 100 * i, 9);
						}
					} 
					else if (idx == 7 && val == 1 && !app.shadow_use_flg) {
						if (japan) {
							drawString_sub(app, opt_dat_str[opt][val] + "(非対応端末です)", base_x + 654, base_y + 261 + 100 * i, 9);
						} 
						else {
							drawString_sub(app, e_opt_dat_str[opt][val] + "(Not supported on this device)", base_x + 654, base_y + 261 + 100 * i, 9);
						}
					} 
					else {
						if (japan) {
							drawString_sub(app, opt_dat_str[opt][val], base_x + 654, base_y + 261 + 100 * i, 9);
						} 
						else {
							drawString_sub(app, e_opt_dat_str[opt][val], base_x + 654, base_y + 261 + 100 * i, 9);
						}
					}
				}

				// 音量ゲージ
				if (idx == 16) {
					// The gauges read sys_save slots 2, 26 and 27 against a maximum of 100.
					vol_gage_draw(app, app.sys_save[2], 100, base_x + 359, base_y + 252, 504);
				}
				if (idx == 17) {
					vol_gage_draw(app, app.sys_save[26], 100, base_x + 359, base_y + 252 + 100, 504);
				}
				if (idx == 18) {
					vol_gage_draw(app, app.sys_save[27], 100, base_x + 359, base_y + 252 + 200, 504);
				}
			}
		}

		if (app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}

		__setColor(app, 16777215);
		setShadowColor(app, 0);

		// The version line gets an "a" suffix when shared_data.crack_flg is nonzero. In this menu,
		// selEqu toggles between the version and the build text, and the touch area widens for the
		// longer text.
		crack_str = string.Empty;
		if (shared_data.crack_flg != 0) {
			crack_str += "a";
		}
		if (app.selEqu == 0) {
			drawString_sub(app, ver_str + crack_str, 40, 610, 8);
			sys_key_req(KEY_DIR_11, 30, 595, 150, 46, 1, 2);
		} 
		else {
			drawString_sub(app, "Build:2016/03/03 19:43", 40, 610, 8);
			sys_key_req(KEY_DIR_11, 30, 595, 306, 46, 1, 2);
		}

		if (app.selSubMnu != 0) {
			// 確認ウィンドウ
			if (app.selSubMnu == 1) {
				fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
				if (japan) {
					if (app.selOpt == 19) {
						// Prompt 8 is used for position 19 and prompt 9 for every other confirm.
						// (selAsk + 1) & 1 swaps 0 and 1, so the index passed is the opposite of
						// selAsk.
						sel_window_draw(app, 0, 205, menu_sel_str_tbl[8], menu_sel_ans_str_tbl[8], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1);
					} 
					else {
						sel_window_draw(app, 0, 205, menu_sel_str_tbl[9], menu_sel_ans_str_tbl[9], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1);
					}
				} 
				else {
					if (app.selOpt == 19) {
						sel_window_draw(app, 0, 205, e_menu_sel_str_tbl[8], e_menu_sel_ans_str_tbl[8], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1);
					} 
					else {
						sel_window_draw(app, 0, 205, e_menu_sel_str_tbl[9], e_menu_sel_ans_str_tbl[9], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1);
					}
				}
			}
		} 
		else if (app.selItm != 0) {
			// 選曲ウィンドウ
			fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
			window_draw(app, 0, 190, 960, 345, 1, 4, 100);
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			dram_area_set(2, 321, 249, 271, 185, 400, 362);
			dram_roll_item_draw(app, 2, 321, 249, ref app.itemIdxSta, 1, 7);
			__setColor(app, 16777215);
			setFont(0, 30);
			if (japan) {
				drawString_sub(app, "選曲してください", 480, 200, 9);
			} 
			else {
				drawString_sub(app, "Please select the tune you wish to listen to:", 480, 200, 9);
			}

			for (i = 0; i < 2; i++) {
				win_type = 8;
				__setColor(app, 16777215);
				if (i * 2 == app.selPos && app.sys_save[31] != 0) {
					win_type |= 0x4000;
					__setColor(app, 16776960);
				}
				setFont(0, 24);
				window_draw(app, 80 + i * 640, 331, 160, 100, win_type, 0, 100);
				sys_key_req(14 + i, 80 + i * 640, 331, 160, 100, 1, 2);
				if (japan) {
					if (i == 0) {
						btn_str = "停止";
					} 
					else {
						btn_str = "再生";
					}
				} 
				else {
					if (i == 0) {
						btn_str = "Stop";
					} 
					else {
						btn_str = "Play";
					}
				}
				drawString_sub(app, btn_str, 160 + i * 640, 369, 9);
			}
			setFont(0, 24);
		}
	}

	/// <summary>
	/// Handles Back at three levels. An open tune picker closes and bk_bgm is restored from
	/// bk_bgm2. An open confirm dialog closes. Otherwise the option menu is left: the first 256
	/// sys_save entries are saved, vibration and text speed are reapplied, and control returns to
	/// the system menu (selMnu 8).
	/// </summary>
	private void menu_option_ret(gameSystem.GameLib app){

		if (app.selItm != 0) {
			app.selItm = 0;
			app.bk_bgm = app.bk_bgm2;
		} 
		else if (app.selSubMnu == 0) {

			data_idx_save(app, app.sys_save, 0, 0, 256);
			analytics_setting(app);
			analytics_option_change_chk_exec(app);
			vib_time_set(app, 99);
			txt_spd_chg(app);

			// scr_flg[140] holds the last difficulty reported. Only a change sends the low byte of
			// sys_save[25] and the quest count to analytics, and the copy afterwards stops repeat
			// exits from sending it again.
			if (app.scr_flg[140] != app.sys_save[25]) {
				int quest_num = get_story_quest_num(app);
				analytics_gameLV_change(app, app.sys_save[25] & 0xFF, quest_num, 1);
			}
			app.scr_flg[140] = app.sys_save[25];

			app.chrMakChk = true;
			app.selMnu = 8;
			
			sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
			app.sub_cock_draw_cancel_flg = 0;

			if (japan) {
				app.menu_title = "システム";
			} else {
				app.menu_title = "System";
			}

			// These selection fields are reused by other screens (selEqu and genCnt by the
			// position screen), so they are cleared on exit.
			app.selGrp = 0;
			app.selOpt = 0;
			app.genCnt = 0;
			app.selEqu = 0;
			app.selItm = 0;	
			app.selPos = 0;		

			kill_menu();
		} 
		else {
			app.selSubMnu = 0;
		}
	}

	/// <summary>
	/// Enters the pad position screen with the stored offset from key_disp_ofs[0] as x (selEqu) and
	/// y (genCnt). Both are relative to the pad base point (44, 340) used by the controller and the
	/// draw method.
	/// </summary>
	private void menu_setting_init(gameSystem.GameLib app){
		
		app.selAsk = 0;
		app.genFlg = 0;
		app.selEqu = shared_data.key_disp_ofs[0].ofsX;
		app.genCnt = shared_data.key_disp_ofs[0].ofsY;
		
		app.selItm = 0;
		app.selUse = 0;	
	
		if (japan) {
			app.menu_title = "位置設定";
		} else {
			app.menu_title = "Position";
		}

		if (app.title_jump != 0) {
			app.sub_menu_flg = 1;
		} else {
			add_menu(new gameSystem.Delegate(menu_setting_ctrl), new gameSystem.Delegate(menu_setting_draw), new gameSystem.Delegate(menu_setting_ret));
		}

	}// End of void gameSystem.menu_setting_init( gameSystem.GameLib
	
	/// <summary>
	/// Runs the per-frame input of the position screen: shortcut buttons, dragging or key-moving
	/// the pad inside the purple area, and the three buttons chosen by selAsk. selItm != 0 means
	/// key-move mode and selUse is its growing step.
	/// </summary>
	private void menu_setting_ctrl(gameSystem.GameLib app){

		int ret;
		int sts2;
		int sts3;
		int sts1 = 0;

		int padMinX = 44;
		int padMinY = 340;

		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
			if (app.selGrp != 0 || app.title_jump != 0) {
				// When no select or move key is held, a shortcut button press (mask 0x1C000) maps
				// to a button index. A different index moves the cursor, with a sound, or in touch
				// mode acts at once. Pressing the current index sets sts1 so it acts.
				if ((app.joyCnt & (gameSystem._KEY_DIR_SELECT | gameSystem.DEF_KEY_MOVE)) == 0 && (app.joyTrg & 0x1C000) != 0) {
					ret = get_sc_key_idx(app.joyTrg & 0x1C000);
					if (ret != app.selAsk) {
						app.selAsk = ret;
						if (touch_mode == 0) {
							snd_req_sub(app, 12, 1);
						} 
						else {
							sts1 = 1;
						}
					} 
					else {
						sts1 = 1;
					}
				}
				
				if ((app.joy & gameSystem._KEY_DIR_ANA_ALL2) != 0 || ((app.selItm != 0) && (app.joy & gameSystem.DEF_KEY_MOVE) != 0)) {

					// Pad sizes are scaled by 120 percent in the large-pad case (sys_save[28] == 3
					// or sys_save[42] == 1), matching the sprite size used in menu_setting_draw.
					sts2 = get_sys_image_size(2, 0);
					sts3 = get_sys_image_size(2, 1);

					if (app.sys_save[28] == 3 || app.sys_save[42] == 1) {
						sts2 = (sts2 * 120) / 100;
						sts3 = (sts3 * 120) / 100;
					}

					if ((app.joy & gameSystem._KEY_DIR_ANA_ALL2) != 0) {
						// A drag centres the pad under the touch: the gauge x minus half the width
						// minus the base x. The y value also removes twice screen_ofy.
						app.selEqu = (shared_data.analog_gage_x_w[1] - (sts2 / 2)) - padMinX;
						app.genCnt = shared_data.analog_gage_y_w[1] - (sts3 / 2) - padMinY - screen_ofy * 2;
					} 
					else {
						// Held directions speed up. Each step is 10 + selUse, and selUse grows by
						// one per held direction up to 10, so steps go 10, 11 up to 20. It resets
						// when no move key is held.
						if ((app.joy & 0x01) != 0) {
							app.genCnt -= (10 + app.selUse);
							app.selUse++;
							if (app.selUse > 10) {
								app.selUse = 10;
							}
						}
						if ((app.joy & 0x08) != 0) {
							app.genCnt += (10 + app.selUse);
							app.selUse++;
							if (app.selUse > 10) {
								app.selUse = 10;
							}
						}
						if ((app.joy & 0x80) != 0) {
							app.selEqu -= (10 + app.selUse);
							app.selUse++;
							if (app.selUse > 10) {
								app.selUse = 10;
							}
						}
						if ((app.joy & 0x40) != 0) {
							app.selEqu += (10 + app.selUse);
							app.selUse++;
							if (app.selUse > 10) {
								app.selUse = 10;
							}
						}
					}
					// The pad is clamped inside the x range 30 to 470 and the y range 170 to 610,
					// size included. Example: width 100 and selEqu 400 give 44 + 400 + 100 = 544 >
					// 470, so selEqu becomes 470 - 44 - 100 = 326.
					if (padMinX + app.selEqu < 30) {
						app.selEqu = 30 - padMinX;
					} 
					else {
						if (((padMinX + app.selEqu) + sts2) > 470) {
							app.selEqu = (470 - padMinX) - sts2;
						}
					}
					if ((padMinY + app.genCnt) < 170) {
						app.genCnt = 170 - padMinY;
					} 
					else {
						if (((padMinY + app.genCnt) + sts3) > 610) {
							app.genCnt = (610 - padMinY) - sts3;
						}
					}
				} 
				else {
					if (app.selItm == 0 || sts1 == 1) {
						// if OK
						if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || sts1 == 1) {
							snd_req_sub(app, 13, 1);
							// Confirm sets genFlg. From the title it applies and saves the
							// position here and closes the sub menu; in game, menu_setting_ret
							// does the same because genFlg is set.
							if (app.selAsk == 0) {
								app.genFlg = 1;
								if (app.title_jump != 0) {
									app.genFlg = 0;
									app.sub_menu_flg = 0;
									app.selItm = 0;
									app.selUse = 0;
									key_pos_chg(app.selEqu, app.genCnt);
									key_pos_save(app, app.selEqu, app.genCnt);
								} 
								else {
									app.selItm = 0;
									app.selUse = 0;
									menu_setting_ret(app);
								}
							} 
							else {
								if (app.selAsk == 1) {
									// Reset returns the pad to the base point. For the large pad,
									// y is moved so that its bottom lands on 610: 610 - (340 +
									// size * 1.2).
									app.selEqu = 0;
									app.genCnt = 0;
									if (app.sys_save[28] == 3 || app.sys_save[42] == 1) {
										app.genCnt = 610 - (340 + (get_sys_image_size(2, 1) * 120)/100);
									}
								} 
								else {
									// The transparency steps by 10 and wraps from above 100 back
									// to 10, so it cycles through 10 to 100. It is saved at once,
									// independent of Confirm.
									app.sys_save[44] += 10;
									if (app.sys_save[44] > 100) {
										app.sys_save[44] = 10;
									}
									// save change
									data_idx_save(app, app.sys_save, 0, 0, 256);
								}

							}// End of if-else(app.selAsk == 0)
						} 
						else if ((app.joyCnt & 0x80) != 0) {

							snd_req_sub(app, 12, 1);
							// Left enters key-move mode.
							app.selItm = 1;

						} 
						else if ((app.joyCnt & 0x09) != 0) {

							snd_req_sub(app, 12, 1);
							// Bit 0x08 moves to the next button and bit 0x01 to the previous one,
							// wrapping through the three buttons 0 to 2.
							if ((app.joyCnt & 0x08) != 0) {
								app.selAsk++;
								if (app.selAsk > 2) {
									app.selAsk = 0;
								}
							} 
							else {
								app.selAsk--;
								if (app.selAsk < 0) {
									app.selAsk = 2;
								}
							}

						}// End of if-else((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || sts1 == 1)
					} 
					else {
						if ((app.joy & gameSystem.DEF_KEY_MOVE) == 0) {
							app.selUse = 0;
						}
					}// End of if-else(app.selItm == 0 || sts1 == 1)
				}// End of if-else((app.joy & gameSystem._KEY_DIR_ANA_ALL2) != 0 || ((app.selItm != 0) && (app.joy & gameSystem.DEF_KEY_MOVE) != 0))
			}// End of if(app.selGrp != 0 || app.title_jump != 0)
		}// End of if(app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		// From the title, an ending title menu hands control to menu_option_ctrl. The soft key
		// first leaves key-move mode, then returns to Options without storing the position.
		if (app.title_jump != 0 && app.menu_act_time == 0) {
			if (app.title_menu_end_flg != 0) {
				app.sub_menu_flg = 0;
				app.genFlg = 0;
				app.genCnt = 0;
				menu_option_ctrl(app);
			} 
			else {
				if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, 14, 1);
					if (app.selItm != 0) {
						app.selItm = 0;
					} 
					else {
						app.genFlg = 0;
						app.genCnt = 0;
						app.selEqu = 0;
						app.sub_menu_flg = 0;
						if (japan) {
							app.menu_title = "オプション";
						} 
						else {
							app.menu_title = "Options";
						}
					}
				}
			}
		}

	}// End of void gameSystem.menu_setting_ctrl(gameSystem.GameLib app

	/// <summary>
	/// Draws the purple area, the pad sprite at the current offset, the transparency button with
	/// its percentage, and the Confirm and Reset buttons. disp_size_ofs shifts the area and the pad
	/// horizontally together.
	/// </summary>
	private void menu_setting_draw(gameSystem.GameLib app){
		
		int disp_x;
		int disp_y;
		int sts1;
		int sts2;
		int iw;

		int sts3;
		string[] eStr1 = new string[]{"決\u3000定", "やりなおし"};
		string[] eStr2 = new string[]{"Confirm", "Reset"};

		menu_title_draw(app, 0, 0);

		window_draw(app, 0, 54, 960, 116, 1, 3, 100);
		
		// This 440 by 440 area starting at (30, 170) matches the clamp limits in
		// menu_setting_ctrl.
		fillRectRGB(30 - this.disp_size_ofs, 170 + screen_ofy, 440, 440, unchecked((int)0xCCFF22FF), 0, 1);
		
		disp_x = 44 + app.selEqu - this.disp_size_ofs;
		disp_y = ((340 + app.genCnt) + screen_ofy);

		iw = 100;
		if (app.sys_save[28] == 3 ||
				app.sys_save[42] == 1) {
			iw = (iw * 120) / 100;
		}
		// The sprite is drawn at 100 or 120 percent and uses the sys_save[44] transparency, so
		// changes show at once.
		SprReqSub(shared_data.sys_tex_font[2], disp_x, disp_y, -1, -1, -1, -1, 0, 0, iw, iw, 0, -1, 0, app.sys_save[44], 100);

		// Registers the whole area as a touch key so that drags over it reach menu_setting_ctrl.
		sys_key_req(KEY_DIR_ANA_ALL2, (30 - this.disp_size_ofs), (170 + screen_ofy), 440, 440, 1, 2);
		__setColor(app, 16777215);
		setShadowColor(app, 0);

		if (japan) {
			drawString_sub(app, "操作パッド、ボタンの透明度設定", 710, 196, 9);
		} 
		else {
			drawString_sub(app, "Transparency of control pad and buttons", 710, 196, 9);
		}

		sts1 = 0;
		sts2 = 8;
		__setColor(app, 16777215);
		
		// A button is highlighted only when it is the selAsk choice, sys_save[31] is nonzero, and
		// key-move mode is off.
		if (app.selAsk == 2 && app.sys_save[31] != 0 && app.selItm == 0) {
			sts2 |= 0x4000;
			__setColor(app, 16776960);
			sts1 = 4;
		}

		draw_win_cur_area(app, 614, 231, 208, 70, sts2, sts1, 100, _KEY_DIR_DOWN_R);
		drawString_sub(app, string.Empty + get_str_large_num(app, app.sys_save[44], 1) + "%", 718, 254, 9);

		__setColor(app, 16777215);
		drawString_sub(app, "Select your preferred position at the bottom-left of the screen by tapping or dragging.", 480, 101, 9);
		drawString_sub(app, "You can position the pad anywhere within the purple area.", 480, 131, 9);

		for (sts3 = 0; sts3 < 2; sts3++) {
			disp_x = 564;
			disp_y = 411 + sts3 * 110;
			sts2 = 8;
			sts1 = 0;
			__setColor(app, 16777215);
			if (sts3 == app.selAsk && app.sys_save[31] != 0 && app.selItm == 0) {
				sts2 |= 0x4000;
				__setColor(app, 16776960);
				sts1 = 4;
			}
			// Key ids 14 and 15 match the shortcut buttons that menu_setting_ctrl maps to Confirm
			// and Reset.
			draw_win_cur_area(app, disp_x, disp_y, 310, 70, sts2, sts1, 100, 14 + sts3);
			if (japan) {
				drawString_sub(app, eStr1[sts3], (disp_x + 155), (disp_y + 23), 9);
			} 
			else {
				drawString_sub(app, eStr2[sts3], (disp_x + 155), (disp_y + 23), 9);
			}
		}//End of for(sts3)

	}// End of void menu_setting_draw(gameSystem.GameLib app

	/// <summary>
	/// Back first leaves key-move mode. After that it stores the position if Confirm set genFlg,
	/// clears the reused fields and closes the screen.
	/// </summary>
	private void menu_setting_ret(gameSystem.GameLib app){

		if (app.selItm != 0) {
			app.selItm = 0;
		} 
		else {
			if (app.genFlg != 0) {
				key_pos_chg(app.selEqu, app.genCnt);
				key_pos_save(app, app.selEqu, app.genCnt);
			}
			if (japan) {
				app.menu_title = "オプション";
			} 
			else {
				app.menu_title = "Options";
			}
			app.genFlg = 0;
			app.genCnt = 0;
			app.selEqu = 0;
			kill_menu();
		}

	}
	
	/// <summary>
	/// Resets the help indices and requests a resource unload. In game it pushes the help menu and
	/// sets sub_cock_draw_cancel_flg. From the title it switches gamPha and the soft key setting
	/// instead. The analog scroll position is cleared to -1 either way.
	/// </summary>
	private void menu_help_init(gameSystem.GameLib app){

		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.help_sub_idx = 0;
		app.help_idx = 0;
		app.help_idx_sta = 0;
		app.selGrp = 3;

		GSYS.res_unload_req_flg = 1;
		
		if (app.title_jump == 0) {
			add_menu(new gameSystem.Delegate(menu_help_ctrl), new gameSystem.Delegate(menu_help_draw), new gameSystem.Delegate(menu_help_ret));
			app.sub_cock_draw_cancel_flg = 1;
		} 
		else {
			app.sftKeyChg2 = 31;
			app.gamPha = 18;
		}

		sel_ctrl_sub_init(app, 2, app.help_sub_idx, 8, 2, 1);
		app.sys_menu_pha = 0;
		app.help_idx_ana_y = -1;
		app.help_idx_ana_spd = 0;
		app.genCnt = 0;

		if (japan) {
			app.menu_title = "ヘルプ";
		} else {
			app.menu_title = "Help";
		}
	}
	
	
}
