public partial class gameSystem
{
    public const int KEY_DIR_SC_UP = 12;
    public const int KEY_DIR_1 = 15;
    public const int KEY_DIR_2 = 16;
    public const int KEY_DIR_3 = 17;
    public const int KEY_DIR_4 = 18;
    public const int KEY_DIR_6 = 20;
    public const int KEY_DIR_10 = 24;
    public const int KEY_DIR_13 = 27;
    public const int KEY_DIR_16 = 30;
    public const int KEY_DIR_17 = 31;
    public const int KEY_DIR_18 = 32;
    public const int KEY_DIR_19 = 33;
    public const int KEY_DIR_20 = 34;
    public const int KEY_DIR_23 = 37;
    public const int KEY_DIR_24 = 38;
    public const int KEY_DIR_28 = 42;
    public const int KEY_DIR_SHARP = 48;
    public const int KEY_DIR_ANA_ALL4 = 53;
    public const int KEY_DIR_ALL = 55;
    public const int KEY_DIR_MAX = 56;

    private int msg_show_flg;

	private int code_trophy_num;	// Trophyシステムを代用するデータ
	private static int code_analytics_value = 0; // Analyticsを代用するデータ
	private int screen_width, screen_ofx, screen_ofy;
	private int font_size; //フォントの大きさはここで決まっています

	public static bool japan = true;//日本語設定か英語設定か

    private SHARED_DATA shared_data;

	private  int [] chr_name_col;
	private  string [,] shop_sel_msg_tbl;
	private  string [,] e_shop_sel_msg_tbl;

	// 名前ウインドウの描画
	// パラメータ：app	作成したWindowsアプリの変数
	// 戻り値：なし
	private void scr_name_draw(GameLib app){
		int px, py;
		// The name window is drawn at the left edge after cancelling screen_ofx, and vertically at
		// 456 plus screen_ofy, less KEY_DIR_6.
		int ofx = 0 - screen_ofx;
		int ofy = 456 + screen_ofy - KEY_DIR_6;
		// Nothing is drawn while name_win_cod is 999.
		if( app.name_win_cod != 999 ) {
			// Drawing goes ahead when no flash effect is running, when mov_next_flg is set, or
			// when the low seven bits of efe_draw_flg are other than 1, 2 and 3. For example, 0x82
			// masks to 2 and blocks the name unless mov_next_flg is true.
			if( app.efe_draw_flg == 0	// フラッシュイベントをしていない
			|| app.mov_next_flg == true
			|| ( (app.efe_draw_flg&0x7f)!=2 && (app.efe_draw_flg&0x7f)!=3 && (app.efe_draw_flg&0x7f)!=1 ) ) {	// フラッシュイベント中でもテキストウインドウ消去時ではない
				// A further gate: effect_req_cnt must not exceed tefe_lock_cnt, unless gamPha
				// equals KEY_DIR_MAX.
				if( shared_data.effect_req_cnt<=app.tefe_lock_cnt || app.gamPha==KEY_DIR_MAX ) {
					name_window_draw( app, ofx, ofy, 0, 0 );
					setFont( 0, KEY_DIR_18 );
					px = ofx + KEY_DIR_23;
					py = ofy + 6 + 4;
					// Every index from 10 upward shares chr_name_col[10], so that table needs at
					// least eleven entries.
					if( app.name_win_idx<10 ) {				// キャラクター名
						__setColor( app, chr_name_col[app.name_win_idx] );
					} else {
						__setColor( app, chr_name_col[10] );
					}
                    setShadowColor(app, 0);
                    drawString_sub( app, get_chr_name( app, app.name_win_idx ), px, py, 8 );
					// The drawn name is recorded in slot 0 of now_scr_msg for the history, but it
					// is blanked when it equals keep_scr_name.
					app.now_scr_msg[0] = get_chr_name( app, app.name_win_idx );
					if( app.now_scr_msg[0] == app.keep_scr_name ) {
						app.now_scr_msg[0] = string.Empty;
					}
					setFont( 0, KEY_DIR_10 );
				}
			}
		}
	}

