public partial class gameSystem
{
	enum DRAW_ROLL { BGM = 7, CHARA = 4, COVER = 6, PICT = 0, SHOP = 3, STORY = 1, TITLE = 2, ZKN_NAME = 5 }
	enum SYSTEM_SAVE { BTN_CHK = 31, PICT_BOOK_PLAY = 31 }
	enum WIN_COL { PURPLE_MIX = 6 }
	/// <summary>
	/// Per-list geometry and state arrays, indexed by drag_id (0 to 2); the draw routine reads the
	/// widths, heights, row heights and row offsets here to place the roll and its cursor.
	/// </summary>
	public int[] drag_btn_height = new int[3];
	public int[] drag_key_area_ofy = new int[3];
	public int[] dram_roll_height = new int[3];
	public int[] dram_roll_move_flg = new int[3];
	public int[] dram_roll_width = new int[3];
	/// <summary>
	/// Icon pattern numbers per list, looked up by item number in the shop branch.
	/// </summary>
	public short[][] dram_roll_icon_list = new short[3][];
	/// <summary>
	/// Item numbers per visible slot; in the picture-book name list a value of -1 marks an unknown
	/// entry and values below -1 encode heading indices.
	/// </summary>
	public short[][] dram_roll_list = new short[3][];
	public string[] e_title_str_tbl;
	public string[] title_str_tbl;
	public string[] zukan_kasira_str;
	public string[][] dram_roll_str_list = new string[3][];
	/// <summary>
	/// Draws the roll for one list, with rows wrapping around the list's ends, then its frame and
	/// cursor; draw_type picks how each row's text or icon is rendered, and draw_idx_sta is passed
	/// by ref to dram_button_draw_ctrl, which may move the starting row.
	/// </summary>
	void dram_roll_item_draw(GameLib app, int drag_id, int x, int y, ref int draw_idx_sta, int stop_sel, int draw_type)
	{
		// Font is switched to size 14 for the rows and set back to 10 before returning.
		setFont(0, KEY_DIR_14);

		int i, loop, roop;
		int select_flg = 0;
		int top_idx, idx;
		int stop_flg = 0;
		int wait, j;
		int disp = 1;
		int second = 1;
		int c;
		string se_str;
		bool clip_enable_bkup = clip_enable_flg;
		int flc;
		int text_disp_zero_flg = 0;
		int kasira_flg = 0;
		int text_col = 0;
		int temp_maki_flg = 0;
		int col = 75;
		int juu_flg = 0;
		// mozisize is the number of rows drawn; nokori_kazu is the list length used to wrap row
		// indices.
		int mozisize = drag_btn_gyo[drag_id];
		int nokori_kazu = drag_btn_list_all_num[drag_id];

		// Background alpha is 255*col/100 in the top byte: col 75 gives 191 and col 100 gives 255.
		if(app.sys_save[(int)SYSTEM_SAVE.BTN_CHK] != 0)
		{
			col = 100;
		}

		short[] item_no_list = dram_roll_list[drag_id];
		string[] str_list = dram_roll_str_list[drag_id];
		short[] ptn_list = dram_roll_icon_list[drag_id];

		// At rest the whole roll gets a background; while it moves only the selected row's strip
		// is filled.
		if(dram_roll_move_flg[drag_id] == 0)
		{
			fillRectRGB(x + 1, y + 1, dram_roll_width[drag_id] - 2, dram_roll_height[drag_id] - 2, (win_col_tbl[5][0] | ((255 * col/100 & 0x000000FF) << 24)), 0, 1);
		}
		else
		{
			fillRectRGB(x + 1, y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id] + 1, dram_roll_width[drag_id] - 2, drag_btn_height[drag_id] - 2, (win_col_tbl[5][0] | ((255 * col/100 & 0x000000FF) << 24)), 0, 1);
		}

		// This reads the same sys_save slot as the BTN_CHK check; juu_flg set here hides the
		// cursor graphics drawn at the end.
		if(app.sys_save[(int)SYSTEM_SAVE.PICT_BOOK_PLAY] != 0)
		{
			if(draw_type == 6)
			{
				if(app.selAsk != 2)
				{
					juu_flg = 1;
				}
			}
			else if(draw_type == (int)DRAW_ROLL.CHARA)
			{
				if(app.selMnu != 1)
				{
					juu_flg = 1;
				}
			}
			
		}
		int temp_x = x;
		int temp_y = y;
		top_idx = draw_idx_sta;

		int temp_draw_x = x;
		int temp_draw_y = y;

		int temp_mozisize = mozisize;


		y += drag_key_area_ofy[drag_id];

