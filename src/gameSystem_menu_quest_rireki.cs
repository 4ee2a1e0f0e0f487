public partial class gameSystem{
	// Sub-quests that count defeated monsters: quest, flag showing the count, target, flag counting. None yet.
	public int[,] sub_quest_mon_cnt = new int[0, 4];
	// Per map and place (map_pla_cnt_tbl places; 0 the world map), the number of fixed chests (their opened bits at 319 + map * 2).
	public int[][] map_item_max_tbl = { new int[] { 2 }, new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[] { 3 }, new int[] { 0 },
		new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[0], new int[] { 0 }, new int[0], new int[0], new int[0], new int[0], new int[] { 1 } };
	// The records' row names, in the order of menu_rireki_draw's dat rows (what each counter keeps).
	public string[] e_rireki_str_tbl = {
		"Steps walked", "Times fallen", "Skills used", "Items used", "Highest damage dealt", "Highest damage taken",
		"Highest combo", "Highest mile", "Gold spent", "Highest weapon level", "Deepest floor",
	};
	/// <summary>
	/// The Japanese row names, in the same order and count as e_rireki_str_tbl; menu_rireki_draw
	/// reads this table when japan is set and the English one otherwise.
	/// </summary>
	public string[] rireki_str_tbl = {
		"歩いた歩数", "倒れた回数", "スキルを使った回数", "アイテムを使った回数", "与えた最大ダメージ", "受けた最大ダメージ",
		"最大コンボ数", "最高マイル", "使ったゴールド", "武器の最高レベル", "最深到達階",
	};
	/// <summary>
	/// English quest texts with the same indexing and entry layout as quest_setumei_tbl;
	/// menu_quest_draw reads it in place of quest_setumei_tbl whenever japan is false.
	/// </summary>
	public string[][] e_quest_setumei_tbl;
	// Quest texts by quest number. A story quest's: its lines. A sub-quest's: requester, place, three lines
	// of the request, two lines of the reward and an eighth entry, which the list needs without reading it.
	public string[][] quest_setumei_tbl = {
		new string[] { "はじまりの村から旅立ち、", "東の森へ向かおう。" }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		new string[] { "狩人", "東の森", "森で暴れているゴブリンを", "退治してほしい。", "", "ポーション×１", "", "" } };

	/// <summary>
	/// Per-frame input for the quest list, which shows one quest at a time: show_quest 0 is the
	/// story list, paged in tens, and any other value is the sub-quest list, with one page per
	/// entry. Taps on the page indicator, flicks and keys only start a slide. itemIdx changes only
	/// when menu_flick_ctrl reports that the slide has settled.
	/// </summary>
	void menu_quest_ctrl( GameLib app ){
	int len;
	int bak=app.show_quest;
		
		// A zero result means no flick was seen. Results 2 and 3 send the slide to the first and
		// the last entry.
		len = menu_flick_chk( app, app.itemIdxSta, app.have_item_list_max-1 );
		
		if( len==0 ){
			if( app.show_quest==0 ){
				// Story pages hold ten entries, so the page count is (max+9)/10: 23 quests give 3
				// pages, and entry 14 is on page 1. A nonzero result is the tapped page, counted
				// from 1.
				len = page_window_touch_ctrl( app, 480, 94,
												KEY_DIR_14, KEY_DIR_22,
												 (app.have_item_list_max+10-1)/10, app.itemIdxSta/10 );
				
				if( len > 0 ){
					// Tapping page 3 slides to entry 20, the first entry of that page. Tapping the
					// page already shown only resets the touch state.
					if( (len-1)*10 != app.itemIdxSta ){
						snd_req_sub( app, KEY_DIR_SC_DN, 1 );
						menu_flick_set( app, (len-1)*10, app.itemIdxSta, 1, 0 );
					}else{
						page_window_touch_init( app );
					}
				}
			}else{
				// In the sub-quest list each entry is its own page, so the tapped page maps
				// straight to entry len-1.
				len = page_window_touch_ctrl( app, 480, 94,
												KEY_DIR_14, KEY_DIR_22,
												 app.have_item_list_max, app.itemIdxSta );
				if( len > 0 ){
					if( len-1 != app.itemIdxSta ){
						snd_req_sub( app, KEY_DIR_SC_DN, 1 );
						menu_flick_set( app, len-1, app.itemIdxSta, 1, 0 );
					}else{
						page_window_touch_init( app );
					}
				}
			}
		}else if( len==2 ){
			menu_flick_set( app, 0, app.itemIdxSta, 1, 1 );
		}else if( len==3 ){
			menu_flick_set( app, app.have_item_list_max-1, app.itemIdxSta, 1, 1 );
		}
		
		
		if( len==0 ){
		int searchQuestNo;
		int backIdx, backIdxSta;
			// The 0x4400 trigger runs the search for the quest in progress. It is gated by the
			// same conditions under which menu_quest_draw shows the search button.
			if( (app.joyTrg & 0x4400L) != 0 ){
				// The story search is refused on the last entry. The sub-quest search needs genCnt
				// of at least 2, or genCnt of 1 while the current entry's state flag is not 1.
				if( (bak==0 && app.itemIdx != app.have_item_list_max-1)
					|| (bak==1 && (app.genCnt >= 2 || (app.genCnt==1 && app.scr_flg[400+app.have_item_list[app.itemIdx]]!=1))) ){
					searchQuestNo = get_quest_no_end_num( app, 0, app.itemIdx, 1 );
					// A negative result means no match, and nothing happens.
					if( searchQuestNo >= 0 ){
						snd_req_sub( app, KEY_DIR_SC_DN, 1 );
						// itemIdx and itemIdxSta are borrowed to work out the slide target and are
						// restored below. The real move happens only when menu_flick_ctrl
						// finishes, at which point menu_flick_jump_idx takes over.
						backIdx = app.itemIdx;
						backIdxSta = app.itemIdxSta;
						
						app.itemIdx = searchQuestNo;
						// With more than one entry the start always ends up equal to the found
						// index. For example, itemIdx 3, start 7 and a found index of 12 give a
						// jump index of 12. With a single entry the old start is kept.
						if( app.have_item_list_max > 1 ){
							if( app.itemIdx > app.itemIdxSta ){
								app.itemIdxSta = app.itemIdx;
							}else if( app.itemIdx < app.itemIdxSta ){
								if( app.itemIdx < 1 ){
									app.itemIdxSta = 0;
								}else{
									app.itemIdxSta = app.itemIdx;
								}
							}
						}
						app.menu_flick_jump_idx = app.itemIdxSta;
						app.menu_pos_add_x = 0;
						// A negative speed starts the slide leftward, showing the next card.
						app.menu_pos_spd_x = -1;
						
						app.itemIdx = backIdx;
						app.itemIdxSta = backIdxSta;
					}
				}
			}else if( app.have_item_list_max > 1 ){
				// Moving to the previous entry slides right (speed +1). On the first entry it
				// wraps to the last through menu_flick_set instead.
				if( (app.joyCnt & 0x80L)!=0 || (app.joyTrg&_KEY_DIR_SC_UP)!=0 ){
					snd_req_sub( app, KEY_DIR_SC_UP, 1 );
					if( app.itemIdx > 0 ){
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
					}else{
						menu_flick_set( app, app.have_item_list_max-1, app.itemIdxSta, 1, 1 );
					}
				}else if( (app.joyCnt & 0x40L)!=0 || (app.joyTrg&_KEY_DIR_SC_DN)!=0 ){
					snd_req_sub( app, KEY_DIR_SC_UP, 1 );
					if( app.itemIdx < app.have_item_list_max-1 ){
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
					}else{
						menu_flick_set( app, 0, app.itemIdxSta, 1, 1 );
					}
				}
			}
		}
		
		// menu_flick_ctrl advances the slide and returns nonzero once it settles. A pending jump
		// target then overrides the start index it produced, and the target is cleared with -1.
		len = menu_flick_ctrl( app, ref app.itemIdxSta, 1 );

		if( len != 0 ){
			if( app.menu_flick_jump_idx >= 0 ){
				app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
				app.menu_flick_jump_idx = -1;
			}else{
				app.itemIdx = app.itemIdxSta;
			}
		}
	}

	/// <summary>
	/// Draws the quest window, the page indicator and the quest card. While a slide is running it
	/// draws two cards 960 pixels apart inside a clipped region, so that the neighbouring card
	/// scrolls in.
	/// </summary>
	void menu_quest_draw( GameLib app ){
	int x,y,xx, tblno, i, p, j, fontColor=0, fontHeight=8;
	int num = 1, sw = 1;
	int xpos, ypos, w, h, idx, set_cnt;		

		xpos = 72;
		ypos = 130;
		w = 816;
		h = 410;
		
		tblno = app.show_quest;
	
		window_draw( app, xpos-5, ypos, w+10, h, 1, 5, 100 );
		
		if( app.show_quest==0 ){
			
			// While a jump is pending, the indicator shows the target page with no slide offset.
			if( app.menu_flick_jump_idx >= 0 ){
				page_window_draw( app, 480, 94,KEY_DIR_14, KEY_DIR_22,
									(app.have_item_list_max+10-1)/10,
									app.menu_flick_jump_idx/10, 0, 960 );
			}else{
				idx = 0;
				// The indicator moves only when the slide crosses a ten-entry page boundary.
				// Sliding left from start 9 ((9+1)%10==0) moves it, and so does sliding right from
				// start 10 (10%10==0).
				if( app.menu_pos_add_x < 0 && (app.itemIdxSta+1)%10 == 0 ){
					idx = app.menu_pos_add_x;
				}else if( app.menu_pos_add_x > 0 && app.itemIdxSta%10 == 0 ){
					idx = app.menu_pos_add_x;
				}
				
				page_window_draw( app, 480, 94,KEY_DIR_14, KEY_DIR_22,
									(app.have_item_list_max+10-1)/10,
									app.itemIdxSta/10, idx, 960 );
			}
			
			__setColor( app, 0xffffff );
			// Prints the one-based position and the total, as "n/total", at the top right.
			draw_kazu_str_sub( app, app.itemIdxSta+1, 1, 776, 94, 1, 8, KEY_DIR_6 );
			drawString_sub( app, "/", 800, 94, 8 );
			draw_kazu_str_sub( app, app.have_item_list_max, 1, 856, 94, 1, 8, KEY_DIR_6 );
			
		}else{
			if( app.menu_flick_jump_idx >= 0 ){
				page_window_draw( app, 480, 94,KEY_DIR_14, KEY_DIR_22,
									app.have_item_list_max,
									app.menu_flick_jump_idx, 0, 960 );
			}else{
				page_window_draw( app, 480, 94,KEY_DIR_14, KEY_DIR_22,
									app.have_item_list_max,
									app.itemIdxSta, app.menu_pos_add_x, 960 );
			}
		}

		if( app.have_item_list_max > 0 ){
		
			// During a slide the pending draws are flushed and a new 2D request is opened over the
			// window area. xpos and ypos become window-local: xpos -= xpos+screen_ofx leaves
			// -screen_ofx. num becomes 2 so that the neighbour card is drawn as well.
			if( app.menu_pos_add_x != 0 ){
				req_flush( 1 );
				
				g2d_req_init( layer_zoom[cam_layer],
								(float)(xpos + screen_ofx), (float)(ypos - screen_ofy),
								(float)w, (float)h, (float)(w/2), (float)(h/2) );

				clip_enable_flg = false;
				
				xpos -= xpos + screen_ofx;
				ypos -= ypos + screen_ofy;
				
				num = 2;
			}
		p = app.itemIdxSta;
		
		i = app.have_item_list[p];
		
		// Pass 0 draws the current entry. Pass 1 draws the neighbour: the previous entry at -960
		// when sliding right (sw -1), otherwise the next entry at +960. A pending jump target is
		// drawn instead of the neighbour when one is set.
		for( j=0; j<num; j++ ){
			
			xx = xpos + app.menu_pos_add_x;
			if( j!=0 ){
				if( app.menu_pos_add_x > 0 ){
					sw = -1;
				}
			}
			
			if( app.menu_flick_jump_idx >= 0 && j>0 ){
				p = app.menu_flick_jump_idx;
			}else{
				p += j*sw;
			}
			
			xx += 960*(j*sw);
			
			i = app.have_item_list[p];
			
			__setColor( app, 0xffb000 );
			setShadowColor( app, 0 );
			string str;
				if( tblno == 0 ){
					// The number shown is the quest's position in quest_narabi_tbl plus one.
					// Sub-quests subtract 110 further, so position 110 is shown as sub-quest 1.
					x = System.Array.IndexOf<short>(quest_narabi_tbl,( short)i);
					
					if(japan){
						str = string.Format( "ストーリークエスト{0}",get_str_large_num( app, x+1, 2 ) );
					}else{
						str = string.Format( "Story Quest {0}",get_str_large_num( app, x+1, 2 ) );
					}
					
					drawString_sub( app, str, xx+408,ypos+18, 9 );
				}else{
					x = System.Array.IndexOf<short>(quest_narabi_tbl,(short) i);
					if(japan){
						str = string.Format( "サブクエスト{0}",get_str_large_num( app, x+1-110, 2 ) );
					}else{
						str = string.Format( "Sub-quest {0}",get_str_large_num( app, x+1-110, 2 ) );
					}
					
					drawString_sub( app, str, xx+408,ypos+18, 9 );
				}
			// scr_flg[400+quest] holds the quest's state. The name and texts are drawn only when
			// it is nonzero. In the sub-quest list, 2 adds a red "Completed" tag and 3 adds a
			// green "Can be taken on again" tag.
			if( app.scr_flg[400+i] != 0 ){
				__setColor( app, 0xffffff );
				if( japan ){
					drawString_sub( app, get_pname_chg(app,quest_name_tbl[i]), xx+408,
						ypos+63, 9 );
				}else{
					drawString_sub( app, get_pname_chg(app,e_quest_name_tbl[i]), xx+408,
						ypos+63, 9 );
				}

				if( tblno == 1 ){
					if( app.scr_flg[400+i] == 2 ){
						__setColor( app, 0xff0000 );
						setShadowColor( app, 0 );
						if(japan){
							drawString_sub( app, "解決済み", xx+88,
												ypos + 13, 9 );
						}else{
							drawString_sub( app, "Completed", xx+88,
												ypos + 13, 9 );
						}
						__setColor( app, 0xffffff );
					}else if( app.scr_flg[400+i] == 3 ){
						__setColor( app, 0x00ff00 );
						setShadowColor( app, 0 );
						if(japan){
							drawString_sub( app, "再受付可能", xx+88,
												ypos + 13, 9 );
						}else{
							drawString_sub( app, "Can be taken on again", xx+88,
												ypos + 13, 9 );
						}
						
						__setColor( app, 0xffffff );
					}
				}
				
				__setColor( app, 0xffffff );
				// A story quest draws every line of its text, 30 pixels apart. The English lines
				// start 60 pixels further left than the Japanese ones.
				if( tblno == 0 ){
					if(japan){
						x = quest_setumei_tbl[i].Length;
						for( y=0; y<x; y++ ){
							drawString_sub( app, get_quest_setumei_chg(app, quest_setumei_tbl[i][y]),
								xx+168+2,
								ypos+79+30+y*30, 8 );
						}
					}else{
						x = e_quest_setumei_tbl[i].Length;
						for( y=0; y<x; y++ ){
							drawString_sub( app, get_quest_setumei_chg(app,e_quest_setumei_tbl[i][y]),
								xx+168+2-60,
								ypos+79+30+y*30, 8 );
						}
					}
				}else{
					// The requester and location labels need at least two entries. Their values
					// are placed just past the width of the requester label, so that both values
					// line up.
					if( (japan && quest_setumei_tbl[i].Length >= 2 ) || (!japan && e_quest_setumei_tbl[i].Length >= 2) ){
						__setColor( app, 0xffff00 );
						if( japan ){
							drawString_sub( app, "■依頼主",
								xx+168+2, ypos+79+30, 8 );
							__setColor( app, 0x00ffff );
							drawString_sub( app, "■場所\u3000", xx+168+2,
								ypos+79+60, 8 );
							__setColor( app, 0xffffff );
							drawString_sub( app, "："+quest_setumei_tbl[i][0],
								xx+168+2+get_str_width("■依頼主"),
								ypos+79+30, 8 );
							drawString_sub( app, "："+quest_setumei_tbl[i][1],
								xx+168+2+get_str_width("■依頼主"),
								ypos+79+60, 8 );
						}else{
							drawString_sub( app, "■ Requester",
								xx+168+2-60, ypos+79+30, 8 );
							__setColor( app, 0x00ffff );
							drawString_sub( app, "■ Location\u3000", xx+168+2-60,
								ypos+79+60, 8 );
							__setColor( app, 0xffffff );
							drawString_sub( app, ": "+e_quest_setumei_tbl[i][0],
								xx+168+2+get_str_width("■ Requester")-60,
								ypos+79+30, 8 );
							drawString_sub( app, ": "+e_quest_setumei_tbl[i][1],
								xx+168+2+get_str_width("■ Requester")-60,
								ypos+79+60, 8 );
						}
					}
					
					// The three request lines are entries 2 to 4, so at least five entries are
					// needed. They are drawn on rows 3 to 5 of the 30-pixel grid.
					if(japan){
						if( quest_setumei_tbl[i].Length >= 5 ){
						if(japan){
							for( y=0; y<3; y++ ){
								drawString_sub( app, get_quest_setumei_chg(app, quest_setumei_tbl[i][y+2]),
									xx+168+2,
									ypos+79+30*(3+y), 8 );
							}
						}else{
							for( y=0; y<3; y++ ){
								drawString_sub( app, get_quest_setumei_chg(app, e_quest_setumei_tbl[i][y+2]),
									xx+168+2-60,
									ypos+79+30*(3+y), 8 );
							}
						}
						}
					}else{
						if( e_quest_setumei_tbl[i].Length >= 5 ){
							if(japan){
								for( y=0; y<3; y++ ){
							drawString_sub( app, get_quest_setumei_chg(app, quest_setumei_tbl[i][y+2]),
										xx+168+2,
										ypos+79+30*(3+y), 8 );
							}
						}else{
							for( y=0; y<3; y++ ){
								drawString_sub( app, get_quest_setumei_chg(app, e_quest_setumei_tbl[i][y+2]),
									xx+168+2-60,
									ypos+79+30*(3+y), 8 );
							}
						}
						}
					}
					
					__setColor( app, 0xffb000 );
					if(japan){
						drawString_sub( app, "報酬", xx+408,288-60+ypos+30, 9 );
					}else{
						drawString_sub( app, "Reward", xx+408,288-60+ypos+30, 9 );
					}
					// The two reward lines are entries 5 and 6. They are drawn only when the text
					// has all eight entries.
					if( (japan && quest_setumei_tbl[i].Length >= 8)
							|| (!japan && e_quest_setumei_tbl[i].Length >= 8) ){
						__setColor( app, 0xffffff );
						if(japan){
							for( y=0; y<2; y++ ){
								drawString_sub( app,
									get_quest_setumei_chg(app,quest_setumei_tbl[i][y+5]),
									xx+408,288+ypos+
									30*y, 9 );
							}
						}else{
							for( y=0; y<2; y++ ){
								drawString_sub( app,
									get_quest_setumei_chg(app,e_quest_setumei_tbl[i][y+5]),
									xx+408, 288+ypos+ 30*y, 9 );
							}
						}
					}
				}
				
				
				__setColor( app, 0xffffff );
				// The first monster-count row that matches this quest, and whose show flag is
				// positive, prints the target minus the count so far: a target of 10 with 3
				// counted shows 7. When the table has no rows, nothing is printed.
				for( x=0; x<sub_quest_mon_cnt.GetLength(0); x++ ){
					if( (i) == sub_quest_mon_cnt[x,0] && app.scr_flg[sub_quest_mon_cnt[x,1]] > 0 ){
						set_cnt = sub_quest_mon_cnt[x,2];
						idx = app.scr_flg[sub_quest_mon_cnt[x,3]];
						
						
						if(japan){
							str = string.Format( "残り討伐数：{0}", get_str_large_num(app, set_cnt-idx, 1) );
							drawString( str, xx+168+2, ypos+79+270 );
						}else{
							str = string.Format( "Remaining to suppress: {0}", get_str_large_num(app, set_cnt-idx, 1) );
							drawString( str, xx+168+2, ypos+79+270 );
						}
						
						break;
					}
				}
			}
		}
			
			// Closes the slide's clipped request and turns clipping back on before the buttons are
			// drawn in screen coordinates.
			if( app.menu_pos_add_x != 0 ){
				req_flush( 1 );
				
				g2d_req_init( layer_zoom[cam_layer] );
				clip_enable_flg = true;
			}
			// With more than one entry, the whole screen is registered as a drag area for
			// flicking. Button frames use style 8, and gain the 0x4000 bit and yellow text when
			// sys_save[31] and selOptSta are both nonzero.
			if( app.have_item_list_max > 1 ){
				drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height,
								0, 0, 0, 0, 0, 0, 0, 0 );
			__setColor( app, 0xffffff );
			setShadowColor( app, 0 );
			fontColor = 8;
			fontHeight = 0;
			if( app.sys_save[31]!=0 && app.selOptSta!=0 ){
				fontColor |= 0x4000;
				__setColor( app, 0xffff00 );
			}
		// The search button is shown only while no slide is running, so i is the single entry
		// drawn above.
		if( app.menu_pos_add_x == 0 ){
			if( tblno == 0 && app.itemIdx != app.have_item_list_max-1 ){
				window_draw( app, 330, 560,
							300, 60,
									fontColor, fontHeight,100 );
				if(japan){
					drawString_sub( app, "進行中検索", 480,
									578, 9 );
				}else{
					drawString_sub( app, "Current story", 480,
									578, 9 );
				}
				
				sys_key_req( 14, 330,
								560, 300, 60, 1, 2 );
			}else if( tblno == 1 ){
				// Uses the same genCnt and state test as menu_quest_ctrl, so the button appears
				// only when the 0x4400 key would act.
				if( app.genCnt >= 2 || (app.genCnt==1 && app.scr_flg[400+i] != 1) ){
					window_draw( app, 330, 560,
								300, 
								60,
										fontColor, fontHeight,100 );
					if(japan){
						drawString_sub( app, "進行中のサブクエスト", 480,
										578, 9 );
					}else{
						drawString_sub( app, "Sub-quest in progress", 480,
										578, 9 );
					}
					sys_key_req( 14, 330,
									560, 300, 60, 1, 2 );
				}
			}
		}
			}
		}else{
		
			// Shown when the current list has no entries.
			__setColor( app, 0xffffff );
			if(japan){
				drawStringCenter("受注しているクエストがありません。",
					480, ypos+79+KEY_ALL_WORK_IDX );
			}else{
				drawStringCenter("No quests taken on.",
					480, ypos+79+KEY_ALL_WORK_IDX );
			}
		}
		
		
	}
	
	/// <summary>
	/// Leaves the quest list: resets the soft-key modes and genCnt, puts the "Quests" title back
	/// and pops this menu.
	/// </summary>
	void menu_quest_ret( GameLib app ){
		
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.sub_cock_draw_cancel_flg = 0;
		app.genCnt = 0;
		
		if(japan){
			app.menu_title = "クエスト";
		}else{
			app.menu_title = "Quests";
		}
		
		kill_menu();
	}
	
	
	/// <summary>
	/// Opens the records page. genCnt is reused here to hold the total number of fixed chests,
	/// summed from the positive map_item_max_tbl entries; the table as shown gives 2+3+1 = 6.
	/// </summary>
	void menu_rireki_init( GameLib app ){
	int i,j;
		
		if(japan){
			app.menu_title = "レコード";
		}else{
			app.menu_title = "Records";
		}

		app.sub_cock_draw_cancel_flg=1;
		app.selGrp = 0;
		
		app.genCnt = 0;
		for( i=0; i<map_item_max_tbl.Length; i++ ){
			for( j=0; j<map_item_max_tbl[i].Length; j++ ){
				if( map_item_max_tbl[i][j] > 0 ){
					app.genCnt += map_item_max_tbl[i][j];
				}
			}
		}
		
		menu_flick_init( app );
		page_window_touch_init( app );
		
		// The records page has its own control, draw and return handlers; control only forwards
		// keys to gpg_key_ctrl.
		add_menu( new Delegate(menu_rireki_ctrl), new Delegate(menu_rireki_draw), new Delegate(menu_rireki_ret) );
		gpg_key_init(app);
	}
	
	void menu_rireki_ctrl( GameLib app ){
		
		gpg_key_ctrl(app);
	}
	
	void menu_rireki_draw( GameLib app ){
	int y,i,j,xx,yy,strCnt, idx;
	int num = 1;
	int xpos, ypos;

	long buff=0;
	
	int max;
	
	
	
	
	if(japan){
		max = rireki_str_tbl.Length;
	}else{
		max = e_rireki_str_tbl.Length;
	}
	// One row per record, in the same order as the name tables. Column 0 is the first scr_hensu
	// slot. Column 1 picks the read: 0 reads that slot directly, 1 uses sint_get, and any other
	// value combines three consecutive slots through sint_get2.
	int[][] dat = new int[][]{
		new int[]{ 1097, 1, 160 },
		new int[]{ 1099, 1, 161 },

		new int[]{ 1085, 1, 163 },
		new int[]{ 1075, 1, 162 },

		new int[]{ 1103, 1, 164 },
		new int[]{ 1010, 1, 165 },
		
		new int[]{ 1012, 0, 166 },
		new int[]{ 1009, 0, 167 },

		new int[]{ 1005, 1, 168 },
		new int[]{ 1078, 0, 169 },
		new int[]{ 1087, 0, 172 },
	};
	
			window_draw( app, 3,114, 954, 460, 4, 5, 100 );
		
		xpos = ypos = 0;
		xx=yy=0;
		
		idx = app.selGrp;
		
		for( j=0; j<num; j++ ){
			strCnt = 0;
			y=11;
			
			__setColor( app, 0xffffff );
			// Eleven rows, one per record, drawn 38 pixels apart. Each value is printed at the
			// right edge of the window.
			for( i=0; i<y; i++ ){

				if(japan){
					_drawString( rireki_str_tbl[strCnt+i],
				xpos+156,ypos+110+30+i*38 );
				}else{
					_drawString( e_rireki_str_tbl[strCnt+i],
				xpos+156,ypos+110+30+i*38 );
				}
				
				if( dat[i+strCnt][1] == 0 ){
					buff = app.scr_hensu[dat[i+strCnt][0]];
				}else if( dat[i+strCnt][1] == 1 ){
					buff = sint_get( app, app.scr_hensu, dat[i+strCnt][0] );
				}else{
					buff = sint_get2( app, app.scr_hensu, dat[i+strCnt][0],
												(dat[i+strCnt][0]+1),
												(dat[i+strCnt][0]+2) );
				}
				draw_kazu_str_sub( app, buff, 1,
						xpos+787,
						ypos+113+30+i*38, 1, 8, KEY_DIR_2 );
			}
		}

		// The key guide is drawn only when no slide is running.
		if( app.menu_pos_add_x == 0 ){
			gpg_key_draw(app);
		}
		
	}
	
	/// <summary>
	/// Leaves the records page: clears the draw-cancel flag and the chest total kept in genCnt,
	/// restores the "System" title and sets selMnu to 8 before popping.
	/// </summary>
	void menu_rireki_ret( GameLib app ){
		
		app.sub_cock_draw_cancel_flg = 0;
		app.genCnt = 0;
		
		if(japan){
			app.menu_title = "システム";
		}else{
			app.menu_title = "System";
		}
			
		app.selMnu = 8;
		kill_menu();
	}
	
	
	
	/// <summary>
	/// Picks the first party slot whose member number (scr_hensu[269+slot]) is 0 or 4. If no slot
	/// matches, show_chr keeps its old value. It then builds that member's skill list in mode 4.
	/// </summary>
	void menu_senjyutu_init( GameLib app ){
	int pt, i;
		
		app.selSys = app.selMnu;
		
		app.sftKeyChg2 = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
			app.sftKeyChg2 = 0;
			
		pt = player_num_get( app );
		for( i=0; i<pt; i++ ){
			if( app.scr_hensu[269+i] == 0 || app.scr_hensu[269+i] == 4 ){
				app.show_chr = (sbyte)i;
				break;
			}
		}
		
		use_skill_list_set( app, 4, app.scr_hensu[269+app.show_chr], 3 );
	}
	
	/// <summary>
	/// Clears the four per-character skill-list counts at scr_hensu[1428..1431].
	/// </summary>
	void chr_skill_list_init( GameLib app ){
	int i;
		for( i=0; i<4; i++ ){
			app.scr_hensu[1428+i] = 0;
		}
	}
	
	/// <summary>
	/// Appends a skill to a character's list of up to 32 entries at 2660+chr*32; character 1's list
	/// starts at 2692, with its count at 1429. Skills are skipped when the list is full, when their
	/// column-2 value lies from KEY_DIR_SC_DN to KEY_DIR_4, or when they are already listed.
	/// </summary>
	void chr_skill_list_set( GameLib app, int chr, int skill_no ){
	int i, hit=0;
	int idx = 2660+chr*32;
	
		if( app.scr_hensu[1428+chr] < 32 ){
			if( skill_data_tbl[skill_no][2] < KEY_DIR_SC_DN || skill_data_tbl[skill_no][2] > KEY_DIR_4 ){
				for( i=0; i<app.scr_hensu[1428+chr]; i++ ){
					if( app.scr_hensu[idx+i] == skill_no ){
						hit = 1;
						break;
					}
				}
				if( hit == 0 ){
					app.scr_hensu[idx+app.scr_hensu[1428+chr]] = (short)skill_no;
					app.scr_hensu[1428+chr]++;
				}
			}
		}
	}
	
	/// <summary>
	/// Writes have_item_list back over the character's slots. The count at 1428+chr is left
	/// unchanged, and a negative chr writes nothing.
	/// </summary>
	void chr_skill_list_chg_save( GameLib app, int chr ){
	int i;
	int idx = 2660+chr*32;
		
		if( chr >= 0 ){
			for( i=0; i<app.have_item_list_max; i++ ){
				app.scr_hensu[idx+i] = app.have_item_list[i];
			}
		}
	}
	
	/// <summary>
	/// Runs in two steps. While show_chr_sel is 0 it opens character selection and sets it to 1.
	/// The next call checks the chosen member: parameter 6 must be positive and status bits
	/// 0x00040400 must be clear. It then opens the skill menu, with selSys 1 when the member has
	/// skills and 2 otherwise; if the check fails it shows the "not usable" dialog instead.
	/// </summary>
	void menu_skill_init( GameLib app ){
		
		if( app.show_chr_sel == 0 ){
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
			
			app.show_chr_sel = 1;
			app.mnuFlg &= ~0x10;
			
			app.show_chr = 0;
			
			if(japan){
				app.menu_title = "スキル";
			}else{
				app.menu_title = "Skills";
			}
				
			sel_ctrl_sub_init( app, 0, app.show_chr, app.player_max, 1, 1 );
		}else{
			if( chr_para_get( app, app.scr_hensu[269+app.show_chr], 6 ) > 0
				&& (app.scr_hensu[864+app.scr_hensu[269+app.show_chr]] & 0x00040400) == 0
				){
			int plno;
				
				plno = app.scr_hensu[269+app.show_chr];
				
				app.selPos = 0;
				app.selGrp = 0;
				app.selSys = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.selSubMnu = 0;
				app.sftKeyChg2 = 0;
	
				use_skill_list_set( app, 0, plno, 0 );
				
				if(japan){
					app.menu_title = "スキル";
				}else{
					app.menu_title = "Skills";
				}
				
				menu_flick_init( app );
	
				app.skill_chg_base = -1;
				app.selOpt = 0;
				app.selOptSta = 0;
				page_window_touch_init( app );
				
				
				app.selSys = 2;
				if( app.have_item_list_max > 0 ){
					app.selSys = 1;
				}
				
				add_menu( new Delegate(menu_skill_ctrl), new Delegate(menu_skill_draw), new Delegate(menu_skill_ret) );
			}else{
				app.mnuFlg &= ~0x10;
				app.dialogFlg = 2;
				if(japan){
					dialog( app, "使用できる状態ではありません！" );
				}else{
					dialog( app, "Not in a usable state!" );
				}
			}
		}
	}
	
	
	
}