	// 文章表示
	// パラメータ：app	作成したWindowsアプリの変数
	// 戻り値：なし
	private void scr_msg_draw(GameLib app){
        // Draws the message window each frame. Choices are laid out when scr_msg_wait is 2;
        // otherwise backed-up lines are redrawn, the current lines are revealed a character at a
        // time from scr_msg_put_cnt, and scr_msg_draw_chk is counted down until the lines are
        // committed to the history.
        int px, py;
		int ofx = 0;
		int ofy = 0;
		int adj_y = KEY_DIR_16;
		int adj_y2 = KEY_DIR_24;
		int add_x = 0;
		int add_y2 = 0;

		msg_show_flg = 4;

		app.scr_msg_draw_cnt++;
		// A scr_msg_draw_chk of 100 or more discards both the live and the saved text of all five
		// slots.
		for( int i=0; i<5; i++ ) {
			app.scr_keep_msg_line[i] = 0;
			if( app.scr_msg_draw_chk >= 100 ) {
				app.now_scr_msg[i] = string.Empty;
				app.save_now_scr_msg[i] = string.Empty;
			}
		}
		setFont( 0, KEY_DIR_18 );
		// scr_msg_up_flg and scr_msg_user_x are saved here and written back after the layout is
		// chosen, so the backed-up placement restored below only affects this frame.
		sbyte bk_scr_msg_up_flg = (sbyte)app.scr_msg_up_flg;
		int bk_scr_msg_user_x = app.scr_msg_user_x;
		if( app.scr_msg_shop_msg_flg == 0 )
        {
	 		if( app.yad_plate_flg == 0 || app.yad_plate_flg == 2 )
            {
				// When scr_msg_wait has just fallen from 1 to 0 with a valid scr_msg_idx, the
				// placement stored in the bk_ fields is used.
				if( app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1 )
                {
					app.scr_msg_up_flg = app.bk_scr_msg_up_flg;
					app.scr_msg_user_x = app.bk_scr_msg_user_x;
					app.scr_msg_user_y = app.bk_scr_msg_user_y;
				}
			}
		}
		// With the up flag set, the base row offset shrinks by 10 when uin_cnt_max is 2, and by
		// KEY_DIR_6 otherwise.
		if( app.scr_msg_up_flg != 0 ) {
			if( app.uin_cnt_max==2 ) {
				adj_y2 -= 10;
			} else {
				adj_y2 -= KEY_DIR_6;
			}
		}
		px = ofx+adj_y;
		int ay, adj_y3, adj_y4;
		// ay keeps the default top row, where the fixed first line and the backed-up lines go in
		// choice mode. The branches below may move py.
		ay = py = 456 + screen_ofy + adj_y2+ofx;
		adj_y3 = adj_y4 = KEY_DIR_28;
		// In choice mode the first row sits at 149 when there are two choices (uin_cnt_copy/2 ==
		// 2) and at 92 otherwise, and rows are spaced 114 apart.
		if( app.scr_msg_wait == 2 )
        {
	 		if( app.scr_msg_shop_msg_flg == 0 )
			{
	 			if( app.yad_plate_flg == 0 || app.yad_plate_flg == 2 )
				{
					if( app.uin_cnt_copy/2==2 )
                    {
						py = 149;
					}
                    else
                    {
						py = 92;
					}
					adj_y3 = 114;
				}
			}
		}
        else if( app.scr_msg_user_x>=0 )
        {
			px = ofx+app.scr_msg_user_x;
			py = 456 + screen_ofy + app.scr_msg_user_y;
		}
        else if( app.scr_tbox_msg_flg != 0 )
        {
			// In text-box mode a single line sits lower, at 248, than several lines, at 226, and
			// the smaller font is used.
			if( app.scr_msg_line==1 ) {
				py = 248;
			} else {
				py = 226;
			}
			setFont( 0, KEY_DIR_10 );
		}
		app.scr_msg_up_flg = bk_scr_msg_up_flg;
		app.scr_msg_user_x = bk_scr_msg_user_x;

		// scr_keep_msg_idx2 is 9999 while choices and backed-up lines are drawn. It is reset to 1
		// before the live lines and goes up by one per line.
		app.scr_keep_msg_idx2 = 9999;
		if( app.scr_msg_wait == 2 && app.uin_posi[app.sel_idx][2]!=0 )
        {
				// The row is picked by chr_size or idx_num and the column by choice index. Rows 2
				// and 3 have only two entries, so they fit at most two choices.
				int [][] uin_tbl = {
									new int[] { KEY_DIR_18, 31, KEY_DIR_16 },
									new int[] { KEY_DIR_18, -1, -1 },
									new int[] { KEY_DIR_18, 33 },
									new int[] { KEY_DIR_18, 34 },
									new int[] { KEY_DIR_18, 301, 48 }
									};
				// In shop mode a header goes at the top right unless scr_hensu[303] is 2. The
				// value 3 shows the coin count from scr_hensu[255] with a label; other values show
				// the sint_get value at 308 beside pattern 96.
				if( app.scr_msg_shop_msg_flg != 0 ) {
					setFont( 0, KEY_DIR_10 );
					if( app.scr_hensu[303]!=2 ) {
						__setColor( app, 16759296 );		// オレンジ色
                        setShadowColor(app, 0);
                        if ( app.scr_hensu[303]==3 ) {
							if( japan == true ) {
								drawString_sub( app, "所持コイン", 750, -screen_ofy, 8 );
							} else {
								drawString_sub( app, "Coins owned", 750, -screen_ofy, 8 );
							}
							__setColor( app, 16777215 );		// 白色
							draw_kazu_str_sub( app, app.scr_hensu[255], 1, 1000-47, -screen_ofy, 1, 8, 16 );
							__setColor( app, 16759296 );		// オレンジ色
							if( japan == true ) {
								drawString_sub( app, "枚", 1000-24, -screen_ofy, 8 );
							} else {
								drawString_sub( app, " ", 1000-24, -screen_ofy, 8 );
							}
						} else {
							window_draw( app, 750, -screen_ofy, 210, 55, 1, 2, 100 );
							__setColor( app, 16777215 );		// 白色
							draw_kazu_str_sub( app, sint_get( app, app.scr_hensu, 308 ), 1, 1000-98, -screen_ofy+15, 1, 8, 16 );
							draw_ptn( app, 96, 1000-75, -screen_ofy+14 );
						}
					}
					setFont( 0, KEY_DIR_18 );
  				} else if( app.yad_plate_flg == 0 ) {
	  				fillRectGradationRGB( -screen_ofx, -screen_ofy, screen_width, 456 + screen_ofy + screen_ofy, 127,0, 30,30,0 );
				}
 				if( app.yad_plate_flg != 0 ) {
					__setColor( app, 16777215 );		// 白色
                    setShadowColor(app, 0);
                    setFont( 0, KEY_DIR_10 );
                    setShadowColor(app, 0);
                    window_draw( app, 750, -screen_ofy, 210, 55, 1, 2, 100 );
					__setColor( app, 16777215 );		// 白色
					draw_kazu_str_sub( app, sint_get( app, app.scr_hensu, 308 ), 1, 1000-98, -screen_ofy+15, 1, 8, 16 );
					draw_ptn( app, 96, 1000-75, -screen_ofy+14 );
                    setFont( 0, KEY_DIR_18 );
				}
				setFont( 0, KEY_DIR_18 );
				// For the non-shop plate modes 0 and 2, each choice is a wide window. The selected
				// row gets extra style bits: 1048576 while scr_msg_sel_wait is positive, else
				// 16384. Its input area 14+i is registered 4 px higher and 8 px larger than the
				// window, except while the history is shown.
				for( int i=0; i<app.uin_cnt_copy/2; i++ ) {
					if( app.scr_msg_shop_msg_flg == 0 ) {
	 					if( app.yad_plate_flg == 0 || app.yad_plate_flg == 2 ) {
							int b_col = 8;
							int col_num = 1;
							if( i==app.sel_idx ) {
								if( app.scr_msg_sel_wait > 0 ) {
									b_col |= 1048576;
								} else {
									b_col |= 16384;
								}
								col_num = 0;
							}
							window_draw( app, 202, py-KEY_DIR_6+i*adj_y3, 558, 76, b_col, col_num, 100 );
							if( app.rireki_disp_flg == 0 ) {
								sys_key_req( 14+i, 198, py-KEY_DIR_6+i*adj_y3-4, 566, 84, 1, 2 );
							}
							continue;
						}
					}
					int win_col = 100;
					// Other modes draw icon buttons. The selected one takes its color from
					// icade_col_par_get when sys_save[KEY_DIR_17] is nonzero.
					if( i==app.sel_idx && app.sys_save[KEY_DIR_17]!=0 ) {
						win_col = icade_col_par_get();
					}
					// Buttons are 180 apart. Rows 0, 1 and 4 start at x 225, and rows 2 and 3,
					// used when scr_hensu[303] is 4 or 3, start at 309. For example, two buttons
					// in row 2 land at 309 and 489.
					if( app.scr_hensu[303]!=4 && app.scr_hensu[303]!=3 ) {
						int chr_size = 0;
						if( app.scr_hensu[303]==2 ) {
							chr_size = 1;
						} else if( app.scr_hensu[303]==0 || app.scr_hensu[303]==1 ) {
							if( app.scr_hensu[287] != 0 ) {
								chr_size = 4;
							}
						}
						draw_menu_icon_button( app, uin_tbl[chr_size][i], 45+180+i*180, 175, 100, 14+i, 100, win_col, 0, 0, 0, 0 );
					} else {
						int idx_num = 2;
						if( app.scr_hensu[303]==3 ) {
							idx_num = 3;
						}
						draw_menu_icon_button( app, uin_tbl[idx_num][i], 45+264+i*180, 175, 100, 14+i, 100, win_col, 0, 0, 0, 0 );
					}
				}
				setFont( 0, KEY_DIR_18 );
				if( app.scr_msg_shop_msg_flg == 0 ) {
	 				if( app.yad_plate_flg == 0 || app.yad_plate_flg == 2 ) {
						// The backed-up lines go at ay with KEY_DIR_28 spacing. add_y2 is still 0
						// here.
						for( int i=0; i<4; i++ ) {
							if( app.bk_scr_msg[i]!=null && app.bk_scr_msg[i].Length>0 ) {
								_code_drawString( app, app.bk_scr_msg[i], 0,65535, px,ay+i*(adj_y4+add_y2), 0,65533 );
							}
						}
					}
				}
				shared_data.sys_window_flg |= KEY_DIR_18;
		} else if( app.scr_msg_wait!=5 ) {
			shared_data.sys_window_flg |= 1;
			if( app.scr_msg_shop_msg_flg == 0 ) {
	 			if( app.yad_plate_flg == 0 || app.yad_plate_flg == 2 ) {
					// On the same 1-to-0 transition, the four backed-up lines are redrawn.
					// scr_voice_req_flg is swapped to its backup while they are drawn, then
					// restored, and the backup is zeroed.
					if( app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1 ) {
						int sound_flg = app.scr_voice_req_flg;
						app.scr_voice_req_flg = app.scr_voice_req_flg_bk;
						for( int i=0; i<4; i++ ) {
							if( app.bk_scr_msg[i]!=null && app.bk_scr_msg[i].Length>0 ) {
								app.cur_msg_len = (short)get_str_width( app.bk_a_msg[i] );
								// When font_size differs from KEY_DIR_18 (32), each row step grows
								// by the difference. For example, a size of 36 adds 4 per row.
								if( font_size != KEY_DIR_18 ) {
									add_y2 = font_size-KEY_DIR_18;
								}
								_code_drawString( app, app.bk_scr_msg[i], 0,65535, px,py+i*(adj_y3+add_y2), 0,65533 );
							}
						}
						app.scr_voice_req_flg = (short)sound_flg;
						app.scr_voice_req_flg_bk = 0;
					}
				}
			}
		}
		int y = app.scr_msg_put_cnt/KEY_DIR_6;
		int ay2 = 0;
		app.scr_keep_msg_idx2 = 1;
		int ch = 0;
		int cw = 0;
		for( int i=0; i<4 && i<=app.scr_msg_line; i++ ) {
			if( i==0 || y>ay2 ) {
				cw++;
				int len = y-ay2;
				if( len >= app.scr_msg_cnt[i] ) {
					len=app.scr_msg_cnt[i];
					ch++;
				}
				if( i==0 ) {					// 1段目は固定文字列
					// The fixed first line is taken from the table for the current language. Its
					// row is scr_hensu[250] and its column is 0 in plate modes, or 1, 2 or 3 as
					// scr_hensu[303] is 0, 1 or other.
					if( app.scr_msg_shop_msg_flg != 0 ||	 (app.yad_plate_flg==1 || app.scr_hensu[277] == 5) ) {
						int col = 0;
						if( app.yad_plate_flg != 0 ) {
							col = 0;
						} else if( app.scr_hensu[303]==0 ) {
							col = 1;
						} else if( app.scr_hensu[303]==1 ) {
							col = 2;
						} else {
							col = 3;
						}
						if( japan == true ) {
							_code_drawString( app, shop_sel_msg_tbl[app.scr_hensu[250],col], 0, 65535, px, ay,0,65535 );
						} else {
							_code_drawString( app, e_shop_sel_msg_tbl[app.scr_hensu[250],col], 0, 65535, px, ay,0,65535 );
						}
					}
				}
				app.cur_msg_len = (short)get_str_width( app.a_msg[i].ToString() );
				if( font_size != KEY_DIR_18 && app.scr_msg_wait != 2 ) {
					add_y2 = font_size-KEY_DIR_18;
				}
				_code_drawString( app, app.scr_msg[i], 0, 65535, px+add_x,py+i*(adj_y3+add_y2), 0,len );
				ay2 += app.scr_msg_cnt[i];
				y = app.scr_msg_put_cnt/KEY_DIR_6;
				app.scr_keep_msg_idx2++;
			}
			// Once every character is placed, scr_msg_draw_chk is capped at 4, so the countdown
			// ends within four frames. The condition reads as (chk in 0..899 and) or every drawn
			// line is complete.
			if( app.scr_msg_put_cnt >= app.scr_msg_cnt_max ) {
				if( app.scr_msg_draw_chk>=0 && app.scr_msg_draw_chk<900 || ch==cw ) {
					if( app.scr_msg_draw_chk!=0 && app.scr_msg_draw_chk>4 ) {
						app.scr_msg_draw_chk = 4;
					}
				}
			}
		}
		// The key-wait marker, pattern 57, appears only after the full text is out. It bobs 0 to 4
		// px with sysTim, at a different place in text-box mode.
		if( app.scr_msg_wait == 1 && app.scr_hensu[7] == 0 ) {
			if( app.efe_draw_flg == 0
			|| (app.msg_null_flg == 0 && (app.efe_draw_flg&128)!=0)
			|| ((app.efe_draw_flg&128)!=0 && app.efe_draw_key_wait == 2) ) {
				if( app.mov_next_flg == false ) {
				
				if( app.scr_msg_put_cnt == app.scr_msg_cnt_max ) {
					if( app.scr_tbox_msg_flg == 0 ) {
						draw_ptn( app, 57, 913+screen_ofx, 456+screen_ofy+125+ofy-KEY_DIR_SC_UP+app.sysTim/4%5 );
					} else {
						draw_ptn( app, 57, 790, 328+app.sysTim/4%5 );
					}
				}
				
				}
			}
		}
		mes_chr_make_chk( app );
		// When the countdown reaches 0, the live text is copied to save_now_scr_msg before
		// msg_rireki_set runs, and both are blanked after it.
		if( app.scr_msg_draw_chk!=0 && app.scr_msg_draw_chk > 0 ) {
			app.scr_msg_draw_chk--;
			if( app.scr_msg_draw_chk==0 ) {
				for( int i=0; i<5; i++ ) {
					app.save_now_scr_msg[i] = app.now_scr_msg[i];
				}
				msg_rireki_set( app );
				for( int i=0; i<5; i++ ) {
					app.save_now_scr_msg[i] = app.now_scr_msg[i] = string.Empty;
				}
				app.scr_msg_draw_flg_cnt = 0;
				app.scr_msg_draw_flg_cnt_max = 0;
			}
		}
		setFont( 0, KEY_DIR_10 );
	}