		// A nonzero result adds one extra row and clears second, which turns off the highlight
		// colour for this frame.
		idx = dram_button_draw_ctrl(drag_id, ref x, ref y, ref draw_idx_sta);
		if(idx != 0)
		{
			mozisize++;
			second = 0;
		}

		// Rows are drawn into a zoom request sized to the roll, with clipping off, so x and y are
		// shifted to be relative to that region's origin; the block after the loop restores normal
		// drawing.
		if(app.list_camera_cancel == 0)
		{
			req_flush(1);

			g2d_req_init(layer_zoom[cam_layer], temp_x + screen_ofx, temp_y + 1 - screen_ofy,
				dram_roll_width[drag_id], dram_roll_height[drag_id] - 2,
				dram_roll_width[drag_id] / 2, (dram_roll_height[drag_id] - 2) / 2);

			clip_enable_flg = false;

			x -= (temp_x + screen_ofx);
			y -= (temp_y + 1 + screen_ofy);
		}

		top_idx = draw_idx_sta;
		for(roop = 0; roop < mozisize; roop ++, top_idx++)
		{
			// While moving, only the middle row is drawn, e.g. with 5 rows only roop 2.
			if( dram_roll_move_flg[drag_id] != 0 && roop != mozisize / 2 )
			{
				continue;
			}
			i = x;

			loop = y + roop * drag_btn_height[drag_id];

			// These two loops wrap top_idx into 0..nokori_kazu-1: with 10 items, 12 becomes 2 and
			// -1 becomes 9.
			for(; top_idx >= nokori_kazu; top_idx -= nokori_kazu)
			{
			}
			for(; top_idx < 0; top_idx += nokori_kazu)
			{
			}

			c = 100;
			int kouka_alpha = 0;
			j = 9;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			// The highlight applies to every row when nothing is selected (-1), otherwise only to
			// the selected row, and is skipped when stop_sel is -2.
			if( drag_btn_select_idx[drag_id] == -1 || roop == drag_btn_select_idx[drag_id] )
			{
				if(second != 0 && stop_sel != -2)
				{
					__setColor(app, 16776960);
				}
			}

			if( draw_type == (int)DRAW_ROLL.TITLE)
			{
				// Title item 2 is drawn in the dimmed colour while ttlDsp is 0.
				if(item_no_list[top_idx] == 2 && app.ttlDsp == 0)
				{
					__setColor(app, 9737364);
				c = KEY_DIR_ANA_ALL;
				}	
				if(japan)
				{
					drawString_sub(app, "" + title_str_tbl[item_no_list[top_idx]], x + dram_roll_width[drag_id] / 2, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, j);
				}
				else
				{
					drawString_sub(app, "" + e_title_str_tbl[item_no_list[top_idx]], x + dram_roll_width[drag_id] / 2, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, j);
				}
					
			}
			else if(draw_type == (int)DRAW_ROLL.SHOP)
			{
				// Availability is looked up by row position, while text and icon are looked up by
				// item number.
				if(app.shop_item_list[top_idx] == 1)
				{
					__setColor(app, 9737364);
				c = KEY_DIR_ANA_ALL;
				}
				se_str = str_list[item_no_list[top_idx]];
				flc = ptn_list[item_no_list[top_idx]];
				drawString_sub(app, "" + se_str, x + dram_roll_width[drag_id] / 2, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, j);
				draw_ptn_sub2(app, flc, x + KEY_DIR_16 - 5, loop + 5, 100, 100, 0, 100, c, 0, 0, 0, 0, 0, 0);
			}
			else if(draw_type == (int)DRAW_ROLL.PICT || draw_type == (int)DRAW_ROLL.STORY || draw_type == (int)DRAW_ROLL.BGM)
			{
				drawString_sub(app, "" + str_list[top_idx], x + dram_roll_width[drag_id] / 2, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, j);
			}
			else if(draw_type == (int)DRAW_ROLL.CHARA)
			{
				draw_kazu_str_sub( app, item_no_list[top_idx], 1, x + dram_roll_width[drag_id] / 2 + 9, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, 1, j, KEY_DIR_4 );
			}
			else if(draw_type == (int)DRAW_ROLL.ZKN_NAME)
			{
				if(item_no_list[top_idx] > -1)
				{
					drawString_sub(app, str_list[top_idx], x + dram_roll_width[drag_id] / 2, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, j);
				}
				else if(item_no_list[top_idx] == -1)
				{
					if(japan)
					{
						drawString_sub(app, "？？？？？？？？？", x + dram_roll_width[drag_id] / 2, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, j);
					}
					else
					{
						drawString_sub(app, "?????????", x + dram_roll_width[drag_id] / 2, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, j);
					}
					
				}
				else
				{
					// Negative codes map to heading indices as -value-2: -2 gives 0 and -5 gives
					// 3.
					se_str = string.Format("【{0}】", zukan_kasira_str[(item_no_list[top_idx] * -1 - 2)]);
					drawString_sub(app, se_str, x + dram_roll_width[drag_id] / 2, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, j);
				}
			}
			else if(draw_type == (int)DRAW_ROLL.COVER)
			{
				draw_kazu_str_sub( app, item_no_list[top_idx], 1, x + dram_roll_width[drag_id] / 2 + 9, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, 1, j, KEY_DIR_4 );
			}
			else
			{
				drawString_sub(app, "" + str_list[top_idx], x + dram_roll_width[drag_id] / 2, loop + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, j);
			}
		}

