/*
 * Runs the per-step encounter countdown while the player walks, plays the banner that names a map
 * when it changes, loads the monster images a map shows, and builds lists of owned entries.
 * encounter_chk turns the distance moved since the last position into a step count, subtracts a
 * divisor per step from counters in app.scr_hensu, and picks a monster group when they run out; it
 * also ticks timed effects and per-step stat changes from equipment. map_name_chk arms the banner,
 * map_name_ctrl advances it one frame per call and map_name_draw paints it. The have_item_list
 * methods keep a count at scr_hensu[1157] and entries from scr_hensu[1158].
 */
using UnityEngine;

public partial class gameSystem
{
	// World map tiles that change the encounter rate: {first tile, last tile, added divisor}; none of the
	// world map's tiles do.
	public int[,] world_ptn_enc_tbl = new int[0, 3];
	// Per map, (image, put value, palette) triples ending at -1: none on maps 0-18.
	public short[][] map_mon_png_tbl = {
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 } };
	// The monster groups (monster_group_tbl) each encounter grid value draws from: 0 the east forest's.
	public short[][] map_monster_group_tbl = { new short[] { 0 } };
	/// <summary>
	/// English names, read by the same index as map_str whenever japan is false; it has no
	/// initializer here.
	/// </summary>
	public static string[] e_map_str;
	// The name of each map name index, shown on arrival and on a save slot (0 the world map); 29 the hill
	// of a clear save; 39 (KEY_DIR_25) names an empty save slot.
	public static string[] map_str = { "ワールドマップ", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, "はじまりの村", "東の森",
		null, null, null, null, null, null, null, null, null, null, "旅立ちの丘", null, null, null, null, "北の洞窟", null, null, null, null, "データなし" };
	private void encounter_chk(GameLib app)
	{
		int i;
		int val;
		int dd;
		int enc_prob = 0;
		int j;
		int x;
		int y;
		int chk_kai;
		int chk_f = 0;
		int rval = 0;
		int not_eat_f = 0;
		// 1 only when scr_flg[KEY_DIR_23] is 1. The encounter block below is skipped entirely when
		// that flag is 2.
		int sea_f = app.scr_flg[KEY_DIR_23] == 1 ? 1 : 0;
		int idx;
		int cel_move_num;
		int goout_f = 1;
		// Amount taken off the encounter counters per step. With the table empty it stays 4 before
		// the setting below changes it.
		int goout_div = 4;
		if (app.scr_hensu[299] <= 2)
		{
			// The player's pixel position divided by 60 gives the cell. The low 16 bits of
			// map_data_put are matched against each row's range, and only the first matching row
			// adds its divisor.
			x = app.gchr_x[app.plyIdx] / 60;
			y = app.gchr_y[app.plyIdx] / 60;
			chk_kai = app.map_data_put[x][y] & 65535;
			i = 0;
			while (i < this.world_ptn_enc_tbl.GetLength(0))
			{
				if (chk_kai >= this.world_ptn_enc_tbl[i, 0] && chk_kai <= this.world_ptn_enc_tbl[i, 1])
				{
					goout_div += this.world_ptn_enc_tbl[i, 2];
					break;
				}
				else
				{
					i++;
				}
			}
		}
		i = 0;
		// A setting of 1 halves the divisor (4 to 2, slower encounters); 3 doubles it (4 to 8).
		if (app.sys_save[KEY_SENSOR_INIT] == 1)
		{
			goout_div /= 2;
		}
		if (app.sys_save[KEY_SENSOR_INIT] == 3)
		{
			goout_div *= 2;
		}
		// && binds tighter than ||, so this is scr_flg[93], or map KEY_DIR_9 together with
		// scr_flg[87]. Either one blocks the counting block below.
		if (app.scr_flg[93] == 1 || app.scr_hensu[299] == KEY_DIR_9 && app.scr_flg[87] == 1)
		{
			enc_prob = 1;
		}
		if (rval == 9999)
		{
			rval = 1;
		}
		else
		{
			rval = 0;
		}
		// Counting only runs when no message is waiting, the player is not mid-move and the map
		// allows enemies.
		if (enc_prob == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.map_emy_flg != 0 && app.scr_flg[KEY_DIR_23] != 2 && rval == 0)
		{
			// Set only when both x and y changed, so a straight move leaves the step count val at
			// 1.
			if (app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx])
			{
				not_eat_f = 1;
			}
			app.enco_chk_flg = 1;
			// If the search finds a character at the player's position, chk_f becomes 1 and no
			// counter is touched; goout_f then stays 1.
			i = this.gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
			if (i >= 0)
			{
				chk_f = 1;
			}
			if (chk_f == 0)
			{
				i = app.gchr_x[app.plyIdx] / app.map_cel_size;
				j = app.gchr_y[app.plyIdx] / app.map_cel_size;
				// A land cell with no monster group (chk_f 2) only counts steps into
				// scr_flg[KEY_DIR_14] while it is below KEY_DIR_2. goout_f still becomes val.
				if (this.monster_group_get(app, i, j) < 0 && sea_f == 0)
				{
					chk_f = 2;
					val = 1;
					if (not_eat_f != 0)
					{
						// The step unit is 60 / cel_move_cnt pixels. Each axis is made positive,
						// and a zero becomes 1. With a 15 pixel unit, moving +15 x and -15 y gives
						// 1 + 1 = 2 steps.
						cel_move_num = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / gameSystem.cel_move_cnt);
						if (cel_move_num < 0)
						{
							cel_move_num *= -1;
						}
						else if (cel_move_num == 0)
						{
							cel_move_num = 1;
						}
						idx = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / gameSystem.cel_move_cnt);
						if (idx < 0)
						{
							idx *= -1;
						}
						else if (idx == 0)
						{
							idx = 1;
						}
						val = cel_move_num + idx;
					}
					if (app.scr_flg[KEY_DIR_14] < KEY_DIR_2)
					{
						goout_f = 0;
						i = 0;
						while (i < val)
						{
							app.scr_flg[KEY_DIR_14]++;
							goout_f++;
							i++;
						}
					}
					else
					{
						goout_f = val;
					}
				}
				if (chk_f == 0)
				{
					// Reaching a cell with monsters clears the step count kept for cells without
					// them.
					app.scr_flg[KEY_DIR_14] = 0;
					// Zeroing all three counters makes the loop below set j on its first step and
					// drive 1092 to zero or below, so an encounter is picked on this very call.
					if (this.all_chr_soubi_chk(app, SYS_KEY_BUTTON_ON, 0) != 0)
					{
						app.scr_hensu[310] = 0;
						app.scr_hensu[1106] = 0;
						app.scr_hensu[1092] = 0;
					}
					// While scr_hensu[310] is positive it is used up instead: 1 per call, or 2 on
					// a diagonal move as long as it stays above 0.
					if (app.scr_hensu[310] > 0)
					{
						app.scr_hensu[310]--;
						if (not_eat_f != 0 && app.scr_hensu[310] > 0)
						{
							app.scr_hensu[310]--;
						}
					}
					else if (app.debBtlFlg == 0)
					{
						i = 0;
						j = 0;
						val = 1;
						if (not_eat_f != 0)
						{
							cel_move_num = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / gameSystem.cel_move_cnt);
							if (cel_move_num < 0)
							{
								cel_move_num *= -1;
							}
							else if (cel_move_num == 0)
							{
								cel_move_num = 1;
							}
							idx = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / gameSystem.cel_move_cnt);
							if (idx < 0)
							{
								idx *= -1;
							}
							else if (idx == 0)
							{
								idx = 1;
							}
							val = cel_move_num + idx;
						}
						goout_f = 0;
						i = 0;
						// Per step, 1106 falls by the divisor, floored at 0; a 0 marks a pick (j)
						// and becomes -1. 1092 falls too, and at or below 0 encounter_init runs
						// and the loop stops. With divisor 4, 1106=6 and 1092=10, two steps leave
						// 0 and 2; the next call picks.
						while (i < val)
						{
							goout_f++;
							if (app.scr_hensu[1106] == 0)
							{
								j = 1;
							}
							if (app.scr_hensu[1106] >= 0)
							{
								if (app.scr_hensu[1106] == 0)
								{
									app.scr_hensu[1106] = -1;
								}
								else
								{
									app.scr_hensu[1106] -= (short)goout_div;
									if (app.scr_hensu[1106] < 0)
									{
										app.scr_hensu[1106] = 0;
									}
								}
							}
							app.scr_hensu[1092] -= (short)goout_div;
							if (app.scr_hensu[1092] <= 0)
							{
								this.encounter_init(app);
								break;
							}
							else
							{
								i++;
							}
						}
						// The group comes from the sea table when scr_flg[KEY_DIR_23] is 1 on maps
						// with scr_hensu[299] at most 2, otherwise from the cell's land group.
						// scr_hensu[317] stays -1 when neither applies.
						if (j != 0)
						{
							i = app.gchr_x[app.plyIdx] / app.map_cel_size;
							j = app.gchr_y[app.plyIdx] / app.map_cel_size;
							app.scr_hensu[317] = -1;
							if (app.scr_flg[KEY_DIR_23] == 1 && app.scr_hensu[299] <= 2)
							{
								app.scr_hensu[1107] = 0;
								val = this.sea_monster_group_get(app, i, j);
								// srnd modulo the group's length picks one entry uniformly by
								// index; a group of one always yields its only entry.
								dd = this.srnd(app) % this.map_monster_group_tbl[val].Length;
								app.scr_hensu[317] = this.map_monster_group_tbl[val][dd];
							}
							else if (this.monster_group_get(app, i, j) >= 0)
							{
								app.scr_hensu[1107] = 0;
								val = this.monster_group_get(app, i, j);
								dd = this.srnd(app) % this.map_monster_group_tbl[val].Length;
								app.scr_hensu[317] = this.map_monster_group_tbl[val][dd];
							}
							// By precedence this cancels the pick when 1094 is set and the level
							// check is at least 5, when the level check is at least 5 and anyone
							// equips 257, or whenever anyone equips 258.
							if (app.scr_hensu[1094] != 0 && this.monster_lv_chk_sub(app, this.monster_group_get(app, i, j)) >= 5 || (this.monster_lv_chk_sub(app, this.monster_group_get(app, i, j)) >= 5 && this.all_chr_soubi_chk(app, 257, 0) != 0 || this.all_chr_soubi_chk(app, 258, 0) != 0))
							{
								app.scr_hensu[317] = -1;
							}
							// A chosen group starts the effect and the sound, sets rval so the
							// timed counters below skip this call, and calls ply_next_pos_init.
							if (app.scr_hensu[317] >= 0)
							{
								this.efe_set(app, KEY_DIR_8, KEY_DIR_SC_UP, 0, 0, 0);
								app.map_effect_mode = 1;
								this.snd_req_sub(app, KEY_DIR_1, 1);
								rval = 1;
								this.ply_next_pos_init(app);
							}
						}
					}
				}
			}
		}
		if (app.scr_msg_wait == 0 && app.chr_mov_flg == 0)
		{
			// goout_f is the step count for this call. It is 1 when no counting happened, so these
			// timers tick even on calls where the player did not move.
			this.Update_Counter(app, 1097, goout_f);
			// The 1094 timer loses goout_f per call. At zero it reports through set_eat_data with
			// a variant chosen by encount_off_mode, then clears that mode and calls
			// encounter_init.
			if (app.scr_hensu[1094] > 0 && rval == 0)
			{
				app.scr_hensu[1094] -= (short)goout_f;
				if (app.scr_hensu[1094] <= 0)
				{
					if (app.encount_off_mode == 0)
					{
						this.set_eat_data(app, 0, KEY_DIR_19);
					}
					else
					{
						this.set_eat_data(app, 1, KEY_DIR_13);
					}
					app.scr_hensu[1094] = 0;
					app.encount_off_mode = 0;
					this.encounter_init(app);
				}
			}
			// Same countdown for 1096, with a single set_eat_data report and no reset of the
			// encounter counters.
			if (app.scr_hensu[1096] > 0 && rval == 0)
			{
				app.scr_hensu[1096] -= (short)goout_f;
				if (app.scr_hensu[1096] <= 0)
				{
					this.set_eat_data(app, 0, KEY_DIR_SHARP);
					app.scr_hensu[1096] = 0;
				}
			}
			i = 0;
			// Six party slots; scr_hensu[269+i] holds the member number, and a negative one is an
			// empty slot. The whole loop is skipped when scr_flg[KEY_DIR_23] is nonzero.
			while (i < 6)
			{
				int p_no = app.scr_hensu[269 + i];
				if (p_no >= 0 && app.scr_flg[KEY_DIR_23] == 0)
				{
					// With item 259 equipped, a two-short counter at 746+2p loses goout_f. At zero
					// or below it restarts at 1; otherwise a three-part total gains 1, capped at
					// 999999999.
					if (this.chr_soubi_chk(app, i, 259) != 0 && app.scr_hensu[738 + p_no] + 1 < 999)
					{
						this.sint_add(app, app.scr_hensu, 746 + (p_no << 1), -goout_f);
						if (this.sint_get(app, app.scr_hensu, 746 + (p_no << 1)) <= 0)
						{
							this.sint_set(app, app.scr_hensu, 746 + (p_no << 1), 1);
						}
						else
						{
							this.sint_add2(app, app.scr_hensu, 808 + p_no * 2, 808 + p_no * 2 + 1, 1147 + p_no, 1);
							if (this.sint_get2(app, app.scr_hensu, 808 + p_no * 2, 808 + p_no * 2 + 1, 1147 + p_no) > 999999999L)
							{
								this.sint_set2(app, app.scr_hensu, 808 + p_no * 2, 808 + p_no * 2 + 1, 1147 + p_no, 999999999L);
							}
						}
					}
					int hp;
					int mhp;
					int hp_mp;
					j = 0;
					// Each of the four equipment slots adds goout_f times its KEY_DIR_23 value,
					// clamped to the max from chr_para_get(p_no, 8) or floored at 1. For example,
					// 95 with max 100, value 3 and 2 steps gives 101, clamped to 100.
					while (j < 4)
					{
						hp_mp = this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, p_no, j), KEY_DIR_23);
						if (hp_mp != 0)
						{
							hp = this.sint_get2(app, app.scr_hensu, 394 + p_no, 1115 + p_no);
							mhp = this.chr_para_get(app, p_no, 8);
							if (hp < mhp && hp_mp > 0)
							{
								hp += goout_f * hp_mp;
								if (hp > mhp)
								{
									hp = mhp;
								}
							}
							else if (hp > 1 && hp_mp < 0)
							{
								hp += goout_f * hp_mp;
								if (hp < 1)
								{
									hp = 1;
								}
							}
							this.sint_set2(app, app.scr_hensu, 394 + p_no, 1115 + p_no, hp);
						}
						j++;
					}
					j = 0;
					// Same per-slot change for scr_hensu[410+p], with a max that sums three
					// entries and a floor of 0 instead of 1.
					while (j < 4)
					{
						hp_mp = this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, p_no, j), KEY_DIR_24);
						if (hp_mp != 0)
						{
							hp = app.scr_hensu[410 + p_no];
							mhp = app.scr_hensu[418 + p_no] + app.scr_hensu[554 + p_no] + app.scr_hensu[730 + p_no];
							if (hp < mhp && hp_mp > 0)
							{
								hp += goout_f * hp_mp;
								if (hp > mhp)
								{
									hp = mhp;
								}
							}
							else if (hp > 0 && hp_mp < 0)
							{
								hp += goout_f * hp_mp;
								if (hp < 0)
								{
									hp = 0;
								}
							}
							app.scr_hensu[410 + p_no] = (short)hp;
						}
						j++;
					}
				}
				i++;
			}
		}
	}

	/// <summary>
	/// Stores idx and, on a real change to an index above 2, arms phase 1 with the text at x 79
	/// sliding toward 480. A pending map_name_cancel swallows exactly one change: it stops the
	/// banner and is then cleared.
	/// </summary>
	private void map_name_chk(GameLib app, int idx)
	{
		if (app.map_name_idx != idx && app.map_name_cancel == 0)
		{
			app.map_name_idx = idx;
			if (idx > 2)
			{
				app.map_name_pos_x = 480;
				app.map_name_pos_x2 = 0;
				app.map_disp_col = 0;
				app.map_disp_col_time = 0;
				app.map_name_x = 79;
				app.map_name_y = 226;
				app.map_name_pha = 1;
				app.map_name_cnt = KEY_DIR_SHARP;
				app.map_name_alpha = 0;
			}
			else
			{
				app.map_name_pha = 0;
			}
		}
		else
		{
			app.map_name_pha = 0;
			app.map_name_idx = idx;
			app.map_name_cancel = 0;
		}
	}

	private void map_name_ctrl(GameLib app)
	{
		// Does nothing unless a banner is active and eveChrCnt is positive. scr_flg[71] delays the
		// start by that many calls.
		if (app.map_name_pha != 0 && app.eveChrCnt > 0)
		{
			if (app.scr_flg[71] > 0)
			{
				app.scr_flg[71]--;
				return;
			}
			if (app.map_name_pha == 1)
			{
				// Phase 1 slides x by KEY_DIR_16 per frame, clamped at the target, and raises
				// alpha by 10, so it is full after 10 frames. Once cnt drops below KEY_DIR_20 it
				// snaps to the target, pure white, time 14 and alpha 100.
				if (app.map_name_cnt < KEY_DIR_20)
				{
					app.map_name_x = app.map_name_pos_x;
					app.map_name_pha = 2;
					app.map_disp_col = 16777215;
					app.map_disp_col_time = 14;
					app.map_name_alpha = 100;
				}
				else
				{
					app.map_name_x += KEY_DIR_16;
					if (app.map_name_x > app.map_name_pos_x)
					{
						app.map_name_x = app.map_name_pos_x;
					}
					app.map_name_cnt--;
					// A grey level of KEY_DIR_4 times the frame count, packed into all three
					// colour bytes.
					int a = KEY_DIR_4 * app.map_disp_col_time;
					int r = a;
					int g = a;
					int b = a;
					app.map_disp_col = b << KEY_DIR_2 | g << 8 | r;
					app.map_disp_col_time++;
					app.map_name_alpha += 10;
					if (app.map_name_alpha > 100)
					{
						app.map_name_alpha = 100;
					}
				}
			}
			else if (app.map_name_pha == 2)
			{
				// Phase 2 holds the banner until cnt falls below 14.
				if (app.map_name_cnt < 14)
				{
					app.map_name_pha = 3;
				}
				else
				{
					app.map_name_cnt--;
				}
			}
			else if (app.map_name_pha == 3)
			{
				// Phase 3 reverses the slide and the grey ramp and fades alpha by 10 per frame
				// once cnt is below 10. The banner ends when cnt goes negative.
				if (app.map_name_cnt < 0)
				{
					app.map_name_pha = 0;
					app.map_disp_col = 0;
				}
				else
				{
					app.map_name_x -= KEY_DIR_16;
					app.map_name_cnt--;
					int a2 = KEY_DIR_4 * app.map_disp_col_time;
					int r2 = a2;
					int g2 = a2;
					int b2 = a2;
					app.map_disp_col = b2 << KEY_DIR_2 | g2 << 8 | r2;
					app.map_disp_col_time--;
					if (app.map_name_cnt < 10)
					{
						app.map_name_alpha -= 10;
						if (app.map_name_alpha < 0)
						{
							app.map_name_alpha = 0;
						}
					}
				}
			}
			// Each frame the banner is still active it is drawn and map_rewrite_flg is set.
			if (app.map_name_pha != 0)
			{
				this.map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y);
				app.map_rewrite_flg = 1;
			}
		}
	}

	/// <summary>
	/// Draws two white and two black 2-pixel bars, each split into halves of x &gt;&gt; 1 to either
	/// side of 480. Their alpha is 255 * map_name_alpha / 100, so 50 gives 127.
	/// </summary>
	private void map_name_draw(GameLib app, int idx, int x, int x2, int y)
	{
		this.__setColor(app, 16777215);
		this.fillRectRGB(480 - (x >> 1), y, x >> 1, 2, 16777215 | (255 * app.map_name_alpha / 100 & 255) << KEY_DIR_10, 0, 1);
		this.fillRectRGB(480, y, x >> 1, 2, 16777215 | (255 * app.map_name_alpha / 100 & 255) << KEY_DIR_10, 0, 1);
		this.fillRectRGB(480 - (x >> 1), y + KEY_DIR_18 + 4, x >> 1, 2, 16777215 | (255 * app.map_name_alpha / 100 & 255) << KEY_DIR_10, 0, 1);
		this.fillRectRGB(480, y + KEY_DIR_18 + 4, x >> 1, 2, 16777215 | (255 * app.map_name_alpha / 100 & 255) << KEY_DIR_10, 0, 1);
		this.__setColor(app, 0);
		this.fillRectRGB(480 - (x >> 1), y + 2, x >> 1, 2, 0 | (255 * app.map_name_alpha / 100 & 255) << KEY_DIR_10, 0, 1);
		this.fillRectRGB(480, y + 2, x >> 1, 2, 0 | (255 * app.map_name_alpha / 100 & 255) << KEY_DIR_10, 0, 1);
		this.fillRectRGB(480 - (x >> 1), y + KEY_DIR_18 + 2 + 4, x >> 1, 2, 0 | (255 * app.map_name_alpha / 100 & 255) << KEY_DIR_10, 0, 1);
		this.fillRectRGB(480, y + KEY_DIR_18 + 2 + 4, x >> 1, 2, 0 | (255 * app.map_name_alpha / 100 & 255) << KEY_DIR_10, 0, 1);
		// Text is drawn only while cnt is at least 1.
		if (app.map_name_cnt >= 1)
		{
			string str;
			if (gameSystem.japan)
			{
				str = gameSystem.map_str[idx];
			}
			else
			{
				str = gameSystem.e_map_str[idx];
			}
			// Indexes from KEY_DIR_20 upward add scr_hensu[89] + 1 as a floor. Otherwise a
			// non-negative map_name_floor_flg looks up the player's area in map_floor_tbl:
			// negative values read as underground floors and 99 as the top floor.
			if (idx >= KEY_DIR_20 || app.map_name_floor_flg >= 0)
			{
				if (idx >= KEY_DIR_20)
				{
					if (gameSystem.japan)
					{
						str = $"{gameSystem.map_str[idx]}{this.get_str_large_num(app, app.scr_hensu[89] + 1, 1)}階層";
					}
					else
					{
						str = $"{gameSystem.e_map_str[idx]}: floor {this.get_str_large_num(app, app.scr_hensu[89] + 1, 1)}";
					}
				}
				else
				{
					int val = this.map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
					// An area index beyond that row leaves the plain name.
					if (val < this.map_floor_tbl[app.map_name_floor_flg].Length)
					{
						if (this.map_floor_tbl[app.map_name_floor_flg][val] < 0)
						{
							if (gameSystem.japan)
							{
								str = $"{gameSystem.map_str[idx]}地下{this.get_str_large_num(app, this.map_floor_tbl[app.map_name_floor_flg][val] * -1, 1)}階";
							}
							else
							{
								str = $"{gameSystem.e_map_str[idx]}: underground floor {this.get_str_large_num(app, this.map_floor_tbl[app.map_name_floor_flg][val] * -1, 1)}";
							}
						}
						else if (gameSystem.japan)
						{
							if (this.map_floor_tbl[app.map_name_floor_flg][val] == 99)
							{
								str = gameSystem.map_str[idx] + "最上階";
							}
							else
							{
								str = $"{gameSystem.map_str[idx]}{this.get_str_large_num(app, this.map_floor_tbl[app.map_name_floor_flg][val], 1)}階";
							}
						}
						else if (this.map_floor_tbl[app.map_name_floor_flg][val] == 99)
						{
							str = gameSystem.e_map_str[idx] + ": highest floor";
						}
						else
						{
							str = $"{gameSystem.e_map_str[idx]}: floor {this.get_str_large_num(app, this.map_floor_tbl[app.map_name_floor_flg][val], 1)}";
						}
					}
				}
			}
			this.__setColor(app, app.map_disp_col);
			this.setHutiColor(app, 0);
			// A colour time of 14 or more is replaced before it scales the positions below.
			if (app.map_disp_col_time >= 14)
			{
				app.map_disp_col_time = KEY_DIR_SC_DN;
			}
			if (gameSystem.japan)
			{
				int j = str.Length;
				int i = 0;
				// Characters are placed in pairs from both ends, at spacing KEY_DIR_10 centred by
				// (j-1)*KEY_DIR_SC_UP, scaled by time/14. At 14 the spacing is full; at 0 every
				// character lands on 480. An odd middle character sits at 480.
				while (i < j >> 1)
				{
					string ch = str.Substring(i, 1);
					this.drawString_sub(app, ch, 480 + (i * KEY_DIR_10 - (j - 1) * KEY_DIR_SC_UP) * app.map_disp_col_time / 14, 230, 5);
					ch = str.Substring(j - i - 1, 1);
					this.drawString_sub(app, ch, 480 + ((j - i - 1) * KEY_DIR_10 - (j - 1) * KEY_DIR_SC_UP) * app.map_disp_col_time / 14, 230, 5);
					i++;
				}
				if ((j & 1) != 0)
				{
					string ch = str.Substring(j >> 1, 1);
					this.drawString_sub(app, ch, 480, 230, 5);
				}
			}
			else
			{
				this.setFont(0, KEY_DIR_14);
				int j = str.Length;
				int i = 0;
				while (i < j >> 1)
				{
					string ch = str.Substring(i, 1);
					this.drawString_sub(app, ch, 480 + (i * KEY_DIR_10 - (j - 1) * KEY_DIR_SC_UP) * app.map_disp_col_time / 14, 232, 5);
					ch = str.Substring(j - i - 1, 1);
					this.drawString_sub(app, ch, 480 + ((j - i - 1) * KEY_DIR_10 - (j - 1) * KEY_DIR_SC_UP) * app.map_disp_col_time / 14, 232, 5);
					i++;
				}
				if ((j & 1) != 0)
				{
					string ch = str.Substring(j >> 1, 1);
					this.drawString_sub(app, ch, 480, 232, 5);
				}
			}
		}
		// Restores the font size on every path, including the English one that changed it.
		this.setFont(0, KEY_DIR_18);
	}

	/// <summary>
	/// Releases image slots 0, KEY_DIR_SC_UP, KEY_DIR_SC_DN and 14, which map_chr_img_set loads,
	/// plus KEY_DIR_1 and KEY_DIR_2.
	/// </summary>
	private void map_chr_img_free(GameLib app)
	{
		this.image_delete(app, 0);
		this.image_delete(app, KEY_DIR_SC_UP);
		this.image_delete(app, KEY_DIR_SC_DN);
		this.image_delete(app, 14);
		this.image_delete(app, KEY_DIR_1);
		this.image_delete(app, KEY_DIR_2);
	}

	/// <summary>
	/// Does the same per-map monster loading as map_chr_img_set without loading the three base
	/// sheets, and ignores a map_num beyond map_mon_png_tbl.
	/// </summary>
	private void map_chr_img_set2(GameLib app, int map_num)
	{
		int i;
		int j;
		int pal_add;
		int fn;
		i = 0;
		while (i < 6)
		{
			app.map_mon_put_dat[i][0] = 9999;
			i++;
		}
		i = 0;
		while (i < 3)
		{
			app.map_mon_use_img[i] = 9999;
			i++;
		}
		i = 0;
		// Reads up to six triples until the -1 terminator; a row ending there early leaves the
		// remaining put entries at 9999 (unused).
		while (i / 3 < 6 && map_num < this.map_mon_png_tbl.Length && this.map_mon_png_tbl[map_num][i] != -1)
		{
			fn = 9999 + this.map_mon_png_tbl[map_num][i];
			pal_add = this.map_mon_png_tbl[map_num][i + 2];
			int fg;
			// Slot key is image | (palette + 1) << 8, with 0 for the default palette. Image 5 with
			// palette 2 gives 5 | 3 << 8 = 773.
			if (pal_add == KEY_ALL_WORK_IDX)
			{
				fg = 0;
			}
			else
			{
				fg = pal_add + 1;
			}
			j = 0;
			while (j < 3)
			{
				// The first slot that is empty or already holds the same key is reused. When all
				// three hold other keys, loading stops.
				if (app.map_mon_use_img[j] == 9999 || app.map_mon_use_img[j] == (this.map_mon_png_tbl[map_num][i] | fg << 8))
				{
					break;
				}
				j++;
			}
			if (j < 3)
			{
				// Images below KEY_DIR_6 offset by palette * KEY_DIR_2, the next range asks
				// bos_pal_num_get, and -1 or a higher image falls back to the default palette.
				if (pal_add != KEY_ALL_WORK_IDX)
				{
					if (this.map_mon_png_tbl[map_num][i] < KEY_DIR_6)
					{
						pal_add = 0 + (fn - 9999) + pal_add * KEY_DIR_2;
					}
					else if (this.map_mon_png_tbl[map_num][i] < KEY_DIR_15)
					{
						pal_add = this.bos_pal_num_get(app, this.map_mon_png_tbl[map_num][i] - KEY_DIR_6, pal_add);
						if (pal_add == -1)
						{
							pal_add = KEY_ALL_WORK_IDX;
						}
					}
					else
					{
						pal_add = KEY_ALL_WORK_IDX;
					}
				}
				// A sheet loads into slot 14+j only the first time its key appears, so repeated
				// triples share it.
				if (app.map_mon_use_img[j] == 9999)
				{
					this.image_ptn_set_name(app, "set", 14 + j, null, -1, fn, pal_add);
					app.map_mon_use_img[j] = (short)(this.map_mon_png_tbl[map_num][i] | fg << 8);
				}
				// Each put entry records the image slot and the triple's put value; the pattern
				// table covers the whole image from get_mon_image_size.
				app.map_mon_put_dat[i / 3][0] = (short)(14 + j);
				app.map_mon_put_dat[i / 3][1] = this.map_mon_png_tbl[map_num][i + 1];
				app.map_mon_pat_tbl[j][0] = 0;
				app.map_mon_pat_tbl[j][1] = 0;
				app.map_mon_pat_tbl[j][2] = (short)this.get_mon_image_size(fn - 9999, 0);
				app.map_mon_pat_tbl[j][3] = (short)this.get_mon_image_size(fn - 9999, 1);
				app.map_mon_pat_tbl[j][4] = 0;
				app.map_mon_pat_tbl[j][5] = 0;
				i += 3;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Loads the three base sheets into slots 0, KEY_DIR_SC_UP and KEY_DIR_SC_DN, then fills
	/// monster slots 14 to 16 as map_chr_img_set2 does, but with no bound check on map_num.
	/// </summary>
	private void map_chr_img_set(GameLib app, int map_num)
	{
		this.image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);
		this.image_ptn_set_name_png(app, "set1", KEY_DIR_SC_UP, null, -1, KEY_DIR_6, KEY_ALL_WORK_IDX);
		this.image_ptn_set_name_png(app, "set", KEY_DIR_SC_DN, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX);
		int i = 0;
		while (i < 6)
		{
			app.map_mon_put_dat[i][0] = 9999;
			i++;
		}
		i = 0;
		while (i < 3)
		{
			app.map_mon_use_img[i] = 9999;
			i++;
		}
		i = 0;
		while (i / 3 < 6 && this.map_mon_png_tbl[map_num][i] != -1)
		{
			int fn = 9999 + this.map_mon_png_tbl[map_num][i];
			int pal_add = this.map_mon_png_tbl[map_num][i + 2];
			int fg;
			if (pal_add == KEY_ALL_WORK_IDX)
			{
				fg = 0;
			}
			else
			{
				fg = pal_add + 1;
			}
			int j = 0;
			while (j < 3)
			{
				if (app.map_mon_use_img[j] == 9999 || app.map_mon_use_img[j] == (this.map_mon_png_tbl[map_num][i] | fg << 8))
				{
					break;
				}
				j++;
			}
			if (j < 3)
			{
				if (pal_add != KEY_ALL_WORK_IDX)
				{
					if (this.map_mon_png_tbl[map_num][i] < KEY_DIR_6)
					{
						pal_add = 0 + (fn - 9999) + pal_add * KEY_DIR_2;
					}
					else if (this.map_mon_png_tbl[map_num][i] < KEY_DIR_15)
					{
						pal_add = this.bos_pal_num_get(app, this.map_mon_png_tbl[map_num][i] - KEY_DIR_6, pal_add);
						if (pal_add == -1)
						{
							pal_add = KEY_ALL_WORK_IDX;
						}
					}
					else
					{
						pal_add = KEY_ALL_WORK_IDX;
					}
				}
				if (app.map_mon_use_img[j] == 9999)
				{
					this.image_ptn_set_name(app, "set", 14 + j, null, -1, fn, pal_add);
					app.map_mon_use_img[j] = (short)(this.map_mon_png_tbl[map_num][i] | fg << 8);
				}
				app.map_mon_put_dat[i / 3][0] = (short)(14 + j);
				app.map_mon_put_dat[i / 3][1] = this.map_mon_png_tbl[map_num][i + 1];
				app.map_mon_pat_tbl[j][0] = 0;
				app.map_mon_pat_tbl[j][1] = 0;
				app.map_mon_pat_tbl[j][2] = (short)this.get_mon_image_size(fn - 9999, 0);
				app.map_mon_pat_tbl[j][3] = (short)this.get_mon_image_size(fn - 9999, 1);
				app.map_mon_pat_tbl[j][4] = 0;
				app.map_mon_pat_tbl[j][5] = 0;
				i += 3;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Rebuilds the list from scratch: owned entries below 295 whose item_dat_tbl flags match mask
	/// 176, then set 600-range flags stored as 295 + index.
	/// </summary>
	private void have_item_list_init(GameLib app)
	{
		app.scr_hensu[1157] = 0;
		int idx = 0;
		for (int i = 0; i < 295; i++)
		{
			if (app.scr_flg[660 + i] != 0 && (this.item_dat_tbl[i][0] & 176) != 0)
			{
				app.scr_hensu[1158 + idx] = (short)i;
				app.scr_hensu[1157] += 1;
				idx++;
			}
		}
		for (int j = 0; j < KEY_DIR_17; j++)
		{
			if (app.scr_flg[600 + j] != 0)
			{
				app.scr_hensu[1158 + idx] = (short)(j + 295);
				app.scr_hensu[1157] += 1;
				idx++;
			}
		}
	}

	/// <summary>
	/// Linear search over the current count; returns 1 on the first match and 0 otherwise,
	/// including when the list is empty.
	/// </summary>
	private int have_item_list_chk(GameLib app, int item_no)
	{
		int ret = 0;
		for (int i = 0; i < app.scr_hensu[1157]; i++)
		{
			if (app.scr_hensu[1158 + i] == item_no)
			{
				ret = 1;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Appends without checking for duplicates; at 450 entries further adds are dropped.
	/// </summary>
	private void have_item_list_add(GameLib app, int item_no)
	{
		if (app.scr_hensu[1157] < 450)
		{
			int idx = app.scr_hensu[1157];
			app.scr_hensu[1158 + idx] = (short)item_no;
			app.scr_hensu[1157]++;
		}
	}

	private void have_item_list_reset(GameLib app)
	{
		// The buffer matches the current count, so compacting can only shrink the list.
		short[] work = new short[app.scr_hensu[1157]];
		int max = 0;
		int i = 0;
		while (i < app.scr_hensu[1157])
		{
			int ff;
			// Entries below 295 read their count from 660 upward. All others are read as +295
			// entries from 600. Order is kept while unowned entries are dropped.
			if (app.scr_hensu[1158 + i] < 295)
			{
				ff = app.scr_flg[660 + app.scr_hensu[1158 + i]];
			}
			else
			{
				ff = app.scr_flg[600 + (app.scr_hensu[1158 + i] - 295)];
			}
			if (ff > 0)
			{
				work[max] = app.scr_hensu[1158 + i];
				max++;
			}
			i++;
		}
		i = 0;
		while (i < max)
		{
			app.scr_hensu[1158 + i] = work[i];
			i++;
		}
		app.scr_hensu[1157] = (short)max;
	}

	/// <summary>
	/// Fills have_item_list for one group. Group 0 takes 0 to 114, group 3 takes 245 to 294, group
	/// 5 takes the 600-range flags as 295 + index, and any other group takes the range
	/// item_base_tbl[grp] to item_base_tbl[grp+1].
	/// </summary>
	private void item_list_make(GameLib app, int item_grp)
	{
		app.have_item_list_max = 0;
		int i;
		if (item_grp == 0)
		{
			i = 0;
			while (i < 115)
			{
				if (app.scr_flg[660 + i] > 0)
				{
					app.have_item_list[app.have_item_list_max] = (short)i;
					app.have_item_list_max++;
				}
				i++;
			}
		}
		else if (item_grp == 5)
		{
			i = 0;
			while (i < KEY_DIR_17)
			{
				if (app.scr_flg[600 + i] != 0)
				{
					app.have_item_list[app.have_item_list_max] = (short)(i + 295);
					app.have_item_list_max++;
				}
				i++;
			}
		}
		else if (item_grp == 3)
		{
			i = 245;
			while (i < 295)
			{
				if (app.scr_flg[660 + i] > 0)
				{
					app.have_item_list[app.have_item_list_max] = (short)i;
					app.have_item_list_max++;
				}
				i++;
			}
		}
		else if (item_grp == 1)
		{
			// Weapons list slot indexes into shop_item_list: those whose KEY_DIR_1 parameter is 0
			// come first and are sorted by wep_sort_list, then the rest are appended unsorted. An
			// entry of -1 marks an empty slot.
			i = 0;
			while (i < this.get_now_wep_have_max(app))
			{
				if (app.scr_hensu[1700 + i] != -1 && this.get_wep_param(app, (short)(app.scr_hensu[1700 + i] >> 8 & 255), KEY_DIR_1) == 0)
				{
					app.shop_item_list[app.have_item_list_max] = (short)i;
					app.have_item_list_max++;
				}
				i++;
			}
			this.wep_sort_list(app, app.shop_item_list, 0, app.have_item_list_max);
			i = 0;
			while (i < this.get_now_wep_have_max(app))
			{
				if (app.scr_hensu[1700 + i] != -1 && this.get_wep_param(app, (short)(app.scr_hensu[1700 + i] >> 8 & 255), KEY_DIR_1) != 0)
				{
					app.shop_item_list[app.have_item_list_max] = (short)i;
					app.have_item_list_max++;
				}
				i++;
			}
			i = 0;
			while (i < app.have_item_list_max)
			{
				// The high byte of a slot is the kind used for parameters; the low byte plus 115
				// is the listed number. A slot of 786 gives kind 3 and number 18 + 115 = 133.
				app.have_item_list[i] = (short)((short)(app.scr_hensu[1700 + app.shop_item_list[i]] & 255) + 115);
				app.shop_price_list[i] = 0;
				i++;
			}
		}
		else
		{
			int fr = this.item_base_tbl[item_grp];
			int to = this.item_base_tbl[item_grp + 1];
			i = fr;
			while (i < to)
			{
				if (app.scr_flg[660 + i] != 0)
				{
					app.have_item_list[app.have_item_list_max] = (short)i;
					app.have_item_list_max++;
				}
				i++;
			}
		}
		// Marks each entry with 1 when weapon parameter 14 is 0, or, for other groups, when its
		// bit read by byte_bit_get from scr_flg at 1272 is clear.
		if (item_grp == 1)
		{
			i = 0;
			while (i < app.have_item_list_max)
			{
				app.shop_buy_num_list[i] = 0;
				short rn = (short)(app.scr_hensu[1700 + app.shop_item_list[i]] >> 8 & 255);
				if (this.get_wep_param(app, rn, 14) == 0)
				{
					app.shop_buy_num_list[i] = 1;
				}
				i++;
			}
		}
		else
		{
			i = 0;
			while (i < app.have_item_list_max)
			{
				app.shop_buy_num_list[i] = 0;
				if (this.byte_bit_get(app, app.scr_flg, 1272, 58, app.have_item_list[i]) == 0)
				{
					app.shop_buy_num_list[i] = 1;
				}
				i++;
			}
		}
	}
}