	// 文章表示の前処理
	// パラメータ：app	作成したWindowsアプリの変数
	// 戻り値：なし
	private void scr_msg_code_set(GameLib app) {
		// The per-message counters are zeroed. Then at most four lines, and no more than
		// scr_msg_line+1, go through _code_drawString at scr_msg_x/scr_msg_y. The last argument is
		// 65534, where scr_msg_draw passes a visible length or 65533.
		app.mes_fuki_cnt = app.mes_flg_cnt = app.mes_hen_cnt = 0;
		app.mes_befe_cnt = 0;
		app.item_set_cnt = app.item_clr_cnt = 0;
		app.top_msg_set_cnt = 0;
		app.tefe_set_cnt = 0;
		for( int i=0; i<4 && i<=app.scr_msg_line; i++ ) {
			app.cur_msg_len = (short)get_str_width( app.a_msg[i].ToString() );
			_code_drawString( app, app.scr_msg[i], 0, 65535, app.scr_msg_x, app.scr_msg_y+i*(app.fontHeight),0,65534 );
		}
	}

	// 実績達成チェック
	// パラメータ：idx	セットしたフラグ番号
	// パラメータ：fmem	セット前のフラグの値
	// 戻り値：なし
	private void scr_flg_set_analytics_achivement_chk(GameLib app, int idx, int fmem) {		// 実績達成のチェックをする
		// b is the new low byte and fmem the old one, so the trophy is checked only when a flag in
		// 510..529 changes to 2. Setting 2 again does not fire it. All twenty flags must then
		// equal 2.
		int b = app.scr_flg[idx]&255;
		if( b!=fmem && idx>=510 && idx<=529 && b==2 ) {
			bool ac_f = true;
			for( int ac=510; ac<=529; ac++ ) {
				if( app.scr_flg[ac] != 2 ) {
					ac_f = false;
					break;
				}
			}
			if( ac_f == true ) {
				scr_trophy_set( app, 0, KEY_DIR_SC_UP );
			}
		}
	}