		if(app.list_camera_cancel == 0)
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}

		if(dram_roll_move_flg[drag_id] == 0)
		{
			// At rest, gradient bands covering 30% of the height shade the top and bottom edges,
			// e.g. 60 pixels each for a height of 200, fading in opposite directions.
			roop = dram_roll_height[drag_id] * 30 / 100;
			fillRectGradationRGB(temp_draw_x + 2, temp_draw_y + 2, dram_roll_width[drag_id] - 4, roop, 0x0028170D, 0x0028170D, 100, 0, 0);
			fillRectGradationRGB(temp_draw_x + 2, temp_draw_y + dram_roll_height[drag_id] - 2 - roop, dram_roll_width[drag_id] - 4, roop, 0x0028170D, 0x0028170D, 0, 100, 0);
			window_draw(app, temp_draw_x, temp_draw_y, dram_roll_width[drag_id], dram_roll_height[drag_id], 1, 11, 100);
		}
		else
		{
			window_draw(app, temp_draw_x, temp_draw_y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id], dram_roll_width[drag_id], drag_btn_height[drag_id], 1, 11, 100);
		}

		// ya is the selected row's top plus 2, where the cursor pieces are drawn.
		int ya = temp_draw_y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id] + 2;

		int W = (dram_roll_width[drag_id] + 2) * 65535 / 7;
 		// CUR_W works out to about (width+2)*100/7: a width of 138 gives W = 1310700 and CUR_W =
 		// 2000.
 		int CUR_W = (W * 100 + 58982) / 65535;

		if(juu_flg == 0)
		{
			draw_ptn_sub2(app, 296, temp_draw_x - 1, ya + 2, CUR_W, 90, 0, 100, icade_col_par_get_sub(2, app.sysTim), 0, 0, 0, 0, 0, 0);

			draw_ptn(app, 294, temp_draw_x - KEY_DIR_5, ya);
			draw_ptn(app, 295, temp_draw_x + dram_roll_width[drag_id] - 10, ya);

		}

		setFont(0, KEY_DIR_10);

		return;
	}

	/// <summary>
	/// Runs the list's button control and, when it reports a pressed row (not -1), returns that
	/// row's absolute list index and sets the select bit in joyTrg; otherwise it returns the mido2
	/// value produced by the control.
	/// </summary>
	int dram_item_list_ctrl(GameLib app, int drag_id, long key)
	{
		int result;

		int i, mido, mido2, mido_size;
		int roop = drag_btn_gyo[drag_id];
		int zikai_top_idx;
		int top_idx = 0;
		int idx;
		int mido_wait;

		mido2 = 0;

		idx = dram_button_ctrl(drag_id, ref top_idx, ref mido2, true, key);

		if( idx != -1 )
		{
			zikai_top_idx = top_idx + idx;
			// The wrap is a single subtraction, so it covers sums below twice the list length:
			// with 10 items, top 8 and row 3 give 11, returned as 1.
			if( zikai_top_idx >= drag_btn_list_all_num[drag_id])
			{
				zikai_top_idx -= drag_btn_list_all_num[drag_id];
			}
			result = zikai_top_idx;
			app.joyTrg|=_KEY_DIR_SELECT;
			return result;
		}

		result = mido2;

		return result;
	}

	/// <summary>
	/// Draws a 345 by 55 window with app.menu_title on it in size 16, then returns the font to size
	/// 10.
	/// </summary>
	void menu_title_draw(GameLib app, int x, int y)
	{
		window_draw(app, x, y , 345 , 55, 1, (int)WIN_COL.PURPLE_MIX, 100);

		setFont(0, KEY_DIR_16);
		__setColor(app, 16777215);
		setShadowColor(app, 0);
		drawString_sub(app, app.menu_title, x + 172 + 27, y + 9 + 3 , 9);

		setFont(0, KEY_DIR_10);
	}

}
