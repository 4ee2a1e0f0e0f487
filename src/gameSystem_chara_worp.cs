public partial class gameSystem
{
	/// <summary>
	/// Movement-key mask: 201 is 128|64|8|1, the four single-direction bits that srip_spc_key_set
	/// combines for its eight directions, so ANDing a key word with it keeps only movement bits.
	/// </summary>
	public const long DEF_KEY_MOVE = 201;
	/// <summary>
	/// Each row is read as x-min, y-min, x-max, y-max in 60-unit cells, then an area code and a
	/// column that must be 0 to match. The list ends at the first row whose column 0 is -1.
	/// </summary>
	public int[][] fall_area_tbl;
	/// <summary>
	/// Indexed by the same row index as fall_area_tbl. Column 0 is the parameter count; the columns
	/// after it are the parameters. With more than three, column 4 is a packed value that
	/// worp_pos_para_set unpacks.
	/// </summary>
	public int[][] fall_worp_tbl;
	/// <summary>
	/// Columns are read per item: 2 as the effect speed_max_chk and boots_ctrl test, 7 and 8 as HP
	/// and MP percentages, 9 as the timer length, 10 as the icon cell, and KEY_DIR_SC_UP as an
	/// index into bos_war_item_name_tbl.
	/// </summary>
	public short[][] bos_war_item_stat_tbl;
	public string[] bos_war_item_name_tbl;
	private int player_main_sub(GameLib app, int num)
	{
		int a = 0;
		return a;
	}
	
	/// <summary>
	/// Returns 1 when any of three sources applies. The || short-circuits, so boots_chk, which also
	/// rewrites boots_time, only runs when sys_save[9] is 0.
	/// </summary>
	private int speed_max_chk(GameLib app)
	{
		int a = 0;
		if (app.sys_save[9] != 0 || boots_chk(app) || bos_war_item_spc_chk(app, 2) > 0)
		{
			a = 1;
		}
		return a;
	}
	
	/// <summary>
	/// Uses the counter at scr_hensu[1456 + character slot], which bos_war_item_get restores and
	/// drains as MP. The counter must be positive for anything to happen.
	/// </summary>
	private void boots_ctrl(GameLib app)
	{
		int a;
		int b;
		b = app.scr_hensu[269 + app.plyIdx];
		if (app.scr_hensu[1456 + b] > 0)
		{
			// While the timer runs it counts down by one per call. When it reaches 0, one counter
			// unit is spent and the timer is reloaded on the next call. Example: status 3 gives a
			// timer of 18, so one unit lasts 19 calls. An active item with a nonzero column 2
			// spends nothing.
			a = app.boots_time;
			if (a > 0)
			{
				if (soubi_status_chk(app, app.plyIdx, 61440) == 0)
				{
					// Unequipping during the countdown zeroes the timer at once without spending a
					// unit.
					a = 0;
				}
				else
				{
					--a;
					if (a <= 0)
					{
						if (bos_war_item_spc_chk(app, 2) == 0)
						{
							app.scr_hensu[1456 + b]--;
							if (app.scr_hensu[1456 + b] < 0)
							{
								app.scr_hensu[1456 + b] = 0;
							}
						}
					}
				}
			}
			else
			{
				a = soubi_status_chk(app, app.plyIdx, 61440);
				a *= 6;
			}
			app.boots_time = a;
		}
	}
	
	/// <summary>
	/// Reloads boots_time the same way boots_ctrl does but never counts it down or spends the
	/// counter. It reports true when the timer or player special 8 is active and the counter is
	/// positive, and forces false while scr_msg_wait is 3 or Scr_lock_chk holds.
	/// </summary>
	private bool boots_chk(GameLib app)
	{
		bool a = false;
		int b;
		int c;
		c = app.scr_hensu[269 + app.plyIdx];
		if (app.scr_hensu[1456 + c] > 0)
		{
			b = app.boots_time;
			if (b > 0)
			{
				if (soubi_status_chk(app, app.plyIdx, 61440) == 0)
				{
					b = 0;
				}
			}
			else
			{
				b = soubi_status_chk(app, app.plyIdx, 61440);
				b *= 6;
			}
			app.boots_time = b;
			if (b > 0 || chk_ply_spc(app, app.plyIdx, 8) != 0)
			{
				a = true;
			}
		}
		
		if (a)
		{
			if (app.scr_msg_wait == 3 || Scr_lock_chk(app))
			{
				a = false;
			}
		}
		return a;
	}
	
	/// <summary>
	/// Starts a spike period only from spike_time 0. The cost is 5 times the equip status, taken
	/// from the same counter boots_ctrl uses. Example: status 2 and counter 25 leave 15 with
	/// spike_time 10, then 9 after this call's countdown. With counter 7 the cost is waived,
	/// nothing starts, and the result rests on player special 6 alone.
	/// </summary>
	private bool spike_chk(GameLib app)
	{
		bool a = false;
		int b;
		int c;
		c = app.scr_hensu[269 + app.plyIdx];
		if (app.spike_time == 0)
		{
			b = soubi_status_chk(app, app.plyIdx, 53248);
			if (b > 0)
			{
				b *= 5;
				if (app.scr_hensu[1456 + c] < b)
				{
					b = 0;
				}
				app.scr_hensu[1456 + c] -= (short)b;
				if (app.scr_hensu[1456 + c] < 0)
				{
					app.scr_hensu[1456 + c] = 0;
				}
			}
			app.spike_time = b;
		}
		else
		{
			// A period already running counts as active even if the countdown below ends it.
			a = true;
		}
		
		b = app.spike_time;
		if (b > 0)
		{
			if (soubi_status_chk(app, app.plyIdx, 53248) == 0)
			{
				b = 0;
			}
			else
			{
				--b;
				app.spike_time = b;
			}
		}
		
		if (b > 0 || chk_ply_spc(app, app.plyIdx, 6) != 0)
		{
			a = true;
		}
		return a;
	}
	
	/// <summary>
	/// Runs only when worpWalkOld is not positive.
	/// </summary>
	private void srip_spc_key_set(GameLib app)
	{
		app.not_srip_cnt = 0;
		if (app.worpWalkOld <= 0)
		{
			long key = 0;
			// Maps the move direction to key bits: 0 gives 64, 1 gives 1, 2 gives 128 and 3 gives
			// 8. Each diagonal 4 to 7 is the OR of the two cardinal keys it lies between, the same
			// pairing move_muki_get2 uses to build 4 to 7. Direction 127 or any other value leaves
			// key 0.
			switch (app.gchr_move_muki[app.plyIdx])
			{
			case 127:
				break;
			
			case 0:
				key = 64L;
				break;
			
			case 1:
				key = 1L;
				break;
			
			case 2:
				key = 128L;
				break;
			
			case 3:
				key = 8L;
				break;
			
			case 4:
				key = 65L;
				break;
			
			case 5:
				key = 129L;
				break;
			
			case 6:
				key = 136L;
				break;
			
			case 7:
				key = 72L;
				break;
			}
			
			// Priority: movement bits in joy_memo first, then those in joy_chk, then the key from
			// the facing direction. The last two are used only when joy_chk or joySripKey already
			// carries a movement bit. A joy_memo of -1 skips it all.
			if (app.joy_memo != - 1)
			{
				if ((app.joy_memo & DEF_KEY_MOVE) != 0)
				{
					// The third argument divides KEY_ALL_WORK_IDX by the per-step distance 60 /
					// cel_move_cnt, the same cap ply_pos_correct uses.
					spc_key_set(app, app.joy_memo & DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
					app.joySripKey = 0;
				}
				else if (key != 0)
				{
					if ((app.joy_chk & DEF_KEY_MOVE) != 0 || (app.joySripKey & DEF_KEY_MOVE) != 0)
					{
						if ((app.joy_chk & DEF_KEY_MOVE) != 0)
						{
							spc_key_set(app, app.joy_chk & DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
							app.joy = app.joy_chk;
							app.joySripKey = 0;
						}
						else
						{
							spc_key_set(app, key & DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
							app.joy = key;
							app.joySripKey = 0;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Snaps a position down to a multiple of spd, after capping spd at 60 / cel_move_cnt. Example:
	/// x 125 and spd 10 give a remainder of 5, so x becomes 120. spd must not be 0 because of the
	/// modulo. The object coordinate is reduced by the remainder and copied to the draw coordinate
	/// and the 16.16 fixed-point coordinate.
	/// </summary>
	private void ply_pos_correct(GameLib app, int num, int spd)
	{
		int xs;
		int ys;
		
		if (spd > 60 / cel_move_cnt)
		{
			spd = 60 / cel_move_cnt;
		}
		xs = app.gchr_x[num] % spd;
		ys = app.gchr_y[num] % spd;
		
		if (xs != 0)
		{
			app.gchr_x[num] = app.gchr_object_x[num] -= (short) xs;
			app.ply_fmov_x[num] = app.gchr_x[num] << 16;
		}
		
		if (ys != 0)
		{
			app.gchr_y[num] = app.gchr_object_y[num] -= (short) ys;
			app.ply_fmov_y[num] = app.gchr_y[num] << 16;
		}
	}
	
	/// <summary>
	/// Takes the centre of chkNum's box and tests it against num's box, inclusive. A centre x
	/// inside num's width gives 1 or 3 depending on whether num lies past chkNum's far y edge or
	/// before its near one. Otherwise a centre y inside num's height gives 2 or 0 on x. The codes
	/// match move_muki_get's direction from num toward chkNum; -1 means neither.
	/// </summary>
	private sbyte line_hit_chk(GameLib app, int num, int chkNum)
	{
		int sx = app.gchr_atr_size_x[num] - 1;
		int sy = app.gchr_atr_size_y[num] - 1;
		int sx2 = app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] / 2);
		int sy2 = app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] / 2);
		
		if (app.gchr_x[num] <= sx2 && (app.gchr_x[num] + sx) >= sx2)
		{
			if (app.gchr_y[num] >= app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1))
			{
				return 1;
			}
			else if ((app.gchr_y[num] + sy) <= app.gchr_object_y[chkNum])
			{
				return 3;
			}
		}
		else if (app.gchr_y[num] <= sy2 && (app.gchr_y[num] + sy) >= sy2)
		{
			if (app.gchr_x[num] >= app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] - 1))
			{
				return 2;
			}
			else if ((app.gchr_x[num] + sx) <= app.gchr_object_x[chkNum])
			{
				return 0;
			}
		}
		return - 1;
	}
	
	/// <summary>
	/// Picks one of four directions from the larger absolute difference: 1 or 3 when vertical is
	/// larger, else 2 or 0. Ties and equal points go horizontal, so identical points give 0.
	/// Example: (0,0) to (3,-5) gives 1.
	/// </summary>
	private sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short xs;
		short ys;
		sbyte muki;
		
		xs = (short) (dstX - srcX);
		ys = (short) (dstY - srcY);
		if (xs < 0)
		{
			xs *= - 1;
		}
		if (ys < 0)
		{
			ys *= - 1;
		}
		if (xs < ys)
		{
			if (dstY > srcY)
			{
				muki = 3;
			}
			else
			{
				muki = 1;
			}
		}
		else
		{
			if (dstX < srcX)
			{
				muki = 2;
			}
			else
			{
				muki = 0;
			}
		}
		return muki;
	}
	
	/// <summary>
	/// Returns a diagonal 4 to 7 whenever both differences are nonzero, whatever their ratio.
	/// Example: (0,0) to (-2,9) gives 6. Only a purely straight move falls through to the same
	/// four-way choice as move_muki_get.
	/// </summary>
	private sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short xs;
		short ys;
		sbyte muki;
		
		xs = (short) (dstX - srcX);
		ys = (short) (dstY - srcY);
		if (xs < 0)
		{
			xs *= - 1;
		}
		if (ys < 0)
		{
			ys *= - 1;
		}
		if (xs != 0 && ys != 0)
		{
			if (dstY > srcY)
			{
				if (dstX < srcX)
				{
					muki = 6;
				}
				else
				{
					muki = 7;
				}
			}
			else
			{
				if (dstX < srcX)
				{
					muki = 5;
				}
				else
				{
					muki = 4;
				}
			}
		}
		else if (xs < ys)
		{
			if (dstY > srcY)
			{
				muki = 3;
			}
			else
			{
				muki = 1;
			}
		}
		else
		{
			if (dstX < srcX)
			{
				muki = 2;
			}
			else
			{
				muki = 0;
			}
		}
		return muki;
	}
	
	private void worp_pos_para_set(GameLib app, int num)
	{
		int i;
		int idx;
		int loop;
		int worpX;
		int worpY;
		int areaFlg;
		int tt = 0;
		int wkp;
		int wkp2;
		int t22 = 0;
		
		// Characters 0 and 1 are players; a negative character slot means that player is absent
		// and nothing is done.
		if (num < 2)
		{
			// player
			if (app.scr_hensu[269 + num] < 0)
			{
				return;
			}
		}
		
		if (num == app.old_ply_act_num)
		{
			app.old_ply_act_num = - 1;
		}
		
		// Positions are converted to 60-unit cells before the table search.
		worpX = app.gchr_x[num] / 60;
		worpY = app.gchr_y[num] / 60;
		
		// Example: scr_hensu[299] of 5 and scr_hensu[300] of 2 give (5<<2)|2 = 22, compared with
		// column 4.
		areaFlg = (app.scr_hensu[299] & 63) << 2 | app.scr_hensu[300];
		
		// Counts rows up to the -1 sentinel. The search below takes the first match. With no
		// match, idx ends equal to the sentinel's index and that row of fall_worp_tbl is read.
		while (fall_area_tbl[tt][0] != - 1)
		{
			++tt;
		}
		for (idx = 0; idx < tt; idx++)
		{
			if (areaFlg == fall_area_tbl[idx][4] && worpX >= fall_area_tbl[idx][0] && worpY >= fall_area_tbl[idx][1] && worpX <= fall_area_tbl[idx][2] && worpY <= fall_area_tbl[idx][3] && fall_area_tbl[idx][5] == 0)
			{
				break;
			}
		}
		
		app.makParCnt = fall_worp_tbl[idx][0];
		
		// The flag in scr_hensu[1437] is consumed here and remembered in t22, which later sets
		// mst_lok_fall only on the player path.
		if (app.scr_hensu[1437] != 0)
		{
			app.scr_hensu[1437] = 0;
			if ((app.scr_hensu[1434] & USER_KEY_BUTTON_MAX) == 0)
			{
				app.scr_hensu[1434] &= ~ 2;
			}
			t22 = 1;
		}
		
		if (app.makParCnt > 0)
		{
			for (loop = 0; loop < 3; loop++)
			{
				app.makParDat[loop] = fall_worp_tbl[idx][loop + 1];
			}
			// Column 4 holds two fields. Example: 45 yields flg 45&3 = 1 and x1 (45>>2)&63 = 11,
			// stored as parameters 3 and 4, with the count forced to 5.
			if (app.makParCnt > 3)
			{
				int makMap = fall_worp_tbl[idx][loop + 1];
				int flg = makMap & 3;
				int x1 = (makMap >> 2) & 63;
				app.makParDat[loop] = x1;
				app.makParDat[loop + 1] = flg;
				app.makParCnt = 5;
			}
			
			if (app.gchr_char_type[num] == 0)
			{
				if ((app.scr_hensu[1434] & 8) != 0)
				{
					app.gchr_flg[app.ply_act_num] |= 16;
					lift_chr_flg_set(app, app.old_ply_act_num);
					app.old_ply_act_num = - 1;
				}
				// Writes a code and mode into scr_hensu[3] and [0]. These are the slots
				// gctrl_Scr_event_go_chk_sub and ply_getItem_chk also write, so the fall is
				// handled as a pending script request rather than moved here.
				app.scr_hensu[11] = (short) (num);
				app.scr_hensu[3] = 46;
				app.scr_hensu[0] = 1;
				
				if (t22 != 0)
				{
					app.mst_lok_fall = 1;
				}
			}
			else
			{
				app.gchr_flg[num] |= 16;
				lift_chr_flg_set(app, num);
			}
		}
		else
		{
			// With no fall parameters the character returns to its spawn point. Players instead
			// use their saved position and lose 5% of max HP, never dropping below 1. Example: max
			// 240 takes 12, so HP 10 becomes 1.
			app.ply_ent_flg = 0;
			worpX = app.gchr_make_x[num];
			worpY = app.gchr_make_y[num];
			
			if (app.gchr_char_type[num] == 0)
			{
				app.ply_ent_flg = 3;
				worpX = app.scr_hensu[1466 + num];
				worpY = app.scr_hensu[1468 + num];
				i = 0;
				wkp = app.scr_hensu[269 + num];
				if (wkp >= 0 && wkp < 2)
				{
					i = app.scr_hensu[1454 + wkp] * 5 / 100;
				}
				app.gchr_hp[num] -= (short) i;
				if (app.gchr_hp[num] <= 0)
				{
					app.gchr_hp[num] = 1;
				}
				// Bit 128 applies the same penalty to the other player, whose index (num+1)&1
				// toggles between 0 and 1.
				if ((app.scr_hensu[1434] & 128) != 0)
				{
					wkp = (num + 1) & 1;
					wkp2 = app.scr_hensu[269 + wkp];
					if (wkp2 >= 0 && wkp2 < 2)
					{
						i = app.scr_hensu[1454 + wkp2] * 5 / 100;
						app.gchr_hp[wkp] -= (short) i;
						if (app.gchr_hp[wkp] <= 0)
						{
							app.gchr_hp[wkp] = 1;
						}
					}
				}
				app.cptDrw |= 2;
				// For the controlled player the warp is deferred: the target is stored in worpPos*
				// and scr_hensu[6] is set, while ply_ent_flg stays 3 for a later gctrl_chara_worp
				// call.
				if (num == app.plyIdx)
				{
					app.worpPosX = worpX;
					app.worpPosY = worpY;
					app.worpMuki = app.gchr_muki[num];
					app.worpMap = app.scr_hensu[1464 + app.plyIdx];
					app.scr_hensu[6] = 6;
					app.local_map_jmp = - 1;
				}
				else
				{
					gctrl_chara_worp(app, num, (short) worpX, (short) worpY, app.gchr_muki[num]);
				}
			}
			else
			{
				gctrl_chara_worp(app, num, (short) worpX, (short) worpY, app.gchr_muki[num]);
			}
			sp_chr_hensu_set(app, num);
		}
	}
	
	/// <summary>
	/// Places character num at (chipx, chipy) facing muki and resets scroll, fall and input state.
	/// ply_ent_flg is read to decide what is saved and is zeroed once used. The saved-position
	/// slots are scr_hensu[1466+n] and [1468+n], with both players' directions packed in
	/// scr_hensu[1653], player 0 in the low byte and player 1 in the high byte.
	/// </summary>
	private void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki)
	{
		int plx;
		short mukSub;
		int posXSub = 0;
		int posYSub = 0;
		
		if (num == app.plyIdx)
		{
			app.ms_lock_cnt = 0;
			fukidasi_ctrl(app,- 1);
		}
		
		if (num < 2)
		{
			app.ply_dam[num] = 0;
			
			app.old_speed = - 1;
			if (num == app.plyIdx)
			{
				app.first_suberi_flg = 0;
			}
			app.chr_ptn_lock_wait[num] = 0;
		}
		app.scr_hensu[1434] &= ~ 32;
		app.next_sroll_init = 2;
		app.scr_x = app.scr_y = - 9999;
		app.add_scr_x = app.add_scr_y = 0;
		
		muki &= 255;
		if (num == app.plyIdx)
		{
			spc_key_init(app);
		}
		
		app.gchr_x[num] = chipx;
		app.gchr_y[num] = chipy;
		app.gchr_object_x[num] = chipx;
		app.gchr_object_y[num] = chipy;
		if (num < 2)
		{
			// Players also carry 16.16 fixed-point coordinates that must match the integer ones,
			// or the next movement step would jump back.
			app.ply_fmov_x[num] = app.gchr_x[num] << 16;
			app.ply_fmov_y[num] = app.gchr_y[num] << 16;
			
			if ((app.scr_hensu[1434] & 0x0800) == 0)
			{
				if (app.ply_ent_flg >= 2)
				{
					app.scr_hensu[1466 + num] = chipx;
					app.scr_hensu[1468 + num] = chipy;
					if (num == 0)
					{
						// Example: 1653 holding 0x0302 with num 1 and muki 5 becomes 0x0502.
						app.scr_hensu[1653] = (short) ((app.scr_hensu[1653] & 65280) | (muki & 255));
					}
					else
					{
						app.scr_hensu[1653] = (short) ((app.scr_hensu[1653] & 255) | ((muki & 255) << 8));
					}
					// Also records the partner's entry (num is toggled and then toggled back),
					// using worpPosXSub and worpMukiSub when they are not -1. They are reset to
					// -1, so each override serves one warp.
					if (app.plyIdx == num && (app.scr_hensu[1434] & 2) == 0)
					{
						mukSub = muki;
						posXSub = chipx;
						posYSub = chipy;
						if (app.worpMukiSub != - 1)
						{
							mukSub = app.worpMukiSub;
							app.worpMukiSub = - 1;
						}
						if (app.worpPosXSub != - 1)
						{
							posXSub = app.worpPosXSub;
							posYSub = app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = - 1;
						}
						num = (num + 1) & 1;
						app.scr_hensu[1466 + num] = (short) posXSub;
						app.scr_hensu[1468 + num] = (short) posYSub;
						if (num == 0)
						{
							app.scr_hensu[1653] = (short) ((app.scr_hensu[1653] & 65280) | (mukSub & 255));
						}
						else
						{
							app.scr_hensu[1653] = (short) ((app.scr_hensu[1653] & 255) | ((mukSub & 255) << 8));
						}
						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte) (mukSub);
						num = (num + 1) & 1;
					}
				}
			}
			else
			{
				// With bit 0x0800 set, the passed position is ignored and the saved one is loaded
				// instead, except for ply_sub_num while bit 2 is set.
				if (num != app.ply_sub_num || (app.scr_hensu[1434] & 2) == 0)
				{
					chipx = app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[1466 + num];
					chipy = app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[1468 + num];
					if (num == 0)
					{
						muki = (short) (app.scr_hensu[1653] & 255);
					}
					else
					{
						muki = (short) ((app.scr_hensu[1653] >> 8) & 255);
					}
				}
			}
		}
		
		if (app.ply_ent_flg > 0)
		{
			// Values 1 and 2 of ply_ent_flg start a 4-step entry walk unless bit 2048 or 128 is
			// set. Value 3 from worp_pos_para_set never does.
			if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[1434] & (2048 | 128)) == 0)
			{
				app.worpWalkOld = app.worpWalk = 4;
			}
			if (app.ply_ent_flg < 2 && num == app.plyIdx)
			{
				if ((app.scr_hensu[1434] & (2048)) == 0)
				{
					app.scr_hensu[1466 + num] = chipx;
					app.scr_hensu[1468 + num] = chipy;
					if (num == 0)
					{
						app.scr_hensu[1653] = (short) ((app.scr_hensu[1653] & 65280) | (muki & 255));
					}
					else
					{
						app.scr_hensu[1653] = (short) ((app.scr_hensu[1653] & 255) | ((muki & 255) << 8));
					}
					
					if ((app.scr_hensu[1434] & 2) == 0)
					{
						mukSub = muki;
						posXSub = chipx;
						posYSub = chipy;
						if (app.worpMukiSub != - 1)
						{
							mukSub = app.worpMukiSub;
							app.worpMukiSub = - 1;
						}
						if (app.worpPosXSub != - 1)
						{
							posXSub = app.worpPosXSub;
							posYSub = app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = - 1;
						}
						num = (num + 1) & 1;
						app.scr_hensu[1466 + num] = (short) posXSub;
						app.scr_hensu[1468 + num] = (short) posYSub;
						if (num == 0)
						{
							app.scr_hensu[1653] = (short) ((app.scr_hensu[1653] & 65280) | (mukSub & 255));
						}
						else
						{
							app.scr_hensu[1653] = (short) ((app.scr_hensu[1653] & 255) | ((mukSub & 255) << 8));
						}
						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte) (mukSub);
						num = (num + 1) & 1;
					}
				}
				ply_buf_chg(app, chipx, chipy, 0);
			}
			app.ply_ent_flg = 0;
		}
		
		app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte) (muki);
		
		chr_height_set(app, num);
		
		// Runs only when num is the character in scr_hensu[1435]. When scr_hensu[290] is set, the
		// partner's view is applied first so that num's view is the one left in place.
		if (num == app.scr_hensu[1435])
		{
			if (app.scr_hensu[290] != 0)
			{
				app.scr_now_x = app.gchr_x[num + 1 & 1];
				app.scr_now_y = app.gchr_y[num + 1 & 1];
				gctrl_char_view_change(app, num + 1 & 1);
			}
			
			app.scr_now_x = app.gchr_x[num];
			app.scr_now_y = app.gchr_y[num];
			
			gctrl_char_view_change(app, num);
			
			app.player_walk_end_flg = app.player_walk_end_flg_bk;
			app.player_walk_end_flg_bk = 0;
			app.map_rewrite_flg = 1;
			
			app.view_char = - 1;
			app.scr_flg[13] = 0;
			
			app.flo_ply_sub_flg = 0;
			
			app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;
			
			if (app.mag_atk_cnt > 0)
			{
				app.mag_atk_cnt = 0;
			}
			
			app.cptDrw |= 2;
			
			if (app.ply_efe_num == 5)
			{
				app.worpWalk = app.worpWalkOld = 0;
			}
			
			if (app.scr_flg[17] != 0)
			{
				app.scr_flg[17] = 0;
			}
			
			// Event characters of type 1 with flag bit 0 return to their spawn points unless
			// scr_flg[15] is set.
			for (plx = app.eveChrCnt - 1; plx >= 0; plx--)
			{
				if (app.gchr_char_type[plx] == 1
				    && app.scr_flg[15] == 0
				    && (app.gchr_flg[plx] & 1) != 0)
				{
					app.gchr_x[plx] = app.gchr_object_x[plx] = app.gchr_make_x[plx];
					app.gchr_y[plx] = app.gchr_object_y[plx] = app.gchr_make_y[plx];
					chr_height_set(app, plx);
				}
			}
			
			for (plx = 0; plx < 1; plx++)
			{
				app.tama_flg[plx] = 0;
			}
		}
		
		if (num == 0)
		{
			if (app.scr_hensu[1435] == 0)
			{
				app.ply_efe_num = app.ply_efe_cnt = - 1;
				app.gchr_flg[num] &= ~ (1 << 19);
			}

			if (app.old_ply_act_num != - 1)
			{
				app.scr_hensu[1434] |= 8;
				app.ply_act_num = app.old_ply_act_num;
				app.old_ply_act_num = - 1;
			}
			
			// Carries the character in ply_act_num with player 0: it gets chipx and a y of player
			// y + 8 - (its height - 1). Example: player y 300 and height 24 give 285. It faces 3
			// unless its index is 1.
			if ((app.scr_hensu[1434] & KEY_DIR_SC_UP) != 0)
			{
				if (app.ply_act_num > 0)
				{
					chipy = (short) (app.gchr_y[num] + 8 - ((short) (app.gchr_atr_size_y[app.ply_act_num]) - 1));
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;
					if (app.ply_act_num != 1)
					{
						muki = 3;
					}
					app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte) muki;
					if (app.ply_act_num < 2)
					{
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] << 16;
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] << 16;
						app.ply_fmov_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num];
					}
				}
				else if (app.old_ply_act_num == - 1)
				{
					// Clears the bits with values 4, 8 and 1024 when nothing is being carried.
					app.scr_hensu[1434] &= ~ ((1 << 2) | (1 << 3) | (1 << 10));
				}
				else
				{
					app.scr_hensu[1434] |= 8;
					app.ply_act_num = app.old_ply_act_num;
					app.old_ply_act_num = - 1;
				}
			}
		}
		
		if (app.draw_fall_line != 0)
		{
			app.draw_fall_line = 0;
			app.draw_chr_zoom = 100;
			app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = - 1;
			if (num < 2)
			{
				app.draw_fall_line_fall[num] = 0;
				app.draw_chr_zoom_fall[num] = 100;
			}
		}
		
		app.now_chr_worp_flg = 1;
		if (num == app.plyIdx)
		{
			map_top_obj_chk(app);
		}
	}
	
	/// <summary>
	/// Scans event characters from the highest index down, skipping num and any that are off the
	/// scroll area, dead, or carry flag bit 32. It returns the first whose distance from (x, y) is
	/// below num's width minus 16, or -1. Example: width 48 gives a threshold of 32.
	/// </summary>
	private int chr_touch_chk(GameLib app, int num, short x, short y)
	{
		int i;
		int dis;
		
		for (i = app.eveChrCnt - 1; i >= 0; --i)
		{
			if (i == num)
			{
				continue;
			}
			if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) && gchr_chk_life(app, i) && (app.gchr_flg[i] & 32) == 0)
			{
				dis = sub_dis_get_light(app, x, y, app.gchr_x[i], app.gchr_y[i]);
				if (dis < app.gchr_atr_size_x[num] - 16)
				{
					break;
				}
			}
		}
		
		return (i);
	}
	
	private void move_lop_end_set(GameLib app, int num)
	{
		int eve;
		
		// Ends num's movement route by moving its index to the end and syncing the object and
		// fixed-point positions to where it now stands.
		eve = move_chr_chk(app, num);
		if (eve >= 0)
		{
			app.move_pos_idx[eve] = app.move_pos_cnt[eve];
			app.gchr_object_x[num] = app.gchr_x[num];
			app.gchr_object_y[num] = app.gchr_y[num];
			app.move_lop_flg[eve] = 0;
			app.move_lop_chr = - 1;
			if (num < 2)
			{
				app.ply_fmov_x[num] = app.gchr_x[num] << 16;
				app.ply_fmov_y[num] = app.gchr_y[num] << 16;
			}
		}
	}
	
	private bool gctrl_Scr_event_go_chk(GameLib app, short ev_num)
	{
		return gctrl_Scr_event_go_chk_sub(app, ev_num, 0);
	}
	
	/// <summary>
	/// Mode 0 starts the event found. Any other mode only reports whether one would start, though
	/// the writes before the check still happen. scr_move_flg is set even when false is returned.
	/// </summary>
	private bool gctrl_Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode)
	{
		int i;
		bool res = false;
		
		app.scr_move_flg = 4;
		// Refused while another request is pending, since scr_hensu[3] or scr_flg[36] is nonzero,
		// and also for flag bit 29 or character type 1.
		if ((app.gchr_flg[ev_num] & (1 << 29)) == 0 && app.scr_flg[36] == 0 && app.scr_hensu[3] == 0 && app.gchr_char_type[ev_num] != 1)
		{
			app.scr_hensu[2] = app.scr_hensu[15];
			app.scr_hensu[10] = ev_num;
			app.scr_hensu[1448 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[1450 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
			i = scr_action_chk_sub(app, app.scr_label[app.scr_hensu[15]], tbl_make_base[1], tbl_make_makFlg[1], mode);
			if (i >= 0)
			{
				// The byte after the matched action is the event kind. Kind 22 also needs
				// eve_msg_go_chk, and kind 4 clears makParCnt unless set_par_flg is set, even in
				// test mode.
				int num = get_byte_code(app, i + 1);
				if (num != 0)
				{
					int perm = 1;
					if (num == 22 && !eve_msg_go_chk(app))
					{
						perm = 0;
					}
					if (perm == 1)
					{
						if (num == 4 && app.set_par_flg == 0)
						{
							app.makParCnt = 0;
						}
						if (mode == 0)
						{
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (short) num;
							app.scr_hensu[0] = 2;
							// Setting scr_flg[36] and scr_hensu[3] makes later calls return false
							// until they are cleared.
							app.scr_flg[36] = 1;
							app.scr_hensu[1438] = app.plyIdx;
							scr_eve_move_suikomi_init(app);
							app.scr_msg_next_cnt = 0;
						}
						res = true;
					}
				}
			}
		}
		return res;
	}
	
	private void ply_getItem_chk(GameLib app, int num, int x, int y, int item)
	{
		// Shifts the item point by KEY_DIR_SC_UP on both axes, then tests it against the
		// controlled player's box, edges included.
		x += KEY_DIR_SC_UP;
		y += KEY_DIR_SC_UP;
		if (x >= app.gchr_x[app.plyIdx] && x <= app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] && y >= app.gchr_y[app.plyIdx] && y <= app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx])
		{
			// Bit 14 marks a boss-war item whose table row is the low 12 bits. Example: 0x4003
			// selects row 3.
			if ((item & (1 << 14)) != 0)
			{
				//ここでBossWarが書き換わっている
				item &= 4095;
				bos_war_item_get(app, item);
				snd_req_sub(app, 10, 1);
				app.itemDspCnt[num] = 0;
				return;
			}
			
			int __attr;
			__attr = item_dat_tbl[item][0];
			// Attribute bit 16 takes the item without posting a request. Otherwise code 59 with
			// mode 1 is posted through scr_hensu[3] and [0].
			if ((__attr & 16) != 0)
			{
				item_chk(app, item, 1);
				item = item_dat_tbl[item][2];
				app.selUse = 0;
			}
			else
			{
				item_chk(app, item, 1);
				app.scr_hensu[3] = 59;
				app.scr_hensu[0] = 1;
			}
			snd_req_sub(app, 10, 1);
			app.itemDspCnt[num] = 0;
		}
	}
	
	private void bos_war_item_init(GameLib app)
	{
		app.bosWarItemGetNum = - 1;
		app.bosWarItemGetTim = 0;
		app.bosWarItemGetTimMax = 0;
	}
	
	/// <summary>
	/// A positive column 9 starts the effect timer; otherwise any running effect is cleared.
	/// Columns 7 and 8 then apply HP and MP changes only for character slots 0 and 1, and a sound
	/// plays only if a value changed.
	/// </summary>
	private void bos_war_item_get(GameLib app, int item)
	{
		int tbl = bos_war_item_stat_tbl[item][9];
		if (tbl > 0)
		{
			app.bosWarItemGetNum = (short) item;
			app.bosWarItemGetTim = app.bosWarItemGetTimMax = (short) tbl;
		}
		else
		{
			bos_war_item_init(app);
		}
		
		// HP回復
		tbl = bos_war_item_stat_tbl[item][7];
		if (tbl != 0)
		{
			if (tbl > 0)
			{
				int chr;
				int hp;
				int max;
				int zoukyo;
				int ply;
				int ret = 0;
				zoukyo = tbl;
				ply = app.plyIdx;
				chr = app.scr_hensu[269 + ply];
				if (chr >= 0 && chr < 2)
				{
					tbl = app.scr_hensu[1454 + chr];
					max = (short) tbl;				// Max
					if (app.gchr_hp[ply] < max)
					{
						// 上昇量を求める
						tbl = tbl * (zoukyo) / 100;
						hp = app.gchr_hp[ply];
						// HPを回復させ、もし最大を超えたらHPをMAXとする
						if (hp + tbl > max)
						{
							tbl = max - hp;
						}
						hp += tbl;
						app.gchr_hp[ply] = (short) hp;
						app.scr_hensu[1452 + chr] = app.gchr_hp[ply];
						ret = 1;
					}
				}
				if (ret != 0)
				{
					snd_req_sub(app, gameSystem.KEY_DIR_SC_DN, 1);
				}
			}
		}
		
		// MP回復
		tbl = bos_war_item_stat_tbl[item][8];
		if (tbl != 0)
		{
			if (tbl > 0)
			{
				int chr;
				int mps;
				int mmax;
				int zoukyo;
				int ply;
				int ret = 0;
				zoukyo = tbl;
				ply = app.plyIdx;
				chr = app.scr_hensu[269 + ply];
				if (chr >= 0 && chr < 2)
				{
					tbl = app.scr_hensu[1458 + chr];
					mmax = (short) tbl;				// Max
					if (app.scr_hensu[1456 + chr] < mmax)
					{
						// 上昇量を求める
						tbl = tbl * (zoukyo) / 100;
						mps = app.scr_hensu[1456 + chr];
						// MPを回復させ、もし最大を超えたらMPをMAXとする
						if (mps + tbl > mmax)
						{
							tbl = mmax - mps;
						}
						mps += tbl;
						app.scr_hensu[1456 + chr] = (short) mps;
						ret = 1;
					}
				}
				if (ret != 0)
				{
					snd_req_sub(app, gameSystem.KEY_DIR_SC_DN, 1);
				}
			}
			else
			{
				int chr;
				int mp;
				int zokyo;
				int ply;
				int ret = 0;
				// A negative percentage drains MP instead. Example: -10 with max 80 removes 8,
				// never going below 0, and only when MP is already positive.
				zokyo = tbl * ((- 1));
				ply = app.plyIdx;
				chr = app.scr_hensu[269 + ply];
				if (chr >= 0 && chr < 2 && app.scr_hensu[1456 + chr] > 0)
				{
					tbl = app.scr_hensu[1458 + chr]; 
					tbl = tbl * zokyo / 100;
					mp = app.scr_hensu[1456 + chr]; 
					mp -= tbl;
					if (mp < 0)
					{
						mp = 0;
					}
					app.scr_hensu[1456 + chr] = (short) mp; 
					ret = 1;
				}
				if (ret != 0)
				{
					snd_req_sub(app, gameSystem.KEY_DIR_SC_DN, 1);
				}
			}
		}
	}
	
	/// <summary>
	/// Active only while time remains and neither scr_msg_wait is 3 nor Scr_lock_chk holds, the
	/// same pause rule boots_chk uses. Both the countdown and the gauge stop during those states.
	/// </summary>
	private int bos_war_item_ctrl_now(GameLib app)
	{
		int ret = 0;
		if (app.bosWarItemGetTim > 0 && app.scr_msg_wait != 3 && !Scr_lock_chk(app))
		{
			ret = 1;
		}
		return (ret);
	}
	
	private void bos_war_item_ctrl(GameLib app)
	{
		if (bos_war_item_ctrl_now(app) != 0)
		{
			app.bosWarItemGetTim--;
			if (app.bosWarItemGetTim <= 0)
			{
				bos_war_item_init(app);
			}
		}
	}
	
	private void bos_war_item_ckpt_draw(GameLib app)
	{
		if (bos_war_item_ctrl_now(app) != 0)
		{
			int n;
			int x;
			int y;
			int sizX;
			int sizy;
			int barPer;
			int barWid;
			int barHei;
			int barLen;
			int i;
			int no;
			int tblInd;
			int chrz = 75;
			sizX = 72 * chrz / gameSystem.KEY_DIR_22;
			sizy = 72 * chrz / gameSystem.KEY_DIR_22;
			int starX = (gameSystem.KEY_DIR_22 * chrz / 100) + 4;
			int starY = (gameSystem.KEY_DIR_22 * chrz / 100) - 8;
			// ゲージサイズ
			barWid = gameSystem.USER_KEY_BUTTON_MAX;
			barHei = 4;
			// 基準点
			x = (screen_width - barWid + starX) / 2;
			y = screen_height - gameSystem.KEY_DIR_10;
			// Scales remaining time to the bar width. SYS_KEY_BUTTON_ON appears on both sides, so
			// the result is about time * barWid / max. A nonzero time never shows an empty bar.
			barLen = app.bosWarItemGetTim * gameSystem.SYS_KEY_BUTTON_ON / (app.bosWarItemGetTimMax * gameSystem.SYS_KEY_BUTTON_ON / barWid);
			if (app.bosWarItemGetTim > 0 && barLen == 0)
			{
				barLen = 1;
			}
			
			// Draws a frame two pixels larger on each side, then the filled part, then the empty
			// remainder.
			__setColor(app, 16777215);
			_fillRect(x - 2, y - 2, barWid + 4, barHei + 4);
			__setColor(app, 65535);
			_fillRect(x, y, barLen, barHei);
			__setColor(app, 0);
			_fillRect(x + barLen, y, barWid - barLen, barHei);
			
			n = app.bosWarItemGetNum;
			i = 2;
			barPer = 7;
			// Column 10 picks an icon cell from a sheet seven cells wide. Example: icon 9 is
			// column 2, row 1, each cell KEY_DIR_22 square.
			no = bos_war_item_stat_tbl[n][10];
			int sx = (no % barPer) * gameSystem.KEY_DIR_22 / 1;
			int sy = (no / barPer) * gameSystem.KEY_DIR_22 / 1;
			int destx = x - starX;
			int desty = y - starY + barHei;
		
			SprReq(shared_data.sys_tex_font[i], destx, desty, sx,sy, gameSystem.KEY_DIR_22, gameSystem.KEY_DIR_22, 0, 0, sizX, sizy, 0, - 1,0);
			__setColor(app, 16777215);
			// アイテム名称を表示
			tblInd = bos_war_item_stat_tbl[n][gameSystem.KEY_DIR_SC_UP];
			if (tblInd >= 0)
			{	
				_drawString((string)bos_war_item_name_tbl[tblInd], x, y - gameSystem.KEY_DIR_18);
			}
		}
	}
	
	/// <summary>
	/// Only indexes 0 to 4 read the table, so the -1 set by bos_war_item_init yields 0 for every
	/// column.
	/// </summary>
	private int bos_war_item_spc_chk(GameLib app, int chk_item_work)
	{
		int n;
		int ret = 0;
		n = app.bosWarItemGetNum;
		if (n >= 0 && n < 5)
		{
			ret = bos_war_item_stat_tbl[n][chk_item_work];
		}
		return ret;
	}
	
	/// <summary>
	/// Adjusts dmg by the item's percentage in the given column, floored at 0. Example: dmg 80 with
	/// 25 gives 100; with -150 it gives 80 - 120, clamped to 0.
	/// </summary>
	private int bos_war_item_spc_calc(GameLib app, int dmg, int chk_item_work)
	{
		int ret = bos_war_item_spc_chk(app, chk_item_work);
		if (ret != 0)
		{
			dmg += ret * dmg / 100;
			if (dmg < 0)
			{
				dmg = 0;
			}
		}
		return dmg;
	}
}