	// フラグセットをする
	// パラメータ：idx	セットするフラグ番号
	// パラメータ：data	セットするデータ
	// 戻り値：なし
	private void scr_flg_set(GameLib app, int idx, int data) {
		// Writes are allowed only for indices 53..599, 27 and 37, or for any index while
		// scr_unprotect_flg is 1, which scr_hensu_set sets through index 9999. Data is truncated
		// to sbyte.
		if( (idx>=KEY_DIR_ANA_ALL4 && idx<=599) ||
			idx==KEY_DIR_13 || idx==KEY_DIR_23 || app.scr_unprotect_flg==1 ) {
			int b = app.scr_flg[idx]&255;
			app.scr_flg[idx] = (sbyte)data;

			// Setting 65 to 1 also sets flag KEY_DIR_17 to 2. When 62 becomes 2 with
			// scr_hensu[299] at most 2, that value is not kept: 62 and 58 are cleared, 37 is set
			// to 2, and air_ship_ofy becomes 96.
			switch( idx ) {
				case 65:	// オートスクロール
					if( data == 1 ) {
						app.scr_flg[KEY_DIR_17] = 2;
					}
					break;
				case 62:
					if( app.scr_flg[62]==2 && app.scr_hensu[299]<=2 ) {
						app.air_ship_ofy = 96;
						app.scr_flg[62] = 0;
						app.scr_flg[KEY_DIR_23] = 2;
						app.scr_flg[58] = 0;
					}
					break;
			}
			scr_flg_set_analytics_achivement_chk( app, idx, b );
		}
	}

