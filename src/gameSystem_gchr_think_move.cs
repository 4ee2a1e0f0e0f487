public partial class gameSystem
{
	/// <summary>
	/// Jump speed rows, picked by the tens digit of gchr_old_z: column 0 is the upward speed a hop
	/// starts with, and column 1 is subtracted from that speed on each jump step until gchr_z falls
	/// back to 0.
	/// </summary>
	public int[][] pyon_spd_tbl;
	/// <summary>
	/// Runs one update of character num. It first advances anything still in progress: the step
	/// toward the target, pulse, turning, spin, hop, height change and fades. Once the character is
	/// idle, it reads the next waypoint of its movement entry. It returns the gchr_move_add result
	/// (2 arrived, 255 still stepping), 0 when nothing was stepped, or 2 when a finished push
	/// starts an event.
	/// </summary>
	private int gchr_think(gameSystem.GameLib app, int num, int flg)
	{
		int step, apply;
		int ready = 1;
		// -1 means the character has no movement entry, so every waypoint, fade and floor step
		// below is skipped.
		int moveIdx = move_chr_chk(app, num);
		// The previous position is saved before any step this call, so code that compares old and
		// new positions sees the whole move made here.
		app.gchr_bef_x[num] = app.gchr_x[num];
		app.gchr_bef_y[num] = app.gchr_y[num];
		int result = 0;

		// Any unfinished work keeps the character busy (ready = 0). That work is a target not yet
		// reached, a hop, a pulse, a turn, a spin, a running fade or a height change. The next
		// waypoint is only read after all of it has settled.
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] || app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0 || move_char_exec_chk(app, moveIdx, num) != 0 || app.gchr_add_z[num] != 0)
		{
			ready = 0;
			result = gchr_move_add(app, num);
			app.gchr_stp_cnt[num] = 0;
			if (num == app.plyIdx && result != 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.sys_save[KEY_DIR_ANA_ALL2] != 0 && app.sys_save[KEY_DIR_14] > 1 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				app.jidou_muki = -1;
			}
			// A pushed character has reached the cell it was pushed to. Setting ready lets the
			// push-completion event check below run in this same call.
			if (app.pshChr == num && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num])
			{
				if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
				{
					sai_change_set(app, num);
				}
				sp_chr_hensu_set(app, num);
				ready = 1;
			}
			// gchr_add_pru flips between 3 and 0 on each call, and the count drops only on calls
			// where it is 0. With count 2 and pru 3, the calls give pru 0, then 3 (count 1), then
			// 0, then 0 (count 0), and the pulse ends.
			if (app.gchr_add_pru_cnt[num] != 0)
			{
				if (app.gchr_add_pru[num] == 0)
				{
					app.gchr_add_pru_cnt[num]--;
					if (app.gchr_add_pru_cnt[num] == 0)
					{
						app.gchr_add_pru[num] = 0;
					}
					else
					{
						app.gchr_add_pru[num] = 3;
					}
				}
				else
				{
					app.gchr_add_pru[num] = 0;
				}
			}
			// gchr_rot_add 1 turns counter-clockwise (-1) and any other nonzero value turns
			// clockwise. Facing wraps to 0–3 through the mask. The turn stops once facing matches
			// gchr_rot_muki.
			if (app.gchr_rot_add[num] != 0)
			{
				step = 1;
				if (app.gchr_rot_add[num] == 1)
				{
					step = -1;
				}
				apply = 0;
				// With a frame count set, the facing only changes when the counter reaches it. For
				// frame 3 the counter runs 1 (skip), 2 (skip), 3 (turn and reset), so it makes one
				// quarter turn every third call.
				if (app.gchr_rot_add_frame[num] != 0)
				{
					apply = 1;
					app.gchr_rot_add_frame_add[num]++;
					if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
					{
						apply = 0;
						app.gchr_rot_add_frame_add[num] = 0;
					}
				}
				if (apply == 0)
				{
					app.gchr_muki[num] += (sbyte)step;
				}
				app.gchr_muki[num] &= 3;
				if (app.gchr_talk_flg[num] != -1)
				{
					app.gchr_talk_flg[num] = app.gchr_muki[num];
				}
				if (app.gchr_muki[num] == app.gchr_rot_muki[num])
				{
					app.gchr_rot_add[num] = 0;
					app.gchr_rot_add_frame[num] = 0;
				}
			}
			// A spin steps gchr_ang by one quarter each call, clockwise for ang_idx 1 and the
			// other way for 2. Each return to 0 uses up one of gchr_ang_cnt full turns.
			if (app.gchr_ang_idx[num] != 0)
			{
				step = 1;
				if (app.gchr_ang_idx[num] != 1)
				{
					step = -1;
				}
				app.gchr_ang[num] += (sbyte)step;
				app.gchr_ang[num] &= 3;
				if (app.gchr_ang[num] == 0)
				{
					app.gchr_ang_cnt[num]--;
					if (app.gchr_ang_cnt[num] <= 0)
					{
						app.gchr_ang_idx[num] = 0;
					}
				}
			}
			// Runs after the turning and spinning, so a fade that ends this call no longer counts
			// as busy in the readiness check below.
			move_char_exec(app, moveIdx, num);
			if (app.gchr_old_z[num] != 0)
			{
				// gchr_old_z packs the hop as level*10 + count. For 23, level 2 picks the
				// pyon_spd_tbl row and the character makes 3 bounces, with each landing storing
				// 22, then 21, then 0.
				int jumpLevel = app.gchr_old_z[num] / 10;
				int jumpCount = app.gchr_old_z[num] % 10;
				apply = 0;
				// The physics runs only on calls where the frame counter is at 0, and the counter
				// wraps at gchr_rot_add_frame. A frame value of 1 updates every call, while larger
				// values slow the hop down.
				if (app.gchr_rot_add_frame_add[num] == 0)
				{
					apply = 1;
				}
				app.gchr_rot_add_frame_add[num]++;
				if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
				{
					app.gchr_rot_add_frame_add[num] = 0;
				}
				if (apply != 0)
				{
					// gchr_bef_z, if nonzero, spins the character during the hop in the same way
					// as gchr_rot_add: 1 turns by -1 and other values by +1.
					if (app.gchr_bef_z[num] != 0)
					{
						step = 1;
						if (app.gchr_bef_z[num] == 1)
						{
							step = -1;
						}
						app.gchr_muki[num] += (sbyte)step;
						app.gchr_muki[num] &= 3;
					}
					// The speed is reduced first and then added, so the height rises, peaks and
					// falls. Landing clamps it to 0, and the next bounce restarts from the saved
					// gchr_make_z speed.
					app.gchr_object_z[num] -= pyon_spd_tbl[jumpLevel][1];
					app.gchr_z[num] += app.gchr_object_z[num];
					if (app.gchr_z[num] <= 0)
					{
						app.gchr_z[num] = 0;
						jumpCount--;
						if (jumpCount > 0)
						{
							app.gchr_object_z[num] = app.gchr_make_z[num];
						}
						else
						{
							jumpLevel = jumpCount = 0;
							app.gchr_rot_add_frame_add[num] = 0;
						}
						app.gchr_old_z[num] = jumpLevel * 10 + jumpCount;
					}
				}
			}
			else if (app.gchr_add_z[num] != 0)
			{
				// This moves the height by gchr_add_zspd per call until gchr_add_z is used up,
				// with the last step cut short. For add_z 10 and speed 4, the calls add 4, 4 and
				// then 2, and add_z ends at 0.
				step = app.gchr_add_z[num] - app.gchr_add_zspd[num];
				apply = app.gchr_add_zspd[num];
				if (apply > 0 && step < 0)
				{
					apply = app.gchr_add_z[num];
					step = 0;
				}
				else if (apply < 0 && step > 0)
				{
					apply = app.gchr_add_z[num];
					step = 0;
				}
				app.gchr_z[num] += apply;
				app.gchr_add_z[num] = step;
			}
			else if (moveIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0 && app.gchr_ang_idx[num] == 0)
			{
				// When a floor entry with a nonzero mov_yuka_x or mov_yuka_y is found, the current
				// waypoint slot is overwritten with the character's target. This keeps the
				// waypoint in step with that entry.
				int floorIdx = mov_yuka_ctrl_idx_get(app, num);
				if (floorIdx != -1)
				{
					if (app.mov_yuka_x[floorIdx] != 0 || app.mov_yuka_y[floorIdx] != 0)
					{
						app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_x[num];
						app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_y[num];
					}
				}
				if (move_char_exec_chk(app, moveIdx, num) == 0)
				{
					ready = 1;
				}
			}
			// The encounter check runs only for the player, only once the target cell is reached,
			// and only when mov_yuka_chk reports 0.
			if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
			{
				encounter_chk(app);
			}
		}

		// Bit 2 of gchr_flg blocks all idle-time processing: automatic stepping, push events and
		// waypoints.
		if (ready != 0 && (app.gchr_flg[num] & 2) == 0)
		{
			// Move types from 10 up to KEY_DIR_SC_DN step 60 units in gchr_move_muki each time the
			// character is idle.
			if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= KEY_DIR_SC_DN)
			{
				gctrl_gchr_move(app, num, app.gchr_move_muki[num], 60, 1, app.gchr_spd[num], 60);
			}
			// The push is done. pshChr is cleared, and a facing of 1 is reset to 0. An event at
			// the destination is then looked up, and the push details are stored in scr_hensu
			// before the event is tried.
			if (app.pshChr == num)
			{
				if (app.gchr_muki[num] == 1)
				{
					app.gchr_muki[num] = 0;
				}
				app.pshChr = -1;
				int eventIdx = chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
				if (eventIdx != -1)
				{
					app.scr_flg[10] = 2;
					if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
					{
						// gchr_spc 5 and 6 store 5 plus the image number's offset from KEY_DIR_29,
						// while other pushed characters store 3.
						int typeOffset = app.gchr_image_num[num] - KEY_DIR_29;
						app.scr_hensu[KEY_DIR_SC_DN] = (short)(5 + typeOffset);
					}
					else
					{
						app.scr_hensu[KEY_DIR_SC_DN] = 3;
					}
					app.scr_hensu[11] = (short)num;
					if (Scr_event_go_chk(app, (short)eventIdx))
					{
						// Returning here skips the waypoint processing, so the character keeps its
						// current waypoint until a later call.
						return 2;
					}
				}
			}
			app.gchr_flg[num] &= ~512;
			if (moveIdx != -1 && mov_yuka_chk(app, num) == 0)
			{
				// A waypoint's wait is spent one call at a time before the next waypoint is read.
				if (app.move_wait_time[moveIdx] > 0)
				{
					app.move_wait_time[moveIdx]--;
				}
				else if (app.move_pos_idx[moveIdx] < app.move_pos_cnt[moveIdx])
				{
					// The waypoint sets the new target. The move itself happens through
					// gchr_move_add on later calls, unless move_jmp places the character there at
					// once.
					int pos = app.move_pos_idx[moveIdx];
					int changed = 0;
					app.gchr_object_x[num] = app.move_pos_x[moveIdx][pos];
					app.gchr_object_y[num] = app.move_pos_y[moveIdx][pos];
					if (num == app.plyIdx)
					{
						app.ply_old_x = app.gchr_object_x[num];
						app.ply_old_y = app.gchr_object_y[num];
					}
					if (app.move_jmp[moveIdx][pos] != 0)
					{
						app.gchr_x[num] = app.move_pos_x[moveIdx][pos];
						app.gchr_y[num] = app.move_pos_y[moveIdx][pos];
						gctrl_play_pos_set(app, num);
						if (num == app.plyIdx && app.scr_hensu[261] == 0)
						{
							app.q_save_flg = true;
						}
						int viewIdx = v2_chr_view_chk(app, num);
						if (viewIdx != -1)
						{
							// If a jump lands outside the view bounds found by v2_chr_view_chk,
							// scr_flg[KEY_DIR_SC_DN] is cleared before the view is changed.
							if (app.v2_scr_min_x[viewIdx] > app.gchr_x[num] || app.v2_scr_max_x[viewIdx] < app.gchr_x[num] || app.v2_scr_min_y[viewIdx] > app.gchr_y[num] || app.v2_scr_max_y[viewIdx] < app.gchr_y[num])
							{
								app.scr_flg[KEY_DIR_SC_DN] = 0;
							}
							char_view_change(app, num);
							changed = 1;
						}
					}
					app.gchr_spd[num] = app.move_spd[moveIdx][pos];
					app.gchr_ang[num] = app.move_ang[moveIdx][pos];
					// The facing is only changed when gchr_flg bit 128 is clear, or when gchr_flg2
					// bit 8 overrides it.
					if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
					{
						// A facing of 127 means "face the target". The angle from sub_deg_get,
						// plus KEY_DIR_31, divided by 90 and masked, picks one of four facings.
						// Nothing changes when the character already stands on the waypoint.
						if (app.move_muki[moveIdx][pos] == 127)
						{
							if (app.gchr_x[num] != app.move_pos_x[moveIdx][pos] || app.gchr_y[num] != app.move_pos_y[moveIdx][pos])
							{
								short deg = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
								app.gchr_muki[num] = (sbyte)((deg + KEY_DIR_31) / 90 & 3);
								if (app.gchr_talk_flg[num] != -1)
								{
									app.gchr_talk_flg[num] = app.gchr_muki[num];
								}
								gctrl_play_muki_set(app, num);
								changed = 1;
							}
						}
						else
						{
							app.gchr_muki[num] = app.move_muki[moveIdx][pos];
							if (app.gchr_talk_flg[num] != -1)
							{
								app.gchr_talk_flg[num] = app.gchr_muki[num];
							}
							gctrl_play_muki_set(app, num);
							changed = 1;
						}
					}
					// The wait is loaded after this waypoint is applied, so it delays the read of
					// the next one.
					app.move_wait_time[moveIdx] = app.move_wait[moveIdx][pos];
					if (app.move_flg_set[moveIdx][pos] != 0)
					{
						app.gchr_flg[num] |= app.move_flg_set[moveIdx][pos];
						if ((app.move_flg_set[moveIdx][pos] & KEY_DIR_18) != 0)
						{
							set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
							changed = 1;
						}
					}
					if (app.move_flg_clr[moveIdx][pos] != 0)
					{
						app.gchr_flg[num] &= ~app.move_flg_clr[moveIdx][pos];
						changed = 1;
					}
					int work;
					// A nonzero pyon count starts a hop at that row's start speed and saves it for
					// the later bounces. The frame divider defaults to 1 (every call) unless the
					// waypoint gives one.
					if (app.move_pyon_cnt[moveIdx][pos] != 0)
					{
						app.gchr_old_z[num] = app.move_pyon_cnt[moveIdx][pos];
						int level = app.gchr_old_z[num] / 10;
						app.gchr_make_z[num] = app.gchr_object_z[num] = pyon_spd_tbl[level][0];
						app.gchr_bef_z[num] = app.move_pyon_rot[moveIdx][pos];
						app.gchr_rot_add_frame[num] = 1;
						app.gchr_rot_add_frame_add[num] = 0;
						if (app.move_pyon_rot_frame[moveIdx][pos] != 0)
						{
							app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][pos];
						}
						changed = 1;
					}
					else if (app.move_pyon_rot[moveIdx][pos] != 0)
					{
						app.gchr_rot_add[num] = app.move_pyon_rot[moveIdx][pos];
						if (app.gchr_talk_flg[num] != -1)
						{
							app.gchr_rot_muki[num] = app.gchr_talk_flg[num];
							app.gchr_muki[num] = app.gchr_talk_flg[num];
						}
						else
						{
							app.gchr_rot_muki[num] = app.gchr_muki[num];
						}
						app.gchr_rot_add_frame[num] = 0;
						if (app.move_pyon_rot_frame[moveIdx][pos] != 0)
						{
							app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][pos];
							app.gchr_rot_add_frame_add[num] = app.gchr_rot_add_frame[num];
						}
						changed = 1;
					}
					if (app.move_draw_ofx[moveIdx][pos] != 0)
					{
						app.gchr_ofs_x[num] += app.move_draw_ofx[moveIdx][pos];
						changed = 1;
					}
					if (app.move_draw_ofy[moveIdx][pos] != 0)
					{
						app.gchr_ofs_y[num] += app.move_draw_ofy[moveIdx][pos];
						changed = 1;
					}
					if (app.move_ang_cnt[moveIdx][pos] != 0)
					{
						app.gchr_ang_cnt[num] = app.move_ang_cnt[moveIdx][pos];
						app.gchr_ang_idx[num] = 1;
						// A waypoint angle of 3 spins in the reverse direction, and any other
						// angle spins forward. gchr_ang is reset to 0 so that full turns are
						// counted from here.
						if (app.move_ang[moveIdx][pos] == 3)
						{
							app.gchr_ang_idx[num] = 2;
						}
						app.gchr_ang[num] = 0;
						changed = 1;
					}
					if (app.move_pru_cnt[moveIdx][pos] != 0)
					{
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[moveIdx][pos];
						app.gchr_add_pru[num] = 3;
						changed = 1;
					}
					// An alpha of -1 leaves the alpha alone. A time of 0 or less sets it at once.
					// Otherwise a shifted per-call speed is stored, and move_char_exec steps it
					// and clamps it to the target. The clamp covers the remainder left by the
					// integer division.
					if (app.move_alpha[moveIdx][pos] != -1)
					{
						sbyte alpha = app.move_alpha[moveIdx][pos];
						sbyte alphaTime = app.move_alpha_time[moveIdx][pos];
						app.move_alpha_spd[moveIdx] = 0;
						if (alphaTime <= 0)
						{
							app.gchr_alpha[num] = alpha;
						}
						else if (app.gchr_alpha[num] != alpha)
						{
							app.move_alpha_obj[moveIdx] = alpha << KEY_DIR_SC_UP;
							app.move_alpha_now[moveIdx] = app.gchr_alpha[num] << KEY_DIR_SC_UP;
							app.move_alpha_spd[moveIdx] = (app.move_alpha_obj[moveIdx] - app.move_alpha_now[moveIdx]) / alphaTime;
							changed = 1;
						}
					}
					// Blend works like alpha. The count's start and target are held shifted left
					// in move_blend_add_cnt_now and _max, and move_char_exec converts them back by
					// dividing by 4096.
					if (app.move_blend_add[moveIdx][pos] != -1)
					{
						app.move_blend_add_base[moveIdx] = app.move_blend_add[moveIdx][pos];
						work = app.move_blend_add_time[moveIdx][pos];
						app.move_blend_add_cnt_max[moveIdx] = app.move_blend_add_cnt[moveIdx][pos] << KEY_DIR_SC_UP;
						app.move_blend_add_cnt_now[moveIdx] = 0;
						app.move_blend_add_spd[moveIdx] = 0;
						if (work <= 0)
						{
							app.gchr_blend_add_cnt[num] = app.move_blend_add_cnt[moveIdx][pos];
							app.gchr_blend_add_num[num] = app.move_blend_add[moveIdx][pos];
						}
						else
						{
							app.move_blend_add_cnt_now[moveIdx] = app.gchr_blend_add_cnt[num] << KEY_DIR_SC_UP;
							app.move_blend_add_spd[moveIdx] = (app.move_blend_add_cnt_max[moveIdx] - (app.gchr_blend_add_cnt[num] << KEY_DIR_SC_UP)) / work;
							changed = 1;
						}
					}
					if (app.move_pos_z[moveIdx][pos] != 0)
					{
						app.gchr_add_z[num] = app.move_pos_z[moveIdx][pos];
						app.gchr_add_zspd[num] = app.move_zspd[moveIdx][pos];
						changed = 1;
					}
					// Effects are skipped while scr_flg[136] is 2. Effect type KEY_DIR_3 builds
					// its fourth argument from parameters 3, 5 and 6, with 3 in the low byte and 5
					// in the next byte. Other types pass parameter 3 alone.
					if (app.move_efe_para[moveIdx][pos][0] != 0 && app.scr_flg[136] != 2)
					{
						if ((app.move_efe_para[moveIdx][pos][0] & 255) == KEY_DIR_3)
						{
							work = (app.move_efe_para[moveIdx][pos][6] & 255) << KEY_DIR_2 | (app.move_efe_para[moveIdx][pos][5] & 255) << 8 | app.move_efe_para[moveIdx][pos][3] & 255;
						}
						else
						{
							work = app.move_efe_para[moveIdx][pos][3] & 255;
						}
						efe_set(app, app.move_efe_para[moveIdx][pos][0] & 255, app.move_efe_para[moveIdx][pos][1] & 255, app.move_efe_para[moveIdx][pos][2] & 255, work, app.move_efe_para[moveIdx][pos][4] & 255);
					}
					// A sound id of 99 means the waypoint plays no sound.
					if (app.move_snd_para[moveIdx][pos][0] != 99)
					{
						scr_snd_req(app, app.move_snd_para[moveIdx][pos][0] & 255, app.move_snd_para[moveIdx][pos][1] & 255);
					}
					for (int k = 0; k < 1; k++)
					{
						if (app.move_fset_para[moveIdx][pos][k][0] != -1)
						{
							scr_flg_set(app, app.move_fset_para[moveIdx][pos][k][0], app.move_fset_para[moveIdx][pos][k][1]);
						}
						if (app.move_hset_para[moveIdx][pos][k][0] != -1)
						{
							scr_hensu_set(app, app.move_hset_para[moveIdx][pos][k][0], app.move_hset_para[moveIdx][pos][k][1]);
						}
					}
					for (int k = 0; k < 1; k++)
					{
						short cmd = app.move_cmd_para[moveIdx][pos][k][0];
						// Command 86 is the only one acted on here, and it sets a vibration time.
						if (cmd == 86)
						{
							vib_time_set(app, app.move_cmd_para[moveIdx][pos][k][1]);
						}
					}
					app.move_pos_idx[moveIdx]++;
					// The entry is removed once the last waypoint is applied, but only if that
					// waypoint changed nothing, there is no loop or wait, and the character
					// already stands on the target.
					if (changed == 0 && app.move_lop_flg[moveIdx] == 0 && app.move_wait_time[moveIdx] == 0 && app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num])
					{
						move_chr_kill(app, num);
					}
				}
				else if (app.move_lop_flg[moveIdx] != 0)
				{
					// Looping entries restart from waypoint 0 after the last one, while other
					// entries are removed.
					app.move_pos_idx[moveIdx] = 0;
				}
				else
				{
					move_chr_kill(app, num);
				}
			}
		}
		return result;
	}

	private int move_char_exec_chk(gameSystem.GameLib app, int moveChrIdx, int num)
	{
		// Returns 1 while an alpha or blend fade still has a nonzero speed. gchr_think uses this
		// to keep the character busy and to hold off the next waypoint.
		int busy = 0;
		if (moveChrIdx != -1)
		{
			if (app.move_alpha_spd[moveChrIdx] != 0)
			{
				busy = 1;
			}
			else if (app.move_blend_add_spd[moveChrIdx] != 0)
			{
				busy = 1;
			}
		}
		return busy;
	}

	private void move_char_exec(gameSystem.GameLib app, int moveChrIdx, int num)
	{
		if (moveChrIdx != -1)
		{
			// Only one fade advances per call. The blend fade waits until the alpha fade has
			// reached its target and cleared its speed.
			if (app.move_alpha_spd[moveChrIdx] != 0)
			{
				app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
				// The value is clamped to the target when it passes it in the direction of travel.
				// The speed is then zeroed, and that zero marks the fade as finished.
				if (app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx] || app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx])
				{
					app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
					app.move_alpha_spd[moveChrIdx] = 0;
				}
				app.gchr_alpha[num] = (sbyte)(app.move_alpha_now[moveChrIdx] / 4096f);
			}
			else if (app.move_blend_add_spd[moveChrIdx] != 0)
			{
				app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
				if (app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx] || app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx])
				{
					app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
					app.move_blend_add_spd[moveChrIdx] = 0;
				}
				app.gchr_blend_add_cnt[num] = (sbyte)(app.move_blend_add_cnt_now[moveChrIdx] / 4096f);
				app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];
			}
		}
	}

	/// <summary>
	/// Turns a direction code into a target cell and tests it for blocking. If the cell is free,
	/// the step is committed and gchr_move_add is called once. If the player is blocked, this may
	/// instead start a push of the character in front.
	/// </summary>
	private void gchr_move(gameSystem.GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
	{
		int hit = 0;
		int mukiHit = 0;
		short posX, posY;

		// A negative code repeats the last direction. -2 also zeroes the distance and speed, so
		// the character only turns to that direction.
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
		posX = app.gchr_x[num];
		posY = app.gchr_y[num];
		if ((code & KEY_DIR_2) == 0)
		{
			// Codes 4–7 are diagonals that move on both axes. Their facing collapses to 0 (right
			// side) or 2 (left side).
			switch (code & KEY_DIR_1)
			{
			case 0:
				posX += movesize;
				break;
			case 1:
				posY -= movesize;
				break;
			case 2:
				posX -= movesize;
				break;
			case 3:
				posY += movesize;
				break;
			case 4:
				posX += movesize;
				posY -= movesize;
				code = 0;
				break;
			case 5:
				posX -= movesize;
				posY -= movesize;
				code = 2;
				break;
			case 6:
				posX -= movesize;
				posY += movesize;
				code = 2;
				break;
			case 7:
				posX += movesize;
				posY += movesize;
				code = 0;
				break;
			}
		}
		app.gchr_move_muki[num] = (sbyte)(code & KEY_DIR_1);
		if ((app.gchr_flg[num] & 128) == 0)
		{
			app.gchr_muki[num] = (sbyte)(code & KEY_DIR_1);
		}
		// Collision is only tested for real moves with a nonzero speed. When chrSiz is above 1,
		// hit stays 0 and nothing blocks the move.
		if ((code & KEY_DIR_2) == 0 && speed != 0)
		{
			code &= KEY_DIR_1;
			if (chrSiz <= 1)
			{
				hit = hit_chk(app, posX, posY, 0, 0);
				mukiHit = get_muki_atr(app, hit, app.gchr_move_muki[num]);
				// When scr_flg[KEY_DIR_23] is set, the player's blocking comes from hit_chk2
				// instead. In mode 1 a cell is passable only if no other character stands there
				// (or one of type 2, 11 or KEY_DIR_SC_UP does) and its hit_chk2 value lies in the
				// KEY_DIR_ASTER..KEY_DIR_ANA_ALL range. In other modes, only a hit_chk2 value of
				// 60 blocks.
				if (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0)
				{
					if (app.scr_flg[KEY_DIR_23] == 1)
					{
						int standIdx = chr_idx_search(app, app.plyIdx, posX, posY, 0);
						if (standIdx == -1 || app.gchr_char_type[standIdx] == 2 || app.gchr_char_type[standIdx] == 11 || app.gchr_char_type[standIdx] == KEY_DIR_SC_UP)
						{
							int hit2 = hit_chk2(app, posX, posY, 0, 0);
							if (hit2 >= KEY_DIR_ASTER && hit2 <= KEY_DIR_ANA_ALL)
							{
								hit = mukiHit = 0;
							}
							else
							{
								hit = 85;
							}
						}
						else
						{
							hit = 85;
						}
					}
					else
					{
						hit = hit_chk2(app, posX, posY, 0, 0);
						if (hit == 60)
						{
							hit = 85;
						}
						else
						{
							hit = mukiHit = 0;
						}
					}
				}
				// Type-1 characters are also blocked by characters of type 2 or KEY_DIR_SC_UP
				// standing on the target cell.
				if (app.gchr_char_type[num] == 1 && (hit & 170) == 0)
				{
					int chrIdx = chr_idx_search(app, num, posX, posY, 0);
					if (chrIdx == SYS_KEY_BUTTON_ON || chrIdx != -1 && (app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == KEY_DIR_SC_UP))
					{
						hit |= 170;
					}
				}
			}
			// The directional bits (mukiHit & 10) block the move unless flg is 2 or the mover is
			// of type 2, 9, 11 or KEY_DIR_SC_UP. Blocking bits (hit & 85) can be ignored by
			// setting gchr_flg bit 262144.
			if ((mukiHit & 10) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == KEY_DIR_SC_UP)
			{
				if ((hit & 85) == 0 || (app.gchr_flg[num] & 262144) != 0)
				{
					if (hit == SYS_KEY_BUTTON_ON)
					{
						return;
					}
					if (num == app.plyIdx)
					{
						app.player_walk_end_flg |= 2;
					}
					app.gchr_old_move[num] = code;
					app.gchr_object_x[num] = posX;
					app.gchr_object_y[num] = posY;
					if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != KEY_DIR_SC_UP)
					{
						set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
					}
					// The first step is taken in the same call that commits the target, so
					// movement starts without waiting a frame.
					gchr_move_add(app, num);
					if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
					{
						encounter_chk(app);
					}
				}
				else
				{
					// The blocked-step counter is capped at 80.
					if (app.gchr_stp_cnt[num] < 80)
					{
						app.gchr_stp_cnt[num] += 1;
					}
					if (num == app.plyIdx)
					{
						app.movKey = 0;
						if (app.worpWalk != 0)
						{
							app.worpWalk = 1;
							app.player_walk_end_flg |= 4;
						}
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
					// talk_chk finds the character in front of the player. A live type-1 character
					// there stops all further handling. A type-4 character with a nonzero facing
					// can be pushed if it is within a total x+y distance of 60.
					int talkIdx = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
					if (talkIdx != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0)
					{
						if (app.gchr_char_type[talkIdx] == 1 && app.gchr_hp[talkIdx] > 0)
						{
							return;
						}
						if (app.gchr_char_type[talkIdx] == 4 && app.gchr_muki[talkIdx] != 0)
						{
							short distX = (short)(app.gchr_x[talkIdx] - app.gchr_x[app.plyIdx]);
							if (distX < 0)
							{
								distX *= -1;
							}
							short distY = (short)(app.gchr_y[talkIdx] - app.gchr_y[app.plyIdx]);
							if (distY < 0)
							{
								distY *= -1;
							}
							distX += distY;
							if (distX <= 60)
							{
								// The cell past the pushed character must be free (hit 0). If it
								// is, the player targets the pushed character's cell and the
								// pushed character targets the next one along.
								short plyX = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], code, 60);
								short plyY = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], code, 60);
								posX = muki_pos_get(app, 0, app.gchr_x[talkIdx], code, 60);
								posY = muki_pos_get(app, 1, app.gchr_y[talkIdx], code, 60);
								hit = hit_chk(app, posX, posY, 0, 0);
								if (hit == 0)
								{
									app.player_walk_end_flg |= 2;
									app.gchr_old_move[num] = code;
									app.gchr_object_x[num] = plyX;
									app.gchr_object_y[num] = plyY;
									set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
									// Both think counters are set to 1, so gchr_move_add holds the
									// pushed character for one call. Its speed of 60/cel_move_cnt
									// makes it cross one 60-unit cell in cel_move_cnt steps, for
									// example 15 per step when that count is 4.
									app.gchr_think_cnt[num] = 1;
									app.pshChr = talkIdx;
									app.gchr_think_cnt[app.pshChr] = 1;
									app.gchr_spd[app.pshChr] = (short)(60 / cel_move_cnt);
									app.gchr_ang[app.pshChr] = 0;
									app.gchr_old_move[app.pshChr] = code;
									app.gchr_object_x[app.pshChr] = posX;
									app.gchr_object_y[app.pshChr] = posY;
									set_hit_atr(app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves the character toward its target by at most gchr_spd on each axis separately. With x
	/// 70, target 100 and speed 20, it steps to 90 and returns 255, then steps to 100 and returns
	/// 2.
	/// </summary>
	private int gchr_move_add(gameSystem.GameLib app, int num)
	{
		int result = 2;
		// A pushed character with think_cnt set waits one call and returns 255 as if still moving.
		if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
		{
			app.gchr_think_cnt[num]--;
			return 255;
		}
		short diffX = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
		short diffY = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
		short stepX = diffX;
		short stepY = diffY;
		if (stepX < 0)
		{
			stepX *= -1;
		}
		if (stepY < 0)
		{
			stepY *= -1;
		}
		// Each axis is clamped on its own, so a diagonal move can finish one axis before the
		// other.
		if (stepX > app.gchr_spd[num])
		{
			stepX = app.gchr_spd[num];
		}
		if (stepY > app.gchr_spd[num])
		{
			stepY = app.gchr_spd[num];
		}
		if (diffX < 0)
		{
			stepX *= -1;
		}
		if (diffY < 0)
		{
			stepY *= -1;
		}
		app.gchr_x[num] += stepX;
		app.gchr_y[num] += stepY;
		gctrl_play_pos_set(app, num);
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
		{
			result = 255;
		}
		if (result == 2)
		{
			if (num == app.plyIdx)
			{
				// Arrival of the player sets bit 4 of player_walk_end_flg.
				app.player_walk_end_flg |= 4;
			}
		}
		return result;
	}

	/// <summary>
	/// Picks the bits of hit that belong to the facing direction: 0, 1, 2 or 3. Facing 3 masks the
	/// low bits directly, the other facings shift them into place first, and any other facing
	/// returns 0.
	/// </summary>
	private int get_muki_atr(gameSystem.GameLib app, int hit, int muki)
	{
		int atr = 0;
		switch (muki)
		{
		case 0:
			atr = hit >> 2 & KEY_DIR_SC_UP | hit & 3;
			break;
		case 1:
			atr = hit >> 4 & KEY_DIR_1;
			break;
		case 2:
			atr = hit >> 4 & KEY_DIR_SC_UP | hit >> 2 & 3;
			break;
		case 3:
			atr = hit & KEY_DIR_1;
			break;
		}
		return atr;
	}

	private void set_hit_atr(gameSystem.GameLib app, short x, short y, int sizX, int sizY, bool flg)
	{
	}
}
