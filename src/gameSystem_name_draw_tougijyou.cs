/*
 * Draws and drives the arena screens where a cup and a difficulty are chosen, draws the name entry
 * keyboard, maps a character code to its input group and button, and keeps a message history of up
 * to 50 entries. tougijyou_ctrl moves app.selGrp through cup choice (0), difficulty (1), a yes/no
 * confirm (2) and a not-enough-gold notice (3). tougijyou_draw reads the same selGrp, selEqu,
 * selMnu and selAsk to decide what to paint, so the two must agree on these states. The arena
 * tables are indexed by cup * 3 + difficulty, and entering charges the fee from the gold in script
 * variable 308. msg_rireki_set appends the current script lines to the history, and rireki_init
 * places the history view from the number of kept entries.
 */
using UnityEngine;

public partial class gameSystem
{
	// The arena by cup * 3 + difficulty: {the level it suits, the fee in gold}. Only the bronze cup is
	// open (the others need flag 122 + (cup - 1) * 3).
	public int[,] tougijyou_info_tbl = { { 1, 50 }, { 5, 200 }, { 10, 500 } };
	// The prize's icon pattern by cup * 3 + difficulty; -1 none.
	public int[] tougijyou_syouhin_icon_tbl = { -1, -1, -1 };
	/// <summary>
	/// English counterpart of the prize list, read in place of tougijyou_syouhin_list when japan is
	/// false.
	/// </summary>
	public string[,] e_tougijyou_syouhin_list;
	// The prize by cup * 3 + difficulty.
	public string[,] tougijyou_syouhin_list = { { "ポーション" }, { "まほうのみず" }, { "妖精の卵" } };
	/// <summary>
	/// English counterparts of the tables below, read whenever japan is false.
	/// </summary>
	public string[] e_name_input_str_tbl;
	public string[] e_tougijyou_cup_tbl;
	public string[] e_tougijyou_jyouken_list;
	public string[] e_tougijyou_level_tbl;
	// Name input: the right column (modes 3-5, then end), the list's side buttons (page back, page on,
	// close, delete) and the left column (modes 0-2, then delete).
	public string[] name_input_str2_tbl = { "かな", "カナ", "記号", "決定" };
	public string[] name_input_str3_tbl = { "前へ", "次へ", "戻る", "削除" };
	/// <summary>
	/// The "ret" entry is matched by value and drawn as 削除 or Delete rather than as its own text.
	/// </summary>
	public string[] name_input_str_tbl = { "ＡＢＣ", "ａｂｃ", "１２３", "ret" };
	// The cups' names in the arena's heading (the bronze cup the only one open).
	public string[] tougijyou_cup_tbl = { "ブロンズ" };
	// The special rule by cup * 3 + difficulty.
	public string[] tougijyou_jyouken_list = { "なし", "なし", "なし" };
	// The difficulties' names.
	public string[] tougijyou_level_tbl = { "ノーマル", "ハード", "エキスパート" };
	// The label of each name input button, by mode (name_input_btn_tbl).
	public string[][] name_input_btn_str_tbl = {
		new string[] { "ABC", "DEF", "GHI", "JKL", "MNO", "PQR", "STU", "VWX", "YZ" },
		new string[] { "abc", "def", "ghi", "jkl", "mno", "pqr", "stu", "vwx", "yz" },
		new string[] { "012", "345", "678", "9!?", ".-&" },
		new string[] { "あ", "か", "さ", "た", "な", "は", "ま", "や", "ら", "わ" },
		new string[] { "ア", "カ", "サ", "タ", "ナ", "ハ", "マ", "ヤ", "ラ", "ワ" },
		new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "!", "?", ".", "-", "&" } };
	/// <summary>
	/// Paints the name entry screen from app state only; input is handled elsewhere. selGrp 0 shows
	/// the party and a character picker, and any other value shows the keyboard, with popups for
	/// selGrp 2 to 4 drawn last so they sit on top.
	/// </summary>
	private void   name_input_draw( GameLib app )
	{
		draw_menu_back( app );

		// Character picker: the selection window lists app.player_max entries with app.show_chr as
		// the current one.
		if( app.selGrp == 0 ) {
			party_stat_draw( app, -1, -1, 0, 0, 0 );
			if( japan ) {
				sel_window_draw( app, 0, 205, menu_sel_str_tbl[KEY_DIR_16], menu_sel_ans_str_tbl[KEY_DIR_16], app.player_max, app.show_chr, 14, 0 );
			} else {
				sel_window_draw( app, 0, 205, e_menu_sel_str_tbl[KEY_DIR_16], e_menu_sel_ans_str_tbl[KEY_DIR_16], app.player_max, app.show_chr, 14, 0 );
			}
		} else {
			int j;
			int k;
			int i;
			int i2;
			int n;
			int flg;
			int key;
			int k2;
			// The portrait drawn later is the one stored in script variable 269 + show_chr, for
			// example variable 271 when show_chr is 2.
			int chr_idx = app.scr_hensu[269 + app.show_chr];

			// Held at 1 only while the keyboard's key areas are registered, and cleared again near
			// the end of this method.
			app.sys_key_req_hosei_flg = 1;

			setFont( 0, KEY_DIR_SHARP );
			int sz_x1;
			int x = KEY_DIR_10;
			int w = 240;
			// selOptSta 0 draws the main 5 x 5 keyboard, and any other value draws a sub-panel
			// over a dimmed copy of it.
			if( app.selOptSta == 0 ) {
				window_draw( app, 6, 5, 948, 5 + 30 + 30 + 12, 1, 1, 100 );
				// The first label shown comes from itemIdxSta, so a nonzero start scrolls the
				// labels through the current mode's table.
				k = app.itemIdxSta;
				for( j = 0; j < 5; j ++ ) {
					for( i = 0; i < 5; i ++ ) {
						n = 8;
						flg = 0;
						key = 0;
						// A button is highlighted (flag 0x4000, yellow text) only when it is the
						// cursor cell j * 5 + i, selGrp is below 2 and save setting KEY_DIR_17 is
						// nonzero.
						if( app.itemIdx == j * 5 + i && app.selGrp < 2 && app.sys_save[KEY_DIR_17] != 0 ) {
							n |= 0x4000;
						}
						// Columns 0 and 4 hold the mode and control buttons, and columns 1 to 3
						// hold the character buttons.
						if( i == 0 || i == 4 ) {
							if( i == 0 ) {
								if( j < name_input_str_tbl.Length ) {
									if( key == 0 ) {
										// Key ids follow the grid, 14 + j * 5 + i, so the left
										// column gets 14, 19, 24 and 29 for rows 0 to 3.
										window_draw( app, x, 94 + j * 110, 167, 86, n, flg, 100 );
									} else {
										window_draw( app, x, 94 + j * 110, 167, 86, 8, 2, 100 );
									}
									if( app.selGrp == 1 ) {
										sys_key_req( 14 + j * 5 + i, x, 94 + j * 110, 167, 86, 1, 2 );
									}
									__setColor( app, 0xffffff );
									if( ( n & 0x4000 ) != 0 ) {
										__setColor( app, 0xffff00 );
									}
									if( name_input_str_tbl[j] == "ret" ) {
										if( japan ) {
											drawString_sub( app, "削除", x + 83, 114 + j * 110, 9 );
										} else {
											drawString_sub( app, "Delete", x + 83, 114 + j * 110, 9 );
										}
									} else {
										if( japan ) {
											drawString_sub( app, name_input_str_tbl[j], x + 83, 114 + j * 110, 9 );
										} else {
											drawString_sub( app, e_name_input_str_tbl[j], x + 83, 114 + j * 110, 9 );
										}
									}
								}
							} else {
								if( j < name_input_str2_tbl.Length ) {
									// In English only row 3 (the end button) is drawn in the right
									// column, because the kana and symbol modes are hidden.
									if( japan || j == 3 ) {
										if( key == 0 ) {
											window_draw( app, x + 745, 94 + j * 110, 167, 86, n, flg, 100 );
										} else {
											window_draw( app, x + 745, 94 + j * 110, 167, 86, 8, 2, 100 );
										}
										if( app.selGrp == 1 ) {
											sys_key_req( 14 + j * 5 + i, x + 745, 94 + j * 110, 167, 86, 1, 2 );
										}
										__setColor( app, 0xffffff );
										if( ( n & 0x4000 ) != 0 ) {
											__setColor( app, 0xffff00 );
										}
										// The end button turns gray while name_input_end_chk is 0,
										// but it is still drawn and registered.
										if( j == 3 && app.name_input_end_chk == 0 ) {
											__setColor( app, 0x949494 );
										}
										drawString_sub( app, name_input_str2_tbl[j], x + 745 + 83, 114 + j * 110, 9 );
									}
								}
							}
						} else {
							if( key == 0 ) {
								window_draw( app, w + ( i - 1 ) * 162, 94 + j * 110, 155, 86, n, flg, 100 );
							} else {
								window_draw( app, w + ( i - 1 ) * 162, 94 + j * 110, 155, 86, 8, 2, 100 );
							}
							if( app.selGrp == 1 ) {
								sys_key_req( 14 + j * 5 + i, w + ( i - 1 ) * 162, 94 + j * 110, 155, 86, 1, 2 );
							}
							// While selOptSta is 0, mode 5 shows the labels of table 3 on the main
							// grid.
							k2 = app.name_input_mode;
							if( app.name_input_mode == 5 && app.selOptSta == 0 ) {
								k2 = 3;
							}
							// Rows past the table's end get an empty button, for example mode 2
							// has 5 labels and leaves rows 2 to 4 blank.
							if( k < name_input_btn_str_tbl[k2].Length ) {
								__setColor( app, 0xffffff );
								if( ( n & 0x4000 ) != 0 ) {
									__setColor( app, 0xffff00 );
								}
								drawString_sub( app, name_input_btn_str_tbl[k2][k], w + 77 + ( i - 1 ) * 162, 114 + j * 110, 9 );
							}

							// k advances only for the three middle columns, so with itemIdxSta 0
							// in mode 0, row 0 reads ABC DEF GHI, row 1 JKL MNO PQR, row 2 STU VWX
							// YZ, and rows 3 and 4 are blank.
							k++;
						}
					}
				}
			} else {
				// Sub-panel: the first three left buttons and the first right button are redrawn
				// unhighlighted and with no key ids, as a backdrop for the overlay.
				for( j = 0; j < 5; j ++ ) {
					for( i = 0; i < 2; i ++ ) {
						if( i == 0 && j < 3 ) {
							window_draw( app, x, 94 + j * 110, 167, 86, 8, 0, 100 );
							if( j < name_input_str_tbl.Length ) {
								__setColor( app, 0xffffff );
								if( name_input_str_tbl[j] == "ret" ) {
									if( japan ) {
										drawString_sub( app, "削除", x + 30, 104 + j * 110, 8 );
									} else {
										drawString_sub( app, "Delete", x + 30, 104 + j * 110, 8 );
									}
								} else {
									if( japan ) {
										drawString_sub( app, name_input_str_tbl[j], x + 83, 114 + j * 110, 1 );
									} else {
										drawString_sub( app, e_name_input_str_tbl[j], x + 83, 114 + j * 110, 1 );
									}
								}
							}
						} else {
							if( j == 0 ) {
								window_draw( app, x + 745, 94 + j * 110, 167, 86, 8, 0, 100 );
								if( j < name_input_str2_tbl.Length ) {
									__setColor( app, 0xffffff );
									drawString_sub( app, name_input_str2_tbl[j], x + 745 + 83, 114 + j * 110, 1 );
								}
							}
						}
					}
				}

				// Dims the whole screen, then draws the sub-panel's window and buttons over it.
				fillRectRGB( -screen_ofx, 0, screen_width, screen_height, unchecked( (int)0x99000000 ), 0, 1 );

				window_draw( app, 6, 5 + 3, 948, 5 + 27 + 30 + 12, 4, 3 + 2, 100 );
				for( j = 0; j < 4; j ++ ) {
					n = 8;
					flg = 0;
					key = 0;
					// The side buttons are highlighted only while genFlg is nonzero, and the
					// character grid below only while it is 0, so at most one of the two groups
					// shows a cursor.
					if( app.selUse == j && app.genFlg != 0 && app.sys_save[KEY_DIR_17] != 0 ) {
						n |= 0x4000;
					}
					// Side buttons 0 to 2 (back, next, close) stack in the right column at rows 1
					// to 3, and button 3 (delete) goes to the left column at row 3.
					if( j < 3 ) {
						i = j + 1;
						i2 = x + 745;
					} else {
						i = 3;
						i2 = x;
					}
					if( key == 0 ) {
						window_draw( app, i2, 94 + i * 110, 167, 86, n, flg, 100 );
					} else {
						window_draw( app, i2, 94 + i * 110, 167, 86, 8, 2, 100 );
					}

					__setColor( app, 0xffffff );
					if( ( n & 0x4000 ) != 0 ) {
						__setColor( app, 0xffff00 );
					}
					drawString_sub( app, name_input_str3_tbl[j], i2 + 83, 114 + i * 110, 9 );
					if( app.selGrp == 1 ) {
						sys_key_req( 14 + j, i2, 94 + i * 110, 167, 86, 1, 2 );
					}

				}

				// The 5 x 3 character grid starts at label selSys and runs three per row.
				k = app.selSys;
				for( j = 0; j < 5; j ++ ) {
					for( i = 0; i < 3; i ++ ) {
						n = 8;
						flg = 0;
						key = 0;
						if( app.itemIdx == j * 3 + i && app.selGrp < 2 && app.genFlg == 0 && app.sys_save[KEY_DIR_17] != 0 ) {
							n |= 0x4000;
						}
						if( key == 0 ) {
							window_draw( app, w + i * 162, 94 + j * 110, 155, 86, n, flg, 100 );
						} else {
							window_draw( app, w + i * 162, 94 + j * 110, 155, 86, 8, 2, 100 );
						}
						if( app.selGrp == 1 ) {
							// Grid ids begin at 18, after the four side buttons (14 to 17), so
							// cell (row 1, column 2) gets 18 + 5 = 23.
							sys_key_req( 14 + 4 + j * 3 + i, w + i * 162, 94 + j * 110, 155, 86, 1, 2 );
						}

						// The label table is chosen by name_input_mode + selOpt, so the sum must
						// stay within the table's six rows.
						if( k < name_input_btn_str_tbl[app.name_input_mode + app.selOpt].Length ) {
							__setColor( app, 0xffffff );
							if( ( n & 0x4000 ) != 0 ) {
								__setColor( app, 0xffff00 );
							}

							drawString_sub( app, name_input_btn_str_tbl[app.name_input_mode + app.selOpt][k], w + 77 + i * 162, 114 + j * 110, 9 );
						}

						k++;
					}
				}
			}

			setFont( 0, KEY_DIR_10 );
			__setColor( app, 0xffffff );
			setShadowColor( app, 0 );
			if( japan ) {
				drawString_sub( app, "名前を決めてください", 960 / 2, 16, 9 );
			} else {
				drawString_sub( app, "Please decide the character's name:", 960 / 2, 16, 9 );
			}

			menu_bup_draw_sub( app, 150, KEY_DIR_SC_UP, chr_idx, 9, 0, 0, 0, -1 );

			sz_x1 = 420;
			// Walks the 10 name slots from x 420, and each filled slot moves x right by its text
			// width.
			for( j = 0; j < 10; j ++ ) {
				__setColor( app, 0xffffff );
				if( app.name_input_idx == j ) {
					// The cursor block shows for 10 ticks and hides for 10. While it shows, the
					// text color switches to black so the character under it stays readable.
					if( app.sysTim / 10 % 2 == 0 ) {
						drawString_sub( app, "■", sz_x1, KEY_DIR_MENU, 8 );
						__setColor( app, 0x000000 );
					}
				}

				if( app.input_name[j] != -1 ) {
					string str = name_str_tbl[app.input_name[j]].ToString();
					drawString_sub( app, str, sz_x1, KEY_DIR_MENU, 8 );
					// Codes of 67 and up take two slots, so the loop skips the next slot after
					// drawing one of them.
					if( app.input_name[j] >= 67 ) {
						j ++;
					}
					sz_x1 += get_str_width( str );
				}
			}

			// Both flags are reset on every draw call.
			app.sys_key_req_hosei_flg = 0;
			app.name_input_on_flg = 0;

			// "No more input" notice: a key area covering the whole screen (id 14) lets any touch
			// close it, and pattern 57 cycles through frames 355 to 359 every 4 ticks.
			if( app.selGrp == 4 ) {
				fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 );
				window_draw( app, 0, 205, 960, 230, 1, 4, 100 );
				__setColor( app, 0xffffff );
				if( japan ) {
					drawString_sub( app, "これ以上入力できません！", 960 / 2, 320 - 13, 9 );
				} else {
					drawString_sub( app, "You can't input any more!", 960 / 2, 320 - 13, 9 );
				}
				draw_ptn( app, 57, 860, 355 + ( app.sysTim / 4 % 5 ) );

				sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );

			} else if( app.selGrp >= 2 ) {
				fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 );
				if( japan ) {
					if( app.selGrp == 2 ) {
						sel_window_draw( app, 0, 205, menu_sel_str_tbl[KEY_DIR_17], menu_sel_ans_str_tbl[KEY_DIR_17], 2, app.selAsk, 14, 0 );
					} else {
						sel_window_draw( app, 0, 205, menu_sel_str_tbl[KEY_DIR_18], menu_sel_ans_str_tbl[KEY_DIR_18], 2, app.selAsk, 14, 0 );
					}
				} else {
					if( app.selGrp == 2 ) {
						sel_window_draw( app, 0, 205, e_menu_sel_str_tbl[KEY_DIR_17], e_menu_sel_ans_str_tbl[KEY_DIR_17], 2, app.selAsk, 14, 0 );
					} else {
						sel_window_draw( app, 0, 205, e_menu_sel_str_tbl[KEY_DIR_18], e_menu_sel_ans_str_tbl[KEY_DIR_18], 2, app.selAsk, 14, 0 );
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds which input group a character code belongs to and, for most groups, which button of
	/// name_input_btn_tbl holds it. btn_pos stays -1 when the group is not searched or the code is
	/// not found.
	/// </summary>
	int get_input_info(GameLib app, int moji_idx, out int btn_pos)
	{
		int j, k;
		int type = -1;
		int a, n2;
		int[] name_input_str_tbl_info = new int[] { 26, 52, 67, 148, 277, 9999 };
		n2 = name_input_str_tbl_info.Length;
		for( j = 0; j < n2; j ++ ) {
			// Each group is the first upper bound the code falls under. Codes 229 to 252 go to
			// group 0 and 253 to 276 to group 1 ahead of the bounds: for example 30 gives group 1,
			// 100 gives group 3, 240 gives group 0 and 260 gives group 1.
			if( ( j == 0 && moji_idx >= 229 && moji_idx < 253 ) || ( j == 1 && moji_idx >= 253 && moji_idx < 277 ) || ( moji_idx < name_input_str_tbl_info[j] ) ) {
				break;
			}
		}
		type = j;
		btn_pos = -1;

		// Groups 2 and 5 skip the button search.
		if( type != 2 && type != 5 ) {
			n2 = name_input_btn_tbl[type].Length;
			for( j = 0; j < n2; j ++ ) {
				a = name_input_btn_tbl[type][j].Length;
				for( k = 0; k < a; k ++ ) {
					if( name_input_btn_tbl[type][j][k] == moji_idx ) {
						btn_pos = j;
						// Setting j to n2 ends the outer loop after the inner break, so the first
						// button that holds the code wins.
						j = n2;
						break;
					}
				}
			}
		}

		return type;
	}

	/// <summary>
	/// Handles input for the arena menus, one selGrp state per call. Every confirm re-initialises
	/// sel_ctrl with the next list's item count: 3 difficulties, then 2 answers.
	/// </summary>
	void tougijyou_ctrl( GameLib app )
	{
		int i;
		int z = 0;

		// Sets this draw bit on every call, in every state.
		app.cptDrw |= 0x00040000;

		if( app.selGrp == 0 ) {
			// Direct touch selection: only when no joyCnt bit in mask 1225 is held. A touch on a
			// new item moves the cursor, and a touch on the current item (or any touch in
			// touch_mode) sets z, which confirms below.
			if( ( app.joyCnt & 1225 ) == 0 && ( app.joyTrg & ( 31 << 14 ) ) != 0 ) {
				i = get_sc_key_idx( app.joyTrg & ( 31 << 14 ) );

				if( app.selEqu != i ) {
					app.selEqu = i;
					sel_ctrl_init( app, 0, app.selEqu, app.selMax );
					if( touch_mode == 0 ) {
						snd_req_sub( app, KEY_DIR_SC_UP, 1 );
					} else {
						z = 1;
					}
				} else {
					z = 1;
				}
			}

			// Leaving the arena writes the same script variables as entering it, but with 99 in
			// place of the cup.
			if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
				snd_req_sub( app, 14, 1 );
				app.scr_hensu[KEY_DIR_4] = 99;
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
			} else if( ( app.joyTrg & ( 1 << 10 ) ) != 0 || z != 0 ) {
				// Cup 0 is always open, and cup c needs flag 122 + (c - 1) * 3, so cups 1, 2 and 3
				// check flags 122, 125 and 128.
				if( app.selEqu == 0 || app.scr_flg[122 + ( app.selEqu - 1 ) * 3] != 0 ) {
					snd_req_sub( app, KEY_DIR_SC_DN, 1 );

					app.selGrp ++;
					app.selMnu = 0;
					sel_ctrl_init( app, 1, app.selMnu, 3 );
				}
			} else {
				app.selEqu = sel_ctrl( app );
			}
		} else if( app.selGrp == 1 ) {
			// Touch on the three difficulty items. Unlike the other states, touch_mode does not
			// turn a new pick into a confirm here.
			if( ( app.joyCnt & 1225 ) == 0 && ( app.joyTrg & ( 7 << 14 ) ) != 0 ) {
				i = get_sc_key_idx( app.joyTrg & ( 7 << 14 ) );

				if( app.selMnu != i ) {
					app.selMnu = i;
					sel_ctrl_init( app, 1, app.selMnu, app.selMax );

					snd_req_sub( app, KEY_DIR_SC_UP, 1 );
				} else {
					z = 1;
				}
			}

			if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
				snd_req_sub( app, 14, 1 );

				app.selGrp --;
				i = 4;
				// Going back rebuilds the cup list with 4 items when flag 128 is set and 3 when it
				// is not, which matches what tougijyou_draw shows.
				if( app.scr_flg[128] == 0 ) {
					i = 3;
				}
				sel_ctrl_init( app, 0, app.selEqu, i );
			} else if( ( app.joyTrg & ( 1 << 10 ) ) != 0 || z != 0 ) {
				// Difficulty 0 is always open, and difficulty d of cup c needs flag
				// KEY_ALL_WORK_IDX + c * 3 + d - 1.
				if( app.selMnu == 0 || app.scr_flg[KEY_ALL_WORK_IDX + app.selEqu * 3 + app.selMnu - 1] != 0 ) {
					snd_req_sub( app, KEY_DIR_SC_DN, 1 );

					app.selGrp ++;
					app.selAsk = 0;
					sel_ctrl_init( app, 1, app.selAsk, 2 );
				}
			} else {
				app.selMnu = sel_ctrl( app );
			}
		} else if( app.selGrp == 3 ) {
			// Mask 1024 * 17 covers the confirm bit and key id 14, the full-screen area registered
			// by the notice.
			if( ( app.joyTrg & ( 1024 * 17 ) ) != 0 ) {
				snd_req_sub( app, KEY_DIR_SC_DN, 1 );

				app.sftKeyChg = 3;
				app.selGrp = 1;
				sel_ctrl_init( app, 1, app.selMnu, 3 );
			}
		} else {
			if( ( app.joyCnt & 1225 ) == 0 && ( app.joyTrg & ( 3 << 14 ) ) != 0 ) {
				i = get_sc_key_idx( app.joyTrg & ( 3 << 14 ) );

				if( app.selAsk != i ) {
					app.selAsk = i;
					sel_ctrl_init( app, 1, app.selAsk, 2 );
					if( touch_mode == 0 ) {
						snd_req_sub( app, KEY_DIR_SC_UP, 1 );
					} else {
						z = 1;
					}
				} else {
					z = 1;
				}
			}

			// Yes/no state: cancel, confirm and a touch confirm all end up here, and cancel plays
			// sound 14 while the others play KEY_DIR_SC_DN.
			if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 || ( app.joyTrg & 1024 ) != 0 || z != 0 ) {
				if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
					snd_req_sub( app, 14, 1 );
				} else {
					snd_req_sub( app, KEY_DIR_SC_DN, 1 );
				}

				// Cancel and answer 0 both go back to the difficulty list.
				if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 || app.selAsk == 0 ) {
					app.selGrp --;
					sel_ctrl_init( app, 1, app.selMnu, 3 );
				} else if( sint_get( app, app.scr_hensu, 308 ) >= tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1] ) {
					app.scr_hensu[KEY_DIR_4] = (short)app.selEqu;
					app.scr_hensu[KEY_DIR_5] = (short)app.selMnu;
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
					app.scr_flg[19 + 123] = 1;
					app.scr_hensu[KEY_DIR_14] = 0;

					// The fee is taken by adding its negative, after the cup and difficulty are
					// stored for the arena.
					hen_gold_add( app, tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1] * ( -1 ) );
					app.not_flip_cnt = 1;
				} else {
					app.sftKeyChg = 0;
					app.selGrp = 3;
				}
			} else {
				app.selAsk = sel_ctrl( app );
			}
		}
	}

	/// <summary>
	/// Paints the arena menus for the state tougijyou_ctrl left in selGrp: the cup list in state 0,
	/// the cup's rounds, prize, rule and difficulty boxes otherwise, and the confirm or
	/// not-enough-gold popups in states 2 and 3.
	/// </summary>
	void tougijyou_draw( GameLib app )
	{
		string str;
		string[] tougi_round_str_tbl;
		string[] e_tougi_round_str_tbl;
		string[] cup_name_tbl;
		string[] e_cup_name_tbl;
		int[] round_color_tbl;
		int[] cup_icon_tbl;
		int i, j, xc, alpha, cp, y2;
		int n, flg, key;
		int tougijyou_cup_cx = 138;
		int tougijyou_cup_xsz = 684;
		int tougijyou_cup_ysz = 80;
		int tougijyou_enmy_cx0 = 288;

		tougi_round_str_tbl = new string[] { "１回戦", "２回戦", "３回戦", "最終戦" };
		e_tougi_round_str_tbl = new string[] { "Round 1", "Round 2", "Round 3", "Final round" };

		round_color_tbl = new int[] { 0x94f4ff, 0x5aeeff, 0x00e4ff, 0xff0000 };

		cup_name_tbl	=  new string[] { "ブロンズカップ", "シルバーカップ", "ゴールドカップ", "メイドカップ" };
		e_cup_name_tbl	=  new string[] { "Bronze Cup", "Silver Cup", "Gold Cup", "Maid Cup" };

		cup_icon_tbl = new int[] { 141, 142, 143, 143 };

		__setColor( app, 0xffffff );
		setShadowColor( app, 0 );

		if( app.selGrp == 0 ) {
			// In state 0 the gradient stops at y 456 to leave room for the message window and
			// prompt below it.
			fillRectGradationRGB( -screen_ofx, -screen_ofy, screen_width, 456 + screen_ofy + screen_ofy, 0x7f, 0x00, 0x4b, 0x4b, 0 );
			msg_window_draw( app, 0 - screen_ofx, 456 + screen_ofy, 0 );

			setFont( 0, KEY_DIR_18 );
			if( japan ) {
				drawString_sub( app, "ランクを選んでね！", KEY_DIR_11, 456 + screen_ofy + KEY_DIR_10, 0 );
			} else {
				drawString_sub( app, "Choose the rank!", KEY_DIR_11, 456 + screen_ofy + KEY_DIR_10, 0 );
			}
			setFont( 0, KEY_DIR_10 );
		} else {
			fillRectGradationRGB( -screen_ofx, -screen_ofy, screen_width, screen_height, 0x7f, 0x00, 0x4b, 0x4b, 0 );
		}

		__setColor( app, 0xffba00 );
		if( japan ) {
			drawString_sub( app, "所持金", 750, -screen_ofy, 8 );
		} else {
			drawString_sub( app, "Money owned", 750, -screen_ofy, 8 );
		}
		__setColor( app, 0xffffff );
		// Gold held, read from script variable 308, is shown at the top right in every state.
		draw_kazu_str_sub( app, sint_get( app, app.scr_hensu, 308 ), 1, 580 + 373, -screen_ofy, 1, 8, KEY_DIR_2 );
		__setColor( app, 0xffba00 );
		if( japan ) {
			drawString_sub( app, "ＧＯＬＤ", 974, -screen_ofy, 8 );
		} else {
			drawString_sub( app, "GOLD", 974, -screen_ofy, 8 );
		}

		if( app.selGrp == 0 ) {
			// The fourth cup row appears only once flag 128 is set.
			i = 4;
			if( app.scr_flg[128] == 0 ) {
				i = 3;
			}

			for( j = 0; j < i; j ++ ) {
				int yc = 115 + j * 90;
				n = 8;
				flg = 0;
				__setColor( app, 0xffffff );
				alpha = 100;
				if( j == app.selEqu && app.sys_save[KEY_DIR_17] != 0 ) {
					n |= 0x4000;
					__setColor( app, 0xffff00 );
					flg = 4;
				}

				cp = 14 + j;
				// Locked cups are drawn at half alpha and with cp 0 instead of 14 + j, using the
				// same unlock flags tougijyou_ctrl checks.
				if( j != 0 && app.scr_flg[122 + ( j - 1 ) * 3] == 0 ) {
					alpha = 50;
					cp = 0;

				}
				draw_win_cur_area( app, tougijyou_cup_cx, yc, tougijyou_cup_xsz, tougijyou_cup_ysz, n, flg, alpha, cp );

				if( japan ) {
					drawString_sub( app, cup_name_tbl[j] , 960 / 2, yc + 28, 9 );
				} else {
					drawString_sub( app, e_cup_name_tbl[j] , 960 / 2, yc + 28, 9 );
				}
				draw_ptn_sub2( app, cup_icon_tbl[j], tougijyou_cup_cx + 146, yc + 5, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0 );
				draw_ptn_sub2( app, cup_icon_tbl[j], tougijyou_cup_cx + tougijyou_cup_xsz - 100 - 114, yc + 5, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0 );
			}
		} else {
			window_draw( app, 0, 40, 960, 328, 4, 1, 100 );

			draw_ptn( app, cup_icon_tbl[app.selEqu], 64, KEY_DIR_SHARP );
			draw_ptn( app, cup_icon_tbl[app.selEqu], 828, KEY_DIR_SHARP );

			setFont( 0, KEY_DIR_22 );
			__setColor( app, 0xffff00 );
			string msg = "";
			if( japan ) {
				msg = string.Format( "－ {0} ＣＵＰ －", tougijyou_cup_tbl[app.selEqu] );
			} else {
				msg = string.Format( "- {0} Cup -", e_tougijyou_cup_tbl[app.selEqu] );
			}
			drawString_sub( app, msg, 480, 64, 9 );
			setFont( 0, KEY_DIR_10 );

			for( j = 0; j < 4; j ++ ) {
				__setColor( app, round_color_tbl[j] );
				if( japan ) {
					drawString_sub( app, tougi_round_str_tbl[j], 96 + 42 + 54, 119 + j * 34, 8 );
				} else {
					drawString_sub( app, e_tougi_round_str_tbl[j], 96 + 42 + 54, 119 + j * 34, 8 );
				}

				__setColor( app, 0xffffff );
				if( japan ) {
					// Enemy group names are stored 4 rounds per difficulty and 12 per cup: cup 0,
					// difficulty 2, final round (j 3) reads entry 0 + 8 + 3 = 11.
					drawString_sub( app, tougijyou_emy_grp_name[app.selEqu * 4 * 3 + app.selMnu * 4 + j], 288, 119 + j * 34, 8 );
				} else {
					drawString_sub( app, e_tougijyou_emy_grp_name[app.selEqu * 4 * 3 + app.selMnu * 4 + j], 288, 119 + j * 34, 8 );
				}

				if( japan ) {
					drawString_sub( app, "チーム戦", tougijyou_enmy_cx0 + 192 + 192, 119 + j * 34, 8 );
				} else {
					drawString_sub( app, "Team battle", tougijyou_enmy_cx0 + 192 + 192, 119 + j * 34, 8 );
				}
			}

			__setColor( app, 0xff8c00 );
			if( japan ) {
				drawString_sub( app, "景　品", 192, 272, 8 );
			} else {
				drawString_sub( app, "Prizes", 192, 272, 8 );
			}
			__setColor( app, 0xffffff );
			if( japan ) {
				drawString_sub( app, tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0], 312, 272, 8 );
			} else {
				drawString_sub( app, e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0], 312, 272, 8 );
			}
			// The prize icon is drawn only when its table entry is not -1.
			if( tougijyou_syouhin_icon_tbl[app.selEqu * 3 + app.selMnu] != -1 ) {
				draw_ptn_sub( app, tougijyou_syouhin_icon_tbl[app.selEqu * 3 + app.selMnu], 272, 59 + 208, 50, 50, 0 );
			}

			__setColor( app, 0xff8c00 );
			if( japan ) {
				drawString_sub( app, "特殊ルール：", 192, 306, 8 );
			} else {
				drawString_sub( app, "Special rules:", 192, 306, 8 );
			}
			__setColor( app, 0xffffff );
			if( japan ) {
				drawString_sub( app, tougijyou_jyouken_list[app.selEqu * 3 + app.selMnu], tougijyou_enmy_cx0 + 24 + 24, 306, 8 );
			} else {
				drawString_sub( app, e_tougijyou_jyouken_list[app.selEqu * 3 + app.selMnu], 336, 306, 8 );
			}

			__setColor( app, 0xffffff );
			if( japan ) {
				drawString_sub( app, "チャレンジする難易度を選択してください", 960 / 2, 320 + 60, 9 );
			} else {
				drawString_sub( app, "Please select the difficulty you want to try.", 960 / 2, 320 + 60, 9 );
			}

			for( j = 0; j < 3; j ++ ) {
				__setColor( app, 0xffffff );
				n = 8;
				flg = 0;
				alpha = 100;
				cp = 14 + j;
				if( j == app.selMnu && app.selGrp == 1 ) {
					n |= 0x4000;
					__setColor( app, 0xffff00 );
					flg = 4;
				}
				// Locked difficulties are drawn gray, at half alpha and with cp 0, using the same
				// flag formula as the confirm check in tougijyou_ctrl.
				if( j != 0 && app.scr_flg[KEY_ALL_WORK_IDX + app.selEqu * 3 + j - 1] == 0 ) {
					alpha = 50;
					__setColor( app, 0x949494 );
					cp = 0;
				}

				// Boxes step 330 pixels: x 1, 331 and 661, each 316 wide, with text centered at
				// 159 + j * 330.
				draw_win_cur_area( app, 1 + j * 320 + j * 10, 320 + 94, 316, 144, n, flg, alpha, cp );

				setFont( 0, KEY_DIR_22 );
				if( japan ) {
					drawString_sub( app, tougijyou_level_tbl[j], 159 + j * 320 + j * 10, 437 - 6, 9 );
				} else {
					drawString_sub( app, e_tougijyou_level_tbl[j], 159 + j * 320 + j * 10, 437 - 6, 9 );
				}
				setFont( 0, KEY_DIR_10 );

				if( japan ) {
					// Shows the suggested level (column 0 of tougijyou_info_tbl), and the fee
					// below shows column 1.
					str = string.Format( "ＬＶ{0}～相当", get_str_large_num( app, tougijyou_info_tbl[app.selEqu * 3 + j, 0], 1 ) );
					drawString_sub( app, str, 159 + j * 320 + j * 10, 483, 9 );
				} else {
					str = string.Format( "Level {0} - appropriate", get_str_large_num( app, tougijyou_info_tbl[app.selEqu * 3 + j, 0], 1 ) );
					drawString_sub( app, str, 159 + j * 320 + j * 10, 483, 9 );
				}

				if( japan ) {
					drawString_sub( app, "参加費", 39 + j * 320 + j * 10, 516, 8 );
					draw_kazu_str_sub( app, tougijyou_info_tbl[app.selEqu * 3 + j, 1] , 1, 231 + j * 320 + j * 10, 516, 1, 8, -1 );
					drawString_sub( app, "Ｇ", 255 + j * 320 + j * 10, 516, 8 );
				} else {
					drawString_sub( app, "Participants", 39 + j * 320 + j * 10, 516, 8 );
					draw_kazu_str_sub( app, tougijyou_info_tbl[app.selEqu * 3 + j, 1] , 1, 231 + j * 320 + j * 10, 516, 1, 8, -1 );
					drawString_sub( app, "G", 255 + j * 320 + j * 10, 516, 8 );
				}
			}

			if( app.selGrp == 2 ) {
				fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 );
				window_draw( app, 0, 205, 960, 230, 8, 5, 100 );
				__setColor( app, 0xffffff );
				if( japan ) {
					drawString_sub( app, "挑戦しますか？", 960 / 2, 227, 9 );
				} else {
					drawString_sub( app, "Do you want to try?", 960 / 2, 227, 9 );
				}

				for( j = 0; j < 2; j ++ ) {
					// Yes/no buttons are placed from row 1 of sel_btn_pos_tbl, with the answer
					// index j as the cursor and key id 14 + j.
					xc = 8 + sel_btn_pos_tbl[1, 0] + j * sel_btn_pos_tbl[1, 2];
					y2 = 205;
					__setColor( app, 0xffffff );
					i = 0;
					key = KEY_DIR_2;
					if( j == app.selAsk && app.sys_save[KEY_DIR_17] != 0 ) {
						i = 4;
						key |= 0x4000;
						__setColor( app, 0xffff00 );
					}
					draw_win_cur_area( app, xc, y2 + 123, sel_btn_pos_tbl[1, 1], 25 + 25 + 20, key, i, 100, 14 + j );
					if( japan ) {
						drawString_sub( app, ask_str[j], xc + sel_btn_pos_tbl[1, 1] / 2, y2 + 123 + KEY_DIR_10, 9 );
					} else {
						drawString_sub( app, e_ask_str[j], xc + sel_btn_pos_tbl[1, 1] / 2, y2 + 123 + KEY_DIR_10, 9 );
					}
				}
			} else if( app.selGrp == 3 ) {
				fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 );
				window_draw( app, 0, 205, 960, 230, 8, 5, 100 );
				__setColor( app, 0xffffff );
				if( japan ) {
					drawString_sub( app, "ＧＯＬＤが足りません！", 960 / 2, 320 - 13, 9 );
				} else {
					drawString_sub( app, "You don't have enough Gold!", 960 / 2, 320 - 13, 9 );
				}
				// Same notice layout as the name screen's "no more input": a pattern frame that
				// cycles every 4 ticks and a full-screen key area 14 to close it.
				draw_ptn( app, 57, 860, 355 + ( app.sysTim / 4 % 5 ) );

				sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
			}
		}
	}

	/// <summary>
	/// Empties all 50 history entries and the kept name, and restarts appending at index 0.
	/// </summary>
	void msg_rireki_init( GameLib app )
	{
		int j;

		for( j = 0; j < 50; j ++ ) {
			app.scr_keep_msg[j] = string.Empty;
			app.scr_keep_name_idx[j] = -1;
		}
		app.keep_scr_name = string.Empty;
		app.scr_keep_msg_idx = 0;
	}

	/// <summary>
	/// Moves the up to 5 current script lines into the history. Empty and single-space lines are
	/// skipped, and all 5 now_scr_msg slots are cleared either way.
	/// </summary>
	void msg_rireki_set( GameLib app )
	{
		int j;

		for( j = 0; j < 5; j ++ ) {
			if( app.save_now_scr_msg[j] != string.Empty && app.save_now_scr_msg[j] != " " ) {
				// When all 50 entries are full, every entry shifts down one, so the oldest is
				// dropped and the new line goes to index 49.
				if( app.scr_keep_msg_idx == 50 ) {
					int i;

					for( i = 1; i < 50; i ++ ) {
						app.scr_keep_msg[i - 1] = app.scr_keep_msg[i];
						app.scr_keep_name_idx[i - 1] = app.scr_keep_name_idx[i];
					}
					app.scr_keep_msg_idx --;
				}

				app.scr_keep_msg[app.scr_keep_msg_idx] = app.save_now_scr_msg[j];
				app.scr_keep_name_idx[app.scr_keep_msg_idx] = -1;

				if( j == 0 ) {
					app.scr_keep_name_idx[app.scr_keep_msg_idx] = 1;
					app.keep_scr_name = app.save_now_scr_msg[j];
				}

				app.save_now_scr_msg[j] = string.Empty;
				app.scr_keep_msg_idx ++;
			}
			// key_zero_cnt_time is also reset on each of the five passes, whether or not anything
			// was stored.
			app.now_scr_msg[j] = string.Empty;

			app.key_zero_cnt_time = 0;
		}
	}

	/// <summary>
	/// Opens the history view with its first row, soft-key states cleared, and genFlg set to 10
	/// with genCnt restarted.
	/// </summary>
	private void   rireki_init( GameLib app )
	{
		app.itemIdx = 0;
		// The start offset is 32 per entry beyond the first 17, clamped at 0: 20 entries give 96,
		// and 10 entries give 0.
		app.itemIdxSta = ( app.scr_keep_msg_idx - 17 ) * 32;
		if( app.itemIdxSta < 0 ) {
			app.itemIdxSta = 0;
		}

		app.sftKeyChg2 = 0;
		app.sftKeyChg = 0;
		app.rireki_disp_flg = 1;

		app.genCnt = 0;
		app.genFlg = 10;

		if( japan ) {
			app.menu_title = "履歴";
		} else {
			app.menu_title = "History";
		}
	}
}