	// 変数セットをする
	// パラメータ：idx	セットする変数番号
	// パラメータ：data	セットするデータ
	// 戻り値：なし
	private void scr_hensu_set(GameLib app, int idx, int data) {
		// Indices 3996 to 3999 and 9999 act as commands and store nothing. 3998 stages a value and
		// 3999 sends it, using 1 if none was staged, then clears it. analytics_check_point runs
		// for 3999 even with data 0. 3996 must come before 3997, which awards that trophy number.
		if( idx == 3998 ) {
			code_analytics_value = data;
		} else if( idx == 3999 ) {
			if( data != 0 ) {
				if( code_analytics_value == 0 ) {
					code_analytics_value = 1;
				}
				analytics_send_idx( app, data, code_analytics_value );
				code_analytics_value = 0;
			}
			analytics_check_point( app, data );
		} else if( idx == 3996 ) {
			code_trophy_num = data;
		} else if( idx == 3997 ) {
			scr_trophy_set( app, code_trophy_num, data );
		} else if( idx == 9999 ) {
			app.scr_unprotect_flg = (sbyte)data;
		} else if( (idx>=KEY_DIR_4 && idx<=268) || app.scr_unprotect_flg == 1 ) {
			app.scr_hensu[idx] = (short)data;
			switch( idx ) {
				case 85:	// うしないちゃん顔タイプ
					// Clears an entry offset by scr_hensu[2851] and by eve_chr_num minus
					// scr_hensu[2849]. For example, 5, 3 and 1 clear scr_hensu[144].
					app.scr_hensu[137+app.scr_hensu[2851]+(app.eve_chr_num-app.scr_hensu[2849])] = 0;
					break;
			}
		}
	}

