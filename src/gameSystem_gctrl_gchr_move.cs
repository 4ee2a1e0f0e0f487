/*
 * Moves one game character by one step per call and decides what happens when the target is
 * blocked. gctrl_gchr_move turns a direction code into a step whose size fits the grid unit of 60
 * / cel_move_cnt. It tests the target cell and then commits the move, slides around the obstacle,
 * pushes a block, or runs a reaction that depends on the mover's type. The smaller methods snap
 * the airship to a 60-unit cell, test whether something is on top of the airship, swap a dice
 * image through saikoro_ptn_chg_tbl, and choose the half-cell step used for touch movement. All
 * state lives in the GameLib passed in, plus the fields declared here.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Copied into move_time_cnter_w at the start of every move of character 0.
	/// </summary>
	public int move_time_cnter;
	public int move_time_cnter_w;
	/// <summary>
	/// Rows are chosen by gchr_spc - 5 and columns by gchr_image_num - 43; each value is the next
	/// image number for that dice pattern.
	/// </summary>
	public int[][] saikoro_ptn_chg_tbl;
	/// <summary>
	/// Number of sub-steps per 60-unit cell, so 60 / cel_move_cnt is the grid unit that positions
	/// snap to; for example, 4 gives a unit of 15.
	/// </summary>
	public static short cel_move_cnt;
	/// <summary>
	/// Whatever talk_chk returns, the airship lands on the 60-unit cell under the player's centre;
	/// for example, x 95 with width 30 gives (95 + 15) / 60 * 60 = 60.
	/// </summary>
	private void airship_ori_pos_hosei(gameSystem.GameLib app)
	{
		if (this.talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 256) > 0)
		{
			app.air_ship_obj_x = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
			app.air_ship_obj_y = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
			return;
		}
		app.air_ship_obj_x = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
		app.air_ship_obj_y = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
	}

	/// <summary>
	/// For the player this depends on airship state; for others it needs image 30 and a height
	/// gchr_z, in 4096-per-unit fixed point, of at least 48.
	/// </summary>
	private bool airship_top_chk(gameSystem.GameLib app, int num)
	{
		bool result = false;
		if (num == app.plyIdx)
		{
			if (app.scr_flg[37] == 2 && app.air_ship_ofy >= 48)
			{
				result = true;
			}
		}
		else if (app.gchr_image_num[num] == 30 && app.gchr_z[num] / 4096f >= 48f)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// gchr_spc must be at least 5 and must select an existing row, because only the column index
	/// falls back to 0 when out of range; for example, spc 6 with image 45 reads row 1, column 2.
	/// </summary>
	private void sai_change_set(gameSystem.GameLib app, int num)
	{
		int tblIdx = app.gchr_spc[num] - 5;
		int ptnIdx = app.gchr_image_num[num] - 43;
		if (ptnIdx < 0 || ptnIdx >= this.saikoro_ptn_chg_tbl[tblIdx].Length)
		{
			ptnIdx = 0;
		}
		app.gchr_image_num[num] = (sbyte)this.saikoro_ptn_chg_tbl[tblIdx][ptnIdx];
	}

	/// <summary>
	/// Returns 1 only for characters 0 and 1, when movflg is not 4, no message is waiting,
	/// sys_save[28] is 0 and a next position is set on both axes.
	/// </summary>
	private int touch_mov_cel_chk(gameSystem.GameLib app, int num, int movflg)
	{
		int result = 0;
		if (app.sys_save[28] != 0)
		{
			return 0;
		}
		if (num < 2 && movflg != 4 && app.scr_msg_wait == 0 && app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Direction codes 0-7 sit in the low four bits; bit 16 means turn without moving, a negative
	/// code reuses the last move, and -2 also zeroes the step.
	/// </summary>
	private int gctrl_gchr_move(gameSystem.GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
	{
		sbyte orgCode = code;
		int addFlg = 0;
		if (num == 0)
		{
			this.move_time_cnter_w = this.move_time_cnter;
		}
		int snapFlg = 0;
		// Flag bits 8 and 1024 force the step to snap onto the grid in the direction switch below.
		if ((app.gchr_flg[num] & 1032) != 0)
		{
			snapFlg = 1;
		}
		if (num < 2)
		{
			gameSystem.player_move_flg = 1;
		}
		int specialMove = 0;
		// A player's pattern lock of -1 is reset to 6 on every move.
		if (num < 2 && app.chr_ptn_lock_wait[num] == -1)
		{
			app.chr_ptn_lock_wait[num] = 6;
		}

		int traceFlg = 0;
		int result = 0;
		if (code < 0)
		{
			if (code == -2)
			{
				movesize = 0;
				speed = 0;
			}
			code = app.gchr_old_move[num];
		}
		app.gchr_spd[num] = (short)speed;
		app.gchr_move_muki[num] = (sbyte)(code & 15);
		short posX = app.gchr_x[num];
		short posY = app.gchr_y[num];
		// Touch movement steps half a cell at a time from a position floored to a multiple of 30.
		if (this.touch_mov_cel_chk(app, num, 0) != 0)
		{
			movesize = 30;
			posX = (short)(posX / 30 * 30);
			posY = (short)(posY / 30 * 30);
		}
		// Adding 30 before dividing picks the 60-unit cell nearest the position; for example, x 95
		// gives cell (95 + 30) / 60 = 2.
		int mapHit = this.map_hit_get(app, num, (posX + 30) / 60, (posY + 30) / 60);
		app.now_worp_hit = 0;
		if (num == app.plyIdx && this.gctrl_ex_worp_hit_chk(app, num, posX, posY) == 0)
		{
			app.now_worp_hit = 1;
		}

		short addY = 0;
		short addX = 0;
		// Reset so chr_nuru_move_chk can fill in a slide target.
		app.nuru_yw = -1;
		app.nuru_xw = -1;
		int nuruRes = 0;
		// A zero speed or size zeroes both, and the hit test further down is then skipped.
		if (speed == 0 || movesize == 0)
		{
			movesize = 0;
			speed = 0;
		}
		else if (specialMove == 0 && flg != 4 && movesize == speed)
		{
			// Rounds the step up to the grid unit; with unit 15, a step of 20 becomes (20 + 14) /
			// 15 * 15 = 30.
			movesize = (short)((movesize + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
			speed = movesize;
		}

		if (app.move_masu_flg == 0 && flg != 4 && this.touch_mov_cel_chk(app, num, 0) == 0)
		{
			// Keeps the step a grid multiple that is covered in whole frames; with unit 15 and
			// speed 20, movesize becomes 30, which takes (30 + 19) / 20 = 2 frames, so speed
			// becomes 30 / 2 = 15.
			if (speed % (60 / cel_move_cnt) != 0)
			{
				movesize = (short)((speed + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
				speed = (movesize + speed - 1) / speed;
				speed = movesize / speed;
			}
			else
			{
				movesize = (short)speed;
			}
		}

		if ((code & 16) == 0)
		{
			if (num < 2)
			{
				app.ply_fmov_muki[num] = code;
				// The sub-player's speed override applies only while bits 2 and 128 of
				// scr_hensu[1434] are both set.
				if (num == app.ply_sub_num && app.ply_spd_chg[num] != 0 && (app.scr_hensu[1434] & 2) != 0 && (app.scr_hensu[1434] & 128) != 0)
				{
					movesize = app.ply_spd_chg[num];
					speed = app.ply_spd_chg[num];
				}
			}
			int muki = code;
			// 0 is +x, 1 is -y, 2 is -x and 3 is +y; 4-7 are diagonals that rewrite code to 0 or
			// 2, so the facing set later stays horizontal.
			switch (muki)
			{
				case 0:
				{
					posX += movesize;
					addX += movesize;
					if (snapFlg != 0 || (app.move_masu_flg == 2 && num < 2) || (specialMove != 0 && num == app.plyIdx))
					{
						// Snapping rounds the moving axis toward the direction of travel and
						// floors the other axis.
						posX = (short)((posX + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
						posY = (short)(posY / (60 / cel_move_cnt) * (60 / cel_move_cnt));
					}
					break;
				}
				case 1:
				{
					posY -= movesize;
					addY -= movesize;
					if (snapFlg != 0 || (app.move_masu_flg == 2 && num < 2) || (specialMove != 0 && num == app.plyIdx))
					{
						posX = (short)(posX / (60 / cel_move_cnt) * (60 / cel_move_cnt));
						posY = (short)(posY / (60 / cel_move_cnt) * (60 / cel_move_cnt));
					}
					break;
				}
				case 2:
				{
					posX -= movesize;
					addX -= movesize;
					if (snapFlg != 0 || (app.move_masu_flg == 2 && num < 2) || (specialMove != 0 && num == app.plyIdx))
					{
						posX = (short)(posX / (60 / cel_move_cnt) * (60 / cel_move_cnt));
						posY = (short)(posY / (60 / cel_move_cnt) * (60 / cel_move_cnt));
					}
					break;
				}
				case 3:
				{
					posY += movesize;
					addY += movesize;
					if (snapFlg != 0 || (app.move_masu_flg == 2 && num < 2) || (specialMove != 0 && num == app.plyIdx))
					{
						posX = (short)(posX / (60 / cel_move_cnt) * (60 / cel_move_cnt));
						posY = (short)((posY + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
					}
					break;
				}
				case 4:
				{
					posX += movesize;
					posY -= movesize;
					addX += movesize;
					addY -= movesize;
					code = 0;
					if (snapFlg != 0 || (app.move_masu_flg == 2 && num < 2) || (specialMove != 0 && num == app.plyIdx))
					{
						posX = (short)((posX + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
						posY = (short)(posY / (60 / cel_move_cnt) * (60 / cel_move_cnt));
					}
					break;
				}
				case 5:
				{
					posX -= movesize;
					posY -= movesize;
					addX -= movesize;
					addY -= movesize;
					code = 2;
					if (snapFlg != 0 || (app.move_masu_flg == 2 && num < 2) || (specialMove != 0 && num == app.plyIdx))
					{
						posX = (short)(posX / (60 / cel_move_cnt) * (60 / cel_move_cnt));
						posY = (short)(posY / (60 / cel_move_cnt) * (60 / cel_move_cnt));
					}
					break;
				}
				case 6:
				{
					posX -= movesize;
					posY += movesize;
					addX -= movesize;
					addY += movesize;
					code = 2;

					if (snapFlg != 0 || (app.move_masu_flg == 2 && num < 2) || (specialMove != 0 && num == app.plyIdx))
					{
						posX = (short)(posX / (60 / cel_move_cnt) * (60 / cel_move_cnt));
						posY = (short)((posY + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
					}
					break;
				}
				case 7:
				{
					posX += movesize;
					posY += movesize;
					addX += movesize;
					addY += movesize;
					if (snapFlg != 0 || (app.move_masu_flg == 2 && num < 2) || (specialMove != 0 && num == app.plyIdx))
					{
						posX = (short)((posX + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
						posY = (short)((posY + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
					}
					code = 0;
					break;
				}
			}
		}

		// A player with a changed speed that is not a grid multiple is rounded up onto the grid.
		if (num < 2 && app.ply_spd_chg[num] != 0 && speed % (60 / cel_move_cnt) != 0)
		{
			posX = (short)((posX + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
			posY = (short)((posY + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
		}
		// Trims the size down to the grid; with unit 15, 40 becomes 30.
		if (movesize != speed && movesize % (60 / cel_move_cnt) != 0)
		{
			movesize = (short)(movesize / (60 / cel_move_cnt) * (60 / cel_move_cnt));
		}
		int onCel = 1;
		// Off-grid targets are mid-step, so the hit test below treats them as passable (hitRes 0).
		if (posX % (60 / cel_move_cnt) != 0 || posY % (60 / cel_move_cnt) != 0)
		{
			onCel = 0;
		}
		// Flag 128 locks the facing.
		if ((app.gchr_flg[num] & 128) == 0)
		{
			app.gchr_muki[num] = (sbyte)(code & 15);
		}
		if ((code & 16) == 0 && speed != 0)
		{
			int hitRes;
			if (onCel == 0)
			{
				hitRes = 0;
			}
			else
			{
				hitRes = this.mov_hit_chk(app, num, posX, posY, orgCode, 0);
				// A fast mover on a map cell above atrWlk[22] is re-tested at an offset from
				// nuru_chk_tbl; if that point is blocked, the result becomes the hard block 8192.
				if (speed > 60 / cel_move_cnt && mapHit > app.atrWlk[22] && hitRes < app.atrWlk[1])
				{
					int nuruX = (app.gchr_x[num] + this.nuru_chk_tbl[orgCode][0][0]) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
					int nuruY = (app.gchr_y[num] + this.nuru_chk_tbl[orgCode][0][1]) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
					hitRes = this.mov_hit_chk(app, num, (short)nuruX, (short)nuruY, orgCode, 0);
					if (hitRes >= app.atrWlk[1])
					{
						hitRes = 8192;
					}
				}
			}
			// A result of atrWlk[1] or more blocks the move; bit 8192 marks a hard block that the
			// next stage handles separately.
			if (hitRes >= app.atrWlk[1] || (hitRes & 8192) != 0)
			{
				if (num == app.plyIdx && app.ply_hit_mst != 0)
				{
					// A pending ply_hit_mst is consumed here, and this call does not try a slide.
					app.ply_hit_mst = 0;
				}
				else if (specialMove != 2 || num >= 2)
				{
					if (specialMove == 0 || num != app.plyIdx)
					{
						// A nonzero result means a slide target is in nuru_xw/nuru_yw/nuru_vec; on
						// a map cell in (atrWlk[3], atrWlk[5]] the slide is refused as a hard
						// block.
						if ((nuruRes = this.chr_nuru_move_chk(app, num, orgCode, speed)) != 0)
						{
							if (mapHit <= app.atrWlk[3] || mapHit > app.atrWlk[5])
							{
								if ((app.scr_hensu[1434] & 12) != 0)
								{
									// With bit 4 or 8 of scr_hensu[1434] set, the per-frame
									// offsets are recomputed toward the slide target.
									addX = (short)this.ply_mov_add_get(app, app.nuru_xw - app.gchr_x[num], speed);
									addY = (short)this.ply_mov_add_get(app, app.nuru_yw - app.gchr_y[num], speed);
								}
								posX = app.nuru_xw;
								posY = app.nuru_yw;
								if (speed > 60 / cel_move_cnt && num < 2 && hitRes >= app.atrWlk[1])
								{
									// addFlg 2 is passed to gctrl_gchr_move_add for a fast player
									// sliding past a blocked target.
									addFlg = 2;
								}
								app.move_add_muki = (sbyte)app.nuru_vec;
								if ((app.gchr_flg[num] & 1160) == 0)
								{
									app.gchr_muki[num] = (sbyte)(app.nuru_vec & 3);
								}
								hitRes = 3;
								if (nuruRes == 2)
								{
									hitRes = 8192;
								}
							}
							else
							{
								hitRes = 8192;
							}
						}
					}
				}
			}
			// A type-1 character, unless its move type is 14, may not step onto a character of
			// type 2, 9, 11 or 12, or where the search returns 256.
			if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 14 && (hitRes & 8192) == 0)
			{
				int chrIdx = this.gctrl_chr_idx_search(app, num, posX, posY, 0);
				if (chrIdx == 256 || (chrIdx != -1 && (app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == 9 || app.gchr_char_type[chrIdx] == 11 || app.gchr_char_type[chrIdx] == 12)))
				{
					hitRes = app.atrWlk[1];
				}
			}
			// Hard blocks reach the branch below only for flg 2 or movers of type 2, 9, 11 or 12;
			// others go to the gchr_hp branch further down.
			if ((hitRes & 8192) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == 12)
			{
				// Flag 262144 or flg 3 lets the move go through a block.
				if (hitRes < app.atrWlk[1] || (app.gchr_flg[num] & 262144) != 0 || flg == 3)
				{
					// Old and new player positions are recorded here, and ply_trace runs at the
					// very end once all state is set.
					if (app.gchr_move_type[num] == 0 && app.plyIdx == num)
					{
						app.ply_old_x = app.gchr_x[num];
						app.ply_old_y = app.gchr_y[num];
						app.ply_now_x = posX;
						app.ply_now_y = posY;
						traceFlg = 1;
					}
					if (app.gchr_move_type[num] == 5)
					{
						this.mov_flor_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], 0);
					}
					app.gchr_old_move[num] = code;
					// gchr_object_x/y holds the destination; the encounter check below fires only
					// once gchr_x/y has reached it.
					app.gchr_object_x[num] = posX;
					app.gchr_object_y[num] = posY;
					this.chr_height_set(app, num);
					this.gctrl_gchr_move_add(app, num, addFlg, -1);
					// As in gchr_move, the player's step that ends on its cell checks for an encounter.
					if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && this.mov_yuka_chk(app, num) == 0)
					{
						this.encounter_chk(app);
					}
					if (app.gchr_move_type[num] == 5)
					{
						this.mov_flor_think(app, num, posX, posY);
					}
				}
				else if (app.gchr_move_type[num] == 10)
				{
					// A type-10 mover is pushed back in the reverse direction, 60 units at a time,
					// while hit_chk reports below atrWlk[2], and is placed there.
					sbyte backMuki = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
					short backX = app.gchr_object_x[num];
					short backY = app.gchr_object_y[num];
					while (this.hit_chk(app, backX, backY, backMuki, 60) < app.atrWlk[2])
					{
						backX = app.hitX;
						backY = app.hitY;
					}
					app.gchr_x[num] = (app.gchr_object_x[num] = backX);
					app.gchr_y[num] = (app.gchr_object_y[num] = backY);
					app.genCnt = this.gctrl_chr_idx_search(app, num, backX, backY, 1);
				}
				else if (app.gchr_move_type[num] == 11)
				{
					app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
				}
				else if (app.gchr_move_type[num] == 12)
				{
					// A type-12 mover sets flag 16 and requests a map redraw.
					app.gchr_flg[num] |= 16;
					app.map_rewrite_flg = 1;
				}
				else if (app.gchr_move_type[num] == 13)
				{
					// A type-13 mover becomes inert: zero hp, move type 1, and bits 128 and
					// 33554432 cleared.
					app.gchr_atr_type[num] = 2;
					app.gchr_move_type[num] = 1;
					app.gchr_hp[num] = 0;
					app.gchr_flg[num] &= -33554561;
				}
				else
				{
					// Counts blocked steps, capped at 80.
					if (app.gchr_stp_cnt[num] < 80)
					{
						app.gchr_stp_cnt[num] += 1;
					}
					if (num == app.plyIdx)
					{
						app.movKey = 0;
						if (app.worpWalk != 0)
						{
							// A blocked warp walk ends with worpWalk 1 and walk-end bit 4.
							app.worpWalkOld = (app.worpWalk = 1);
							app.player_walk_end_flg |= 4;
						}
						else if ((app.scr_hensu[1434] & 16) == 0)
						{
							// Each blocked call raises ply_jmp_cnt; the call that finds it already
							// above 1 resets it and tries a jump, so from 0 this is the third
							// blocked call.
							if (app.ply_jmp_cnt > 1)
							{
								int jmpMuki = app.gchr_muki[num] & 3;
								app.ply_jmp_cnt = 0;
								if (this.ply_jump_chk(app, posX, posY, (sbyte)jmpMuki) > 0)
								{
									app.gchr_muki[num] = (sbyte)jmpMuki;
									app.scr_hensu[1434] |= 16;
									app.gchr_flg[num] |= 64;
									if ((app.scr_hensu[1434] & 4) != 0)
									{
										// With bit 4 set, the ply_act_num character copies the
										// jump facing.
										app.gchr_move_muki[app.ply_act_num] = (app.gchr_muki[app.ply_act_num] = app.gchr_muki[num]);
									}
									app.ply_sub_jmp_vec = app.gchr_muki[num];
									this.ply_status_init(app);
									this.ply_act_init(app, app.plyIdx, 10);
								}
							}
							else
							{
								app.ply_jmp_cnt++;
							}
						}
					}
					else if ((app.gchr_flg[num] & 16777216) != 0)
					{
						if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0)
						{
							// Sets an out count of 16 unless the move type is 9 or flag 67108864
							// is set; the mask then clears bits 64, 524288, 16777216 and 67108864.
							app.gchr_out_cnt[num] = 16;
						}
						app.gchr_flg[num] &= -84410433;
						app.gchr_dam_acm[num] = 0;
						app.mst_mov_typ[num] = 0;
					}
				}
			}
			else if (app.gchr_hp[num] > 0)
			{
				if (app.gchr_stp_cnt[num] < 80)
				{
					app.gchr_stp_cnt[num] += 1;
				}
				if (num == app.plyIdx)
				{
					app.movKey = 0;
					// A hard block during a warp walk ends it with worpWalk 0.
					if ((hitRes & 8192) != 0 && app.worpWalk > 0)
					{
						app.worpWalkOld = (app.worpWalk = 0);
					}
					// When the slide result was 2, the slide vector is used as the direction to
					// look in.
					int talkMuki = (nuruRes == 2) ? app.nuru_vec : app.gchr_move_muki[num];
					int talkIdx = this.talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], (sbyte)talkMuki, 1);
					if (talkIdx != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0)
					{
						if (app.gchr_char_type[talkIdx] == 1 && app.gchr_hp[talkIdx] > 0)
						{
							if (num == 0)
							{
								if ((app.scr_hensu[1434] & 12) != 0 || !this.char_atr_chk(app, num, talkMuki, talkIdx))
								{
									// A type-1 character bumped by player 0 turns randomly to one
									// side of the player's facing; it also gets flag 1024, which
									// makes its later steps snap, and its step count resets.
									if (app.gchr_stp_cnt[talkIdx] != 0 && app.gchr_out_cnt[talkIdx] == 0 && app.gchr_move_type[talkIdx] != 9)
									{
										app.gchr_muki[talkIdx] = (sbyte)((app.gchr_muki[app.plyIdx] + (((this.srnd(app) & 1) != 0) ? 1 : -1)) & 3);
										app.gchr_flg[talkIdx] |= 1024;
										app.gchr_stp_cnt[talkIdx] = 0;
									}
								}
							}
						}
						else if (num == 0 && app.ply_efe_num < 0 && (app.scr_hensu[1434] & 12) == 0 && app.gchr_move_muki[num] < 4 && app.gchr_char_type[talkIdx] == 4 && app.gchr_muki[talkIdx] != 0)
						{
							if (app.pshChr == -1 || app.pshChr == talkIdx)
							{
								// A push moves at most one grid unit per call.
								if (speed > 60 / cel_move_cnt)
								{
									speed = 60 / cel_move_cnt;
								}
								// posX/posY now hold the pushed character's target, not the
								// player's.
								posX = this.muki_pos_get(app, 0, app.gchr_x[talkIdx], code, speed);
								posY = this.muki_pos_get(app, 1, app.gchr_y[talkIdx], code, speed);
								hitRes = this.mov_hit_chk(app, talkIdx, posX, posY, code, 0);
								// If the push fails, any push in progress is cancelled.
								if (hitRes >= app.atrWlk[1] || (hitRes & 8192) != 0 || !this.psh_chk(app, talkIdx))
								{
									if (app.pshChr >= 0)
									{
										app.pshChr = (app.pshCnt = -1);
									}
								}
								else
								{
									// Destinations are one full cell ahead, and the cross axis is
									// pinned to the block's target so that player and block stay
									// in line.
									short pshObjX = this.muki_pos_get(app, 0, app.gchr_x[talkIdx], code, 60);
									short pshObjY = this.muki_pos_get(app, 1, app.gchr_y[talkIdx], code, 60);
									short plyObjX = this.muki_pos_get(app, 0, app.gchr_x[num], code, 60);
									short plyObjY = this.muki_pos_get(app, 1, app.gchr_y[num], code, 60);
									short plyX = this.muki_pos_get(app, 0, app.gchr_x[num], code, speed);
									short plyY = this.muki_pos_get(app, 1, app.gchr_y[num], code, speed);
									if ((code & 1) == 0)
									{
										plyY = posY;
										pshObjY = posY;
										plyObjY = posY;
									}
									else
									{
										plyX = posX;
										pshObjX = posX;
										plyObjX = posX;
									}
									this.ply_trace(app);
									if (app.pshChr == -1)
									{
										// The sound plays only when a push starts.
										this.snd_req_sub(app, 27, 1);
									}
									app.player_walk_end_flg |= 2;
									app.gchr_old_move[num] = code;
									app.gchr_object_x[num] = plyObjX;
									app.gchr_object_y[num] = plyObjY;
									app.gchr_x[num] = plyX;
									app.gchr_y[num] = plyY;
									// ply_fmov_x/y are 16.16 fixed point.
									app.ply_fmov_x[num] = plyX * 65536;
									app.ply_fmov_y[num] = plyY * 65536;
									app.gchr_think_cnt[num] = 1;
									app.gchr_spd[num] = (short)speed;
									app.pshChr = talkIdx;
									app.gchr_old_move[app.pshChr] = code;
									app.gchr_x[app.pshChr] = posX;
									app.gchr_y[app.pshChr] = posY;
									app.gchr_object_x[app.pshChr] = pshObjX;
									app.gchr_object_y[app.pshChr] = pshObjY;
									app.gchr_think_cnt[app.pshChr] = 1;
									app.gchr_spd[app.pshChr] = (short)speed;
									this.chr_height_set(app, num);
									this.chr_height_set(app, app.pshChr);
									// Frames needed to cross one cell, at least 1; speed 15 gives
									// 4.
									if (app.pshCnt < 0)
									{
										if (speed > 0)
										{
											app.pshCnt = 60 / speed;
										}
										if (app.pshCnt < 1)
										{
											app.pshCnt = 1;
										}
									}
								}
							}
							else if (app.pshChr >= 0)
							{
								app.pshChr = (app.pshCnt = -1);
							}
						}
					}
				}
				else if ((app.gchr_flg[num] & 16777216) != 0)
				{
					if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0)
					{
						app.gchr_out_cnt[num] = 16;
					}
					app.gchr_flg[num] &= -84410433;
					app.mst_mov_typ[num] = 0;
				}
				else if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13)
				{
					app.worp_on_flg = 1;
					app.genCnt = this.gctrl_chr_idx_search(app, num, posX, posY, 1);
					if (app.genCnt != -1)
					{
						if (app.gchr_char_type[app.genCnt] == 4)
						{
							app.gchr_move_type[num] = 1;
							app.gchr_hp[num] = 0;
							app.gchr_flg[num] &= -33554561;
						}
						if (app.gchr_hp[app.genCnt] > 0)
						{
							app.scr_hensu[11] = (short)app.genCnt;
							this.Scr_event_go_chk(app, (short)num);
						}
					}
					if (app.gchr_move_type[num] == 13)
					{
						app.gchr_move_type[num] = 1;
						app.gchr_hp[num] = 0;
						app.gchr_flg[num] &= -33554561;
					}
				}
			}
		}
		if (traceFlg != 0)
		{
			this.ply_trace(app);
		}
		return result;
	}
}