	// 移動コマンドのパラメータを読み取ってセットする
	// パラメータ：menustr	パラメータを読み取る文字列
	// パラメータ：cp_str	終端文字を読み取る文字列
	// パラメータ：cod	コマンドの種類
	// パラメータ：pcnt	セット先の番号
	// パラメータ：idxcnt	セット先の配列番号
	// パラメータ：pmax	セットの最大数
	// 戻り値：なし
	private void scr_eve_move_para_set(GameLib app, string menustr, string cp_str,char cod, int pcnt,int idxcnt, int pmax) {
		int idx = 0;
		// For 'V', slot 0 holds the character code and pmax grows by one, so the number limit is
		// unchanged; only the first number is stored, in slot 1.
		if( cod == 'V' ) {
			app.wk_move_cmd_para[pcnt][idxcnt][idx] = (short)cod;	// V()用
			idx++;
			pmax++;
		}
		app.str_num_idx++;
		app.str_end_cod = '\0';
		// Numbers are read until str_num_get leaves ')' in str_end_cod. Numbers past pmax are
		// consumed but dropped.
		while( app.str_end_cod != ')' ) {
			int num = str_num_get( app, menustr, app.str_num_idx, ",)" );
			if( idx < pmax ) {
				switch( cod ) {
					case 'E':
						// For effect type 17, the fourth number also carries bits 8 to 23 into
						// slots 5 and 6. For example, 0x030201 stores 1, 2 and 3.
						if( idx==3 && app.wk_move_efe_para[pcnt][0]==17 ) {
							app.wk_move_efe_para[pcnt][5] = (sbyte)((num>>8)&0xff);
							app.wk_move_efe_para[pcnt][6] = (sbyte)((num>>16)&0xff);
						}
						app.wk_move_efe_para[pcnt][idx] = (sbyte)num;
						break;
					case 'D':
					case 'F':
					case 'U':
						app.wk_move_fset_para[pcnt][idxcnt][idx] = (short)num;
						break;
					case 'H':
						app.wk_move_hset_para[pcnt][idxcnt][idx] = (short)num;
						break;
					case 'V':
						if( idx < 2 ) {
							app.wk_move_cmd_para[pcnt][idxcnt][idx] = (short)num;
						}
						break;
				}
			}
			idx++;
		}
		app.str_end_cod = cp_str[app.str_num_idx];
		app.str_num_idx++;
		// idx now counts every number read. 'D' and 'U' write 0 or 1 just past them, so D(4,5)
		// gives 4, 5, 0.
		switch( cod ) {
			case 'D':
				app.wk_move_fset_para[pcnt][idxcnt][idx] = 0;
				break;
			case 'U':
				app.wk_move_fset_para[pcnt][idxcnt][idx] = 1;
				break;
		}
	}

	// 制御コードを除いた文字列の幅を求めてから描画し、色を元に戻す
	// パラメータ：app	作成したWindowsアプリの変数
	// パラメータ：base_str	文字列
	// パラメータ：x	x軸
	// パラメータ：y	y軸
	// パラメータ：col_num	色番号（最大9）
	// パラメータ：cen_flg	位置指定
	// パラメータ：bold_num	文字の太さ
	// 戻り値：_code_drawStringの戻り値
	private int _code_drawString2(GameLib app, string base_str, int x, int y, int col_num, int cen_flg,int bold_num) {
		System.Text.StringBuilder bf_str = new System.Text.StringBuilder();
		System.Text.StringBuilder f_str = new System.Text.StringBuilder();
		int pos;
		int bk_col = shared_data.now_col;
		int bk_huti = app.huti_col;
		// col_num is capped at 9 so it fits the four bits at shift 8. For example, bold 1, color 3
		// and centering 1 pack to 0x1301.
		if( col_num > 9 ) col_num = 9;
	    // del_com_str fills bf_str, whose width becomes cur_msg_len, and f_str, which is the text
	    // drawn.
	    del_com_str( app, bf_str, f_str, base_str );
		app.cur_msg_len = (short)get_str_width( bf_str.ToString() );
		pos = _code_drawString( app, f_str.ToString(), 0, 65535, x, y, (bold_num<<12)|(col_num<<8)|(cen_flg&0x1), 65535 );
		// The color and outline color saved before drawing are restored, so colors set inside the
		// string do not leak to later drawing.
		__setColor( app, bk_col );
		setHutiColor( app, bk_huti );
		return pos;
	}
}
