/*
 * Drives scrolling button lists for each drag slot. It also handles flick, double-tap and
 * touch-area detection, plus input buffer and menu cursor resets. dram_button_ctrl runs once per
 * update for a slot: it takes the drag result from drag_ctrl, advances inertia and snap-back
 * animation, and updates the list start index. It also stores the sub-cell pixel offset and the
 * temporary extra index that dram_button_draw_ctrl reads to place the list. flick_chk and
 * double_touch_ctrl keep per-key or per-finger state between calls, so they only see a press or
 * release if called while it happens. The dim key helpers work over a 10 by 10 table that
 * dim_key_work_init must allocate first.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// When false, double_touch_ctrl does nothing and double_touch_chk always returns false.
	/// </summary>
	public bool double_touch_chk_flg;
	/// <summary>
	/// Real time of each finger's first tap, from Time.realtimeSinceStartup, so it is unaffected by
	/// Time.timeScale.
	/// </summary>
	public float[] double_touch_chk_time = new float[3];
	public int check_key_dim_min_x;
	public int check_key_dim_sx;
	public int check_key_dim_sy;
	/// <summary>
	/// flick_chk sets this to 1 on the call where a tracked touch is released, even if the movement
	/// was too short to count as a flick; every flick_chk call clears it first.
	/// </summary>
	public int flick_end_flg;
	public int sys_menu_csr_add_x_old;
	public int sys_menu_csr_add_y_old;
	/// <summary>
	/// One entry per finger slot 0 to 2: 0 idle, 1 first tap seen and waiting, 2 double tap
	/// detected for one call only.
	/// </summary>
	public int[] double_touch_stat = new int[3];
	/// <summary>
	/// Per-call step for the vertical snap offset drag_btn_hoseiy; its sign is opposite to the
	/// offset, so the offset shrinks toward zero.
	/// </summary>
	public int[] drag_btn_hosei_addy = new int[3];
	public int[] drag_btn_idx = new int[3];
	public int[] drag_btn_list_all_num = new int[3];
	/// <summary>
	/// Selected cell within the visible list, or -1 for none; list_idx is the list start plus this
	/// value.
	/// </summary>
	public int[] drag_btn_select_idx = new int[3];
	/// <summary>
	/// Nonzero while a tap on a neighbouring cell scrolls the list; once the snap ends,
	/// dram_button_ctrl turns it into a selection of drag_btn_select_idx.
	/// </summary>
	public int[] drag_btn_select_roll_cnt = new int[3];
	/// <summary>
	/// Four flick slots indexed by key_idx minus KEY_DIR_ANA_ALL; -1 means no touch began inside
	/// the start area.
	/// </summary>
	public int[] flick_start_x = new int[4];
	public int[] flick_start_y = new int[4];
	/// <summary>
	/// Kept at 1 while the touch is inside the start area, then counts up to 10 while outside it; a
	/// release only counts as a flick below 10.
	/// </summary>
	public int[] flick_time = new int[4];
	/// <summary>
	/// Box bounds for each touch slot; wx and wy are the low edges, wx2 and wy2 the high edges.
	/// </summary>
	public int[] touch_move_chk_area_wx2 = new int[3];
	public int[] touch_move_chk_area_wx = new int[3];
	public int[] touch_move_chk_area_wy2 = new int[3];
	public int[] touch_move_chk_area_wy = new int[3];

	/// <summary>
	/// Updates one scrolling list per call. It returns -1 except on a tap, where it returns the
	/// tapped index from drag_ctrl if that is the selected cell, or for any tap when nothing is
	/// selected. Mode 0 scrolls horizontally one item per cell and clamps to 0..ln-g; other modes
	/// scroll vertically r items per row and wrap around ln. Motion passes through three phases
	/// kept in per-slot arrays: inertia (spd/add), snap-back (hosei/hosei_add) and rest. Past the
	/// early exits, list_start always receives the committed index.
	/// </summary>
	private	int	dram_button_ctrl
		(int drag_id, ref int list_start, ref int list_idx, bool flick_on, long key)	{
		int		key_val;
		int		wkx, wky;
		int		wkx2, wky2, wkx3, wky3;
		int		wkx4;
		int		add_idx;
		int		ret_val = -1;
		int		roll_on = 0;
		int		roll_hosei_spdy;
		int	move_sts = 0;
		int	move_sts_work_x = 0;
		int	move_sts_work_y = 0;
		int	half_flg = 0;
		
		// Slot not set up: nothing is read or written.
		if (drag_set_flg[drag_id] == 0)	{
			return (-1);
		}
		int w = drag_btn_width[drag_id];
		int h = drag_btn_height[drag_id];
		int ln = drag_btn_list_all_num[drag_id];
		int r = drag_btn_retu[drag_id];
		int g = drag_btn_gyo[drag_id];
		// Cleared before the early returns below, so a rejected call leaves no stale key state.
		drag_btn_stat[drag_id] = 0;
		
		key_val = drag_ctrl(drag_id, out wkx, out wky, out wkx4, out wkx3, out wky3,
							flick_on, 7, 6);
		// When all ln items fit in g*r cells, or the roll-move flag is set, only a tap (KEY_DIR_4)
		// is processed; drags and scrolls are ignored.
		if ((ln <= g * r && key_val != KEY_DIR_4)
			|| (dram_roll_move_flg[drag_id] != 0 && key_val != KEY_DIR_4))	{
			return (-1);
		}
		// A tap is dropped unless it hits the selected cell (roll-move mode) or a cell at most one
		// away from it (otherwise); with selection 3, taps on 2, 3 or 4 survive in the second
		// case.
		if (key_val == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1)	{
			if ((dram_roll_move_flg[drag_id] != 0 && drag_btn_select_idx[drag_id] != wkx4)
				|| 
				(dram_roll_move_flg[drag_id] == 0 &&
				(drag_btn_select_idx[drag_id] - 1 > wkx4
				|| drag_btn_select_idx[drag_id] + 1 < wkx4)))	{
				key_val = 0;
			}
		}
		// KEY_DIR_5 is treated as no input.
		if (key_val == KEY_DIR_5)	{
			key_val = 0;
		}
		drag_btn_stat[drag_id] = key_val;
		
		add_idx = 0;
		// Inertia phase: a speed is still set from an earlier flick or key scroll.
		if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)	{
			// 移動開始
			// ドラッグ中の停止モード
			if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)	{
				// A new drag caught the list mid-inertia: the current offset is saved and folded
				// into the index by the roll_on block below, so the drag starts from where the
				// list visually is.
				move_sts = 1;
				roll_on = 1;
				move_sts_work_x = drag_btn_addx[drag_id];
				move_sts_work_y = drag_btn_addy[drag_id];
				drag_btn_spdx[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				drag_btn_addx[drag_id] = 0;
				drag_btn_addy[drag_id] = 0;
				
				// 選択中スクロールストップ
				drag_btn_select_roll_cnt[drag_id] = 0;
			}
			else if (drag_btn_spdx[drag_id] != 0)	{
				// Horizontal inertia: the offset grows by the speed, and the speed moves 5 toward
				// zero per call.
				drag_btn_addx[drag_id] += drag_btn_spdx[drag_id];
				if (drag_btn_spdx[drag_id] > 0)	{
					drag_btn_spdx[drag_id] -= 5;
				}
				else if (drag_btn_spdx[drag_id] < 0)	{
					drag_btn_spdx[drag_id] += 5;
				}
				wkx = drag_btn_addx[drag_id];
				
				// Slow enough to stop, so the pixel offset becomes whole items plus a snap
				// remainder. With w=100 and offset -270: index +2, the remainder 70 is over 50 so
				// index +1 more, snap offset 30 stepping by -10. Offset -250 gives index +2 and
				// snap offset -50 stepping by +10.
				if (drag_btn_spdx[drag_id] < 5 && drag_btn_spdx[drag_id] > -5)	{
					drag_btn_addx[drag_id] = 0;
					drag_btn_spdx[drag_id] = 0;
					
					wkx2 = wkx;	wkx = 0;
					// Only possible below ln-g; reaching that limit clamps the index and drops the
					// remainder.
					if (wkx2 < 0 && drag_btn_idx[drag_id] < (ln - g))	{
						drag_btn_idx[drag_id] += (wkx2 * -1) / w;
						if (drag_btn_idx[drag_id] >= (ln - g))	{
							drag_btn_idx[drag_id] = (ln - g);
						}
						else	{
							if ((wkx2 * -1) % w > w / 2)	{
								++drag_btn_idx[drag_id];
								wkx2 = w + wkx2 % w;
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else	{
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = wkx2 % w;
							wkx = drag_btn_hoseix[drag_id];
							move_sts = 1;
						}
					}
					else if (wkx2 > 0 && drag_btn_idx[drag_id] > 0)	{
						// A positive offset moves back: with w=100, offset 130 gives index -2 and
						// remainder -70, which rounds to a net index -1 with snap offset 30; the
						// index floors at 0.
						drag_btn_idx[drag_id] += (wkx2 * -1) / w - 1;
						wkx2 = wkx2 % w - w;
						if (drag_btn_idx[drag_id] < 0)	{
							drag_btn_idx[drag_id] = 0;
						}
						else	{
							if ((wkx2 * -1) % w > w / 2)	{
								++drag_btn_idx[drag_id];
								wkx2 = w + wkx2 % w;
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else	{
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = wkx2 % w;
							wkx = drag_btn_hoseix[drag_id];
							move_sts = 1;
						}
					}
				}
				else	{
					move_sts = 1;
				}
			}
			else	{
				// Vertical speed is fixed point scaled by 65535: the whole-pixel part is added,
				// then the speed decays to 85% per call.
				drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;
				drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85/100;
				wky = drag_btn_addy[drag_id];
				
				// Below 5 pixels per call the list snaps; the final whole speed, made positive and
				// at least 1, becomes the snap step.
				if (drag_btn_spdy[drag_id] / 65535 < 5 && drag_btn_spdy[drag_id] / 65535 > -5)	{
					int	wk_hspd;
					
					wk_hspd = drag_btn_spdy[drag_id] / 65535;
					if (wk_hspd < 0)	{
						wk_hspd *= -1;
					}
					else if (wk_hspd == 0)	{
						wk_hspd = 1;
					}
					
					drag_btn_addy[drag_id] = 0;
					drag_btn_spdy[drag_id] = 0;
					
					wky2 = wky;	wky = 0;
					// A negative offset always rounds to the next row: with h=50, r=1, offset -120
					// gives index +3 and snap offset 30 stepping by -wk_hspd; the index wraps once
					// past ln.
					if (wky2 < 0)	{
						drag_btn_idx[drag_id] += (wky2 * -1) / h * r;
						if (wky2 % h != 0)	{
							drag_btn_idx[drag_id] += r;
						}
						wky2 = h + wky2 % h;
						drag_btn_hosei_addy[drag_id] = -wk_hspd;
						if (drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id])	{
							drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
						}

 						drag_btn_hoseiy[drag_id] = wky2 % h;
						wky = drag_btn_hoseiy[drag_id];
						move_sts = 1;
					}
					else if (wky2 > 0)	{
						// A positive offset rounds to the previous row: with h=50, r=1, offset 70
						// gives index -2 and snap offset -30. Skipped at index 0 unless the last
						// call's add_idx was negative.
						if (drag_btn_idx[drag_id] > 0 || drag_btn_add_idx[drag_id] < 0)	{
							if (wky2 % h == 0)	{
								drag_btn_idx[drag_id] += (wky2 * -1) / h * r;
							}
							else	{
								drag_btn_idx[drag_id] += (wky2 * -1) / h * r - r;
							}
							wky2 = wky2 % h - h;
							if (drag_btn_idx[drag_id] < 0)	{
								drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
							}
							
							// 補正計算スピード
							drag_btn_hosei_addy[drag_id] = wk_hspd;
							drag_btn_hoseiy[drag_id] = wky2 % h;
							wky = drag_btn_hoseiy[drag_id];
							move_sts = 1;
						}
					}
				}
				else	{
					move_sts = 1;
				}
			}
		}
		else if (drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)	{
			// 移動停止中で、中途半端にセットが止まったとき用
			
			// 移動開始
			if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)	{
				// A new drag interrupted the snap: the remaining snap offset is saved for the
				// roll_on block, as in the inertia case above.
				move_sts = 1;
				roll_on = 2;
				move_sts_work_x = drag_btn_hoseix[drag_id];
				move_sts_work_y = drag_btn_hoseiy[drag_id];
				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;
				
				// 選択中スクロールストップ
				drag_btn_select_roll_cnt[drag_id] = 0;
			}
			else	{
				if (drag_btn_hoseix[drag_id] != 0)	{
					// The horizontal snap ends once its magnitude drops under 10 or reaches a full
					// cell width.
					drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
					wkx2 = drag_btn_hoseix[drag_id];
					if (wkx2 < 0)	{
						wkx2 *= -1;
					}
					if (wkx2 < 10 || wkx2 >= w)	{
						drag_btn_hoseix[drag_id] = 0;
						drag_btn_hosei_addx[drag_id] = 0;
					}

					wkx = drag_btn_hoseix[drag_id];
					move_sts = 1;
				}
				
				if (drag_btn_hoseiy[drag_id] != 0)	{
					drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
					wky2 = drag_btn_hoseiy[drag_id];
					if (wky2 < 0)	{
						wky2 *= -1;
					}
					roll_hosei_spdy = drag_btn_hosei_addy[drag_id];
					if (roll_hosei_spdy < 0)	{
						roll_hosei_spdy *= -1;
					}
					// The vertical snap ends once the offset is smaller than one step or reaches a
					// full cell height, so it is set to 0 rather than stepping past it.
					if (wky2 < roll_hosei_spdy || wky2 >= h)	{
						drag_btn_hoseiy[drag_id] = 0;
						drag_btn_hosei_addy[drag_id] = 0;
					}

					wky = drag_btn_hoseiy[drag_id];
					move_sts = 1;
				}
			}
		}
		else	{
			// 一時停止
			if (drag_btn_select_roll_cnt[drag_id] > 0)	{
				// 終了期
				drag_btn_select_roll_cnt[drag_id] = 0;
				// A neighbour-tap scroll just finished, so a tap on the selected cell is
				// simulated; the branch below then returns that index.
				wkx4 = drag_btn_select_idx[drag_id];

				drag_btn_stat[drag_id] = KEY_DIR_4;
				key_val = KEY_DIR_4;
			}
			
			// Entered for idle input or for a tap at least one cell away from the selection.
			if (key_val == 0 || (key_val == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1
				&& (drag_btn_select_idx[drag_id] - 1 >= wkx4
				|| drag_btn_select_idx[drag_id] + 1 <= wkx4)))
			{

					// 押したとき
				if ((key & 9L) != 0 && wkx == 0 && wky == 0)	{
					if ((key & 1L) != 0)	{
						wky = 10;
					}
					else	{
						wky = -10;
					}
					half_flg = 1;
				}
				else if (key_val == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1)	{
					if (drag_btn_select_idx[drag_id] - 1 >= wkx4)	{
						wky = 10;
					}
					else if (drag_btn_select_idx[drag_id] + 1 <= wkx4)	{
						wky = -10;
					}
					half_flg = 1;

					// 選択中はリピートしない
					key_val = 0;
					drag_btn_stat[drag_id] = key_val;
					
					// 選択中スクロールストップ
					drag_btn_select_roll_cnt[drag_id] = 1;
				}
				
				// The same offset-to-index conversion as the inertia stop above, applied to drag
				// and half-step offsets.
				if (wkx != 0 || wky != 0)	{
					wkx2 = wkx;
					wky2 = wky;
					wkx = 0;
					wky = 0;
					if (drag_btn_mode[drag_id] == 0)	{
						if (wkx2 < 0 && drag_btn_idx[drag_id] < (ln - g))	{
							drag_btn_idx[drag_id] += (wkx2 * -1) / w;
							if (drag_btn_idx[drag_id] > (ln - g))	{
								drag_btn_idx[drag_id] = (ln - g);
							}
							else	{
								if ((wkx2 * -1) % w > w / 2)	{
									++drag_btn_idx[drag_id];
									wkx2 = w + wkx2 % w;
									drag_btn_hosei_addx[drag_id] = -10;
								}
								else	{
									drag_btn_hosei_addx[drag_id] = 10;
								}
								drag_btn_hoseix[drag_id] = wkx2 % w;
								wkx = drag_btn_hoseix[drag_id];
								move_sts = 1;
							}
						}
						else if (wkx2 > 0 && drag_btn_idx[drag_id] > 0)	{
							drag_btn_idx[drag_id] += (wkx2 * -1) / w - 1;
							wkx2 = wkx2 % w - w;
							if (drag_btn_idx[drag_id] < 0)	{
								drag_btn_idx[drag_id] = 0;
							}
							else	{
								if ((wkx2 * -1) % w > w / 2)	{
									++drag_btn_idx[drag_id];
									wkx2 = w + wkx2 % w;
									drag_btn_hosei_addx[drag_id] = -10;
								}
								else	{
									drag_btn_hosei_addx[drag_id] = 10;
								}
								drag_btn_hoseix[drag_id] = wkx2 % w;
								wkx = drag_btn_hoseix[drag_id];
								move_sts = 1;
							}
						}
					}
					else	{
						// Past half a cell, or for a half step, the index moves one more row; with
						// h=50, r=1, half step -10 gives index +1 and snap offset 40 stepping by
						// -10.
						if (wky2 < 0)	{
							drag_btn_idx[drag_id] += (wky2 * -1) / h * r;
							if ((wky2 * -1) % h > h / 2 || half_flg != 0)	{
								if (wky2 % h != 0)	{
									drag_btn_idx[drag_id] += r;
								}
								
								if (drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id])	{
									drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
								}

								wky2 = h + wky2 % h;
								drag_btn_hosei_addy[drag_id] = -10;
							}
							else	{
								drag_btn_hosei_addy[drag_id] = 10;
							}
 							drag_btn_hoseiy[drag_id] = wky2 % h;
							wky = drag_btn_hoseiy[drag_id];
							move_sts = 1;
						}
						else if (wky2 > 0)	{
							if (wky2 % h == 0)	{
								drag_btn_idx[drag_id] += (wky2 * -1) / h * r;
							}
							else	{
								drag_btn_idx[drag_id] += (wky2 * -1) / h * r - r;
							}
							wky2 = wky2 % h - h;
							if (drag_btn_idx[drag_id] < 0)	{
								drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
							}
							// Positive offsets round back by one row when more than half a cell is
							// left, except for half steps; half step +10 with h=50 gives index -1
							// and snap offset -40.
							if ((wky2 * -1) % h > h / 2 && half_flg == 0)	{
								drag_btn_idx[drag_id] += r;
								wky2 = h + wky2 % h;
								drag_btn_hosei_addy[drag_id] = -10;
							}
							else	{
								drag_btn_hosei_addy[drag_id] = 10;
							}
 							drag_btn_hoseiy[drag_id] = wky2 % h;
							wky = drag_btn_hoseiy[drag_id];
							move_sts = 1;
						}
					}
				}
			}
			else if (key_val >= 2 && key_val <= KEY_DIR_3)	{
				// Key values 2 to KEY_DIR_3 set move_sts 3; key value 1 sets move_sts 2, the case
				// in which the clamps below shift drag_start.
				move_sts = 3;
			}
			else if (key_val == 1)	{
				move_sts = 2;
			}
			else if (key_val == KEY_DIR_4)	{
				// A tap on the selected cell, or any tap when nothing is selected, returns its
				// index.
				ret_val = wkx4;
			}
		}
		// Folds the offset saved when a drag interrupted inertia or snap into whole cells. The
		// drag start moves by the leftover so the drag continues from the on-screen position; with
		// h=50, r=1, saved -70 gives index +1 and leftover -20.
		if (roll_on != 0)	{
			wkx2 = move_sts_work_x;
			wky2 = move_sts_work_y;
			move_sts = 1;
			if (drag_btn_mode[drag_id] == 0)	{
				drag_btn_idx[drag_id] += (wkx2 * -1) / w;
				wkx = wkx2 % w;
				drag_ctrl_start_pos_set(drag_id, -wkx, 0);
			}
			else	{
				drag_btn_idx[drag_id] += (wky2 * -1) / h * r;
				wky = wky2 % h;
				drag_ctrl_start_pos_set(drag_id, 0, -wky);
			}
			
			if (drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id])	{
				drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
			}
			else if (drag_btn_idx[drag_id] < 0)	{
				drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
			}
			drag_btn_stat[drag_id] = drag_mode[drag_id];
		}
		
		// Splits the pixel offset into add_idx (extra cells scrolled this call) and a remainder
		// within one cell for drawing; drag_btn_idx itself changes here only through the clamps.
		if (move_sts != 0)	{
			wkx2 = wkx;		wky2 = wky;
			if (drag_btn_mode[drag_id] == 0)	{
				if (wkx < 0)	{
					add_idx = (wkx * -1) / w;
					wkx %= w;
					
					// At the ln-g clamp the offset is discarded; during a drag (move_sts 2),
					// drag_start shifts by it so further movement counts from the edge.
					if (drag_btn_idx[drag_id] + add_idx >= (ln - g))	{
						wkx = 0;
						drag_btn_idx[drag_id] = (ln - g);
						add_idx = 0;
						if (move_sts == 2)	{
							drag_start_x[drag_id] = wkx2 + drag_start_x[drag_id];
							drag_start_y[drag_id] = wky2 + drag_start_y[drag_id];
						}
					}
				}
				else if (wkx > 0)	{
					add_idx = (wkx * -1) / w - 1;
					wkx = wkx % w - w;
					if (drag_btn_idx[drag_id] + add_idx < 0)	{
						wkx = 0;
						drag_btn_idx[drag_id] = 0;
						add_idx = 0;
						if (move_sts == 2)	{
							drag_start_x[drag_id] = wkx2 + drag_start_x[drag_id];
							drag_start_y[drag_id] = wky2 + drag_start_y[drag_id];
						}
					}
				}
				// Key values 10 to KEY_DIR_SC_DN start horizontal inertia at -30, or -60 for value
				// 11; key values 2 to 5 start it at KEY_DIR_16, doubled for value 3.
				if (key_val >= 10 && key_val <= KEY_DIR_SC_DN)	{
					drag_btn_spdx[drag_id] = ((key_val == 11)? -60: -30);
					drag_btn_addx[drag_id] = wkx2;
				}
				// キーによる動き
				else if (key_val >= 2 && key_val <= 5)	{
					drag_btn_spdx[drag_id] = ((key_val == 3)? KEY_DIR_16 * 2: KEY_DIR_16);
					drag_btn_addx[drag_id] = wkx2;
				}
			}
			else	{
				if (wky < 0)	{
					add_idx = (wky * -1) / h * r;
					wky %= h;
					// ln rounded up to whole rows; ln=10, r=3 gives 12.
					wkx4 = ((ln + (r - 1)) / r) * r;
					// During inertia, forward scrolling that crosses wkx4 minus ceil(g/2) rows
					// stops at exactly that index; ln=10, r=1, g=5 stops at 7.
					if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)	{
						if (drag_btn_idx[drag_id] + add_idx >= wkx4 - ((g - g / 2) * r)
							&& drag_btn_idx[drag_id] < wkx4 - ((g - g / 2) * r) - r)	{
							wky = 0;
							drag_btn_idx[drag_id] = wkx4 - ((g - g / 2) * r);
							add_idx = 0;
							drag_btn_addy[drag_id] = 0;
							drag_btn_spdy[drag_id] = 0;
							if (move_sts == 2)	{
								drag_start_x[drag_id] = wkx2 + drag_start_x[drag_id];
								drag_start_y[drag_id] = wky2 + drag_start_y[drag_id];
							}
						}
					}
				}
				else if (wky > 0)	{
					add_idx = (wky * -1) / h * r -r;
					wky = wky % h - h;
					if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)	{
						// During inertia, backward scrolling past -(g/2) rows stops and jumps to
						// ln minus g/2 rows; ln=10, r=1, g=5 gives index 8.
						if (drag_btn_idx[drag_id] + add_idx < ((g / 2) * r * -1))	{
							wky = 0;
							drag_btn_idx[drag_id] = (g/2) * r * -1 + ln;
							add_idx = 0;
							drag_btn_addy[drag_id] = 0;
							drag_btn_spdy[drag_id] = 0;
							if (move_sts == 2)	{
								drag_start_x[drag_id] = wkx2 + drag_start_x[drag_id];
								drag_start_y[drag_id] = wky2 + drag_start_y[drag_id];
							}
						}
					}
				}
				if (key_val >= 6 && key_val <= 9)	{
					// Vertical key speeds in the 65535 fixed point: values 6 to 9 scroll negative
					// and values 14 to KEY_DIR_3 positive, each step adding 10 pixels per call to
					// KEY_DIR_6.
					drag_btn_spdy[drag_id] = -(KEY_DIR_6 + (key_val - 6) * 10) * 65535;
					drag_btn_addy[drag_id] = wky2;
				}
				// キーによる動き
				else if (key_val >= 14 && key_val <= KEY_DIR_3)	{
					drag_btn_spdy[drag_id] = (KEY_DIR_6 + (key_val - 14) * 10) * 65535;
					drag_btn_addy[drag_id] = wky2;
				}
			}
		}
		
		// Taken before add_idx, so this is the committed start; list_idx wraps once past ln and
		// stays unchanged while a partial offset remains.
		list_start = drag_btn_idx[drag_id];
		if (wkx == 0 && wky == 0)	{
			list_idx = list_start + drag_btn_select_idx[drag_id];
			if (list_idx >= ln)	{
				list_idx = list_idx - ln;
			}
		}
		// Stored for dram_button_draw_ctrl.
		drag_btn_add_idx[drag_id] = add_idx;
		drag_btn_add_posx[drag_id] = wkx;
		drag_btn_add_posy[drag_id] = wky;

		return (ret_val);
	}
	
	/// <summary>
	/// Applies the state left by dram_button_ctrl for drawing. While the list is dragged (stat 1)
	/// or animating, it returns 1, shifts x (mode 0) or y (other modes) by the sub-cell offset, and
	/// gives list_start with add_idx included, which is not wrapped and so may fall outside
	/// 0..ln-1. Otherwise it returns 0 with x and y unchanged and the committed start index.
	/// </summary>
	private	int	dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)	{
		int		oy;
		int		sx=0;
		int		flg;
		int		ln, r, g;
		GameLib		gp = this.gameLibWork;

		
		if (drag_set_flg[drag_id] == 0)	{
			return (0);
		}

		ln = drag_btn_list_all_num[drag_id];
		r = drag_btn_retu[drag_id];
		g = drag_btn_gyo[drag_id];
		
		oy = drag_btn_idx[drag_id];
		oy += drag_btn_add_idx[drag_id];
		if (drag_btn_mode[drag_id] == 0)	{
			sx = g;
			if (drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0
				|| drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0
				|| drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)	{
				sx++;
			}
		}
		else	{
			
			sx = g * r;
			if (drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0
				|| drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0
				|| drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)	{
				sx += r;
			}
		}
		
		int d=0, e=0;
		flg = 0;
		if (drag_btn_stat[drag_id] == 1 || drag_btn_spdx[drag_id] != 0
			|| drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0
			|| drag_btn_hoseiy[drag_id] != 0)	{
			// The offset applies only along the scroll axis.
			if (drag_btn_mode[drag_id] == 0)	{
				d = drag_btn_add_posx[drag_id];
			}
			else	{
				e = drag_btn_add_posy[drag_id];
			}
			flg = 1;
		}
		if (flg != 0 || drag_btn_stat[drag_id] == 1)	{
			x = x + d;
			y = y + e;
			list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
			return (1);
		}
		list_start = drag_btn_idx[drag_id];
		return (0);
	}
	
	/// <summary>
	/// Detects a flick by finger 0 that begins inside the st box (touch minus screen_ofx/ofy, edges
	/// excluded). On release, before flick_time reaches 10, and with a move over KEY_DIR_6 on
	/// either axis, it returns 0 right, 2 left, 1 toward smaller y or 3 toward larger y. The larger
	/// axis wins and ties go horizontal; every other call returns -1.
	/// </summary>
	public int flick_chk(int key_idx, int x, int y, int wh, int ht, int st_x, int st_y, int st_wh, int st_ht)	{
		int	wkx, wky;
		int	ret_val = -1;
		int	key_no;
		
		key_no = key_idx - KEY_DIR_ANA_ALL;
		flick_end_flg = 0;
		// Any DEF_KEY_MOVE key cancels a flick in progress.
		if ((gameLibWork.joy & DEF_KEY_MOVE) != 0)	{
			flick_start_x[key_no] = -1;
			flick_start_y[key_no] = -1;
			flick_time[key_no] = 0;
			return (-1);
		}
		if (touch_pos_x[0] != -1)	{
			wkx = touch_pos_x[0];
			wky = touch_pos_y[0];
			if (wkx - screen_ofx > st_x && wkx - screen_ofx < st_x + st_wh
				&& wky - screen_ofy > st_y && wky - screen_ofy < st_y + st_ht)	{
				// The start is recorded only on the first inside call.
				if (flick_time[key_no] == 0)	{
					flick_start_x[key_no] = wkx;
					flick_start_y[key_no] = wky;
				}
				flick_time[key_no] = 1;
			}
			else	{
				if (flick_time[key_no] < 10)	{
					flick_time[key_no]++;
				}
			}
		}
		else	{
			if (flick_start_x[key_no] >= 0 && flick_time[key_no] < 10
				&& last_touch_pos_x[0] != -1)	{
				int	sa_x, sa_y;
				
				// With start (100,200) and last (160,210), sa_x 60 beats sa_y 10 and start minus
				// last is negative, so the result is 0 if 60 exceeds KEY_DIR_6.
				sa_x =  flick_start_x[key_no] - last_touch_pos_x[0];
				if (sa_x < 0)	sa_x *= -1;
				sa_y = flick_start_y[key_no] - last_touch_pos_y[0];
				if (sa_y < 0)	sa_y *= -1;
				if (sa_x > KEY_DIR_6 || sa_y > KEY_DIR_6)	{
					if (sa_x >= sa_y)	{
						ret_val = 2;
						if (flick_start_x[key_no] - last_touch_pos_x[0] < 0)	{
							ret_val = 0;
						}
					}
					else	{
						ret_val = 1;
						if (flick_start_y[key_no] - last_touch_pos_y[0] < 0)	{
							ret_val = 3;
						}
					}
				}
				flick_end_flg = 1;
			}
			// The slot is reset on every release call, flick or not.
			flick_start_x[key_no] = -1;
			flick_start_y[key_no] = -1;
			flick_time[key_no] = 0;
		}
		return (ret_val);
	}
	
	/// <summary>
	/// Returns key and touch input to idle: analog direction, repeat counters, touch state via
	/// touch_ctrl_init, both key buffer slots with off set to -1, and for each of KEY_ALL_WORK_IDX
	/// entries the button mapping, analog values, set-move positions and proc flags.
	/// </summary>
	private void	key_buf_clear()	{
		shared_data.analog_key_dir_flg = 0;
		shared_data.analog_key_dir_flg_old = 0;
		shared_data.analog_key_dir_idx_old = 0;
		sys_key_old_cnt = 0;
		sys_key_old_cnt_w = 0;
		
		touch_ctrl_init ();
		
		sys_on_key_buff[0] = 0;
		sys_off_key_buff[0] = -1;
		sys_on_key_buff[1] = 0;
		sys_off_key_buff[1] = -1;
		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;
		up_sys_key_buff[0] = 0;
		up_sys_key_buff[1] = 0;
		sys_key_buff_idx = 0;
		for (int i=0; i<KEY_ALL_WORK_IDX; ++i)	{
			for (int j=0; j<8; ++j)	{
				sys_button_key[i,j] = -1;
			}
			sys_key_ana[i,0] = 0;
			sys_key_ana[i,1] = 0;
			for (int j=0; j<3; ++j)	{
				for (int k=0; k<2; ++k)	{
					sys_button_set_move[i, j, k] = -1;
				}
			}
			sys_key_proc[i] = sys_key_draw_proc[i] = 0;
			sys_button_set_idx[i] = -1;
			// check_dim_csr_idx reads this column, so after a clear it yields -1.
			sys_button_key[i, KEY_DIR_SC_UP] = -1;
		}
		for (int i=0; i<3; ++i)	{
			old_mv_x[i] = old_mv_y[i] = old_mv_x2[i] = old_mv_y2[i] = -1;
		}
	}
	
	/// <summary>
	/// All three finger slots restart idle whether detection is being enabled or disabled.
	/// </summary>
	private void	double_touch_init(bool mode)	{
		double_touch_chk_flg = mode;
		for (int i=0; i<3; ++i)	{
			double_touch_chk_time[i] = 0;
			double_touch_stat[i] = 0;
		}
	}
	
	/// <summary>
	/// tid 0 to 2 checks one finger; any other value checks all three. True only until the next
	/// double_touch_ctrl call, which clears state 2.
	/// </summary>
	private	bool	double_touch_chk(int tid)	{
		bool	ret;
		
		ret = false;
		if (double_touch_chk_flg)	{
			if (tid >= 0 && tid < 3)	{
				if (double_touch_stat[tid] == 2)	{
					ret = true;
				}
			}
			else	{
				for (int i=0; i<3; ++i)	{
					if (double_touch_stat[i] == 2)	{
						ret = true;
						break;
					}
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Per finger id, a first Began starts a 0.3 second real-time window and a second Began inside
	/// it sets state 2; ids 3 and above are ignored. An expired window is only noticed when that
	/// finger touches again, and a Began then starts a new window.
	/// </summary>
	private	void	double_touch_ctrl()	{
		int	tid;
		
		if (double_touch_chk_flg)	{
			// State 2 lasts one call.
			for (int i=0; i<3; ++i)	{
				if (double_touch_stat[i] == 2)	{
					double_touch_stat[i] = 0;
				}
			}
			int c = Input.touchCount;
			for (int i = 0; i < c; i++) {
				Touch ti = Input.GetTouch (i);
				tid = ti.fingerId;
				if (tid < 3)	{
					if (double_touch_stat[tid] == 1)	{
						if (Time.realtimeSinceStartup - double_touch_chk_time[tid] < 0.3f)	{
							if (ti.phase == TouchPhase.Began)	{
								double_touch_stat[tid] = 2;
								double_touch_chk_time[tid] = 0;
							}
						}
						else	{
							double_touch_stat[tid] = 0;
							double_touch_chk_time[tid] = 0;
							if (ti.phase == TouchPhase.Began)	{
								double_touch_stat[tid] = 1;
								double_touch_chk_time[tid] = Time.realtimeSinceStartup;
							}
						}
					}
					else	{
						if (ti.phase == TouchPhase.Began)	{
							double_touch_stat[tid] = 1;
							double_touch_chk_time[tid] = Time.realtimeSinceStartup;
						}
					}
				}
			}
		}
	}
	
	//タッチのidxまでの移動範囲を指定する
	private void touch_move_chk_area_set(int idx, int wx, int wy, int wx2, int wy2, int mode)	{
		touch_move_chk_area_wx[idx] = wx;
		touch_move_chk_area_wy[idx] = wy;
		touch_move_chk_area_wx2[idx] = wx2;
		touch_move_chk_area_wy2[idx] = wy2;
		
		if (mode != 0)	{
			touch_move_chk_area_wx[idx] += first_touch_pos_x[idx];
			touch_move_chk_area_wy[idx] += first_touch_pos_y[idx];
			touch_move_chk_area_wx2[idx] += first_touch_pos_x[idx];
			touch_move_chk_area_wy2[idx] += first_touch_pos_y[idx];
		}
	}
	
	//タッチした座標が移動範囲が外れたかどうかチェックする
	//外れたら方向(1～4)を、外れていなかったら0を返す
	private int touch_move_chk_area_ctrl(int idx, int mode)	{
		int	ret_val;
		
		ret_val = 0;
		if (mode == 0)	{
			if (touch_move_chk_area_wx[idx] > touch_pos_x[idx])	{
				ret_val = 3;
			}
			else if (touch_move_chk_area_wx2[idx] < touch_pos_x[idx])	{
				ret_val = 4;
			}
			else if (touch_move_chk_area_wy[idx] > touch_pos_y[idx])	{
				ret_val = 1;
			}
			else if (touch_move_chk_area_wy2[idx] < touch_pos_y[idx])	{
				ret_val = 2;
			}
		}
		else	{
			if (touch_move_chk_area_wx[idx] > last_touch_pos_x[idx])	{
				ret_val = 3;
			}
			else if (touch_move_chk_area_wx2[idx] < last_touch_pos_x[idx])	{
				ret_val = 4;
			}
			else if (touch_move_chk_area_wy[idx] > last_touch_pos_y[idx])	{
				ret_val = 1;
			}
			else if (touch_move_chk_area_wy2[idx] < last_touch_pos_y[idx])	{
				ret_val = 2;
			}
		}
		return ret_val;
	}
	
	//タッチした位置判定を初期化する
	//（タッチ上げたとき）
	private void	touch_move_chk_area_init(int idx)	{
		int	wkx, wkx2;
		
		wkx = wkx2 = 0;
		// idx -1 clears all three slots; otherwise only that one.
		if (idx != -1)	{
			wkx = idx;
			wkx2 = idx + 1;
		}
		else	{
			wkx2 = 3;
		}
		for (int i=wkx; i<wkx2; ++i)	{
			touch_move_chk_area_wx[i] = 0;
			touch_move_chk_area_wy[i] = 0;
			touch_move_chk_area_wx2[i] = 0;
			touch_move_chk_area_wy2[i] = 0;
		}
	}

	//初期化
	private	void	dim_key_work_init()	{
		// check_dim_csr_idx indexes these rows, so this must run first.
		for (int i=0; i<10; ++i)	{
			check_key_dim_tbl[i] = new int[10];
		}
	}
	
	//リリース
	private void	dim_key_work_free()	{
		// check_dim_csr_idx must not run until dim_key_work_init allocates the rows again.
		for (int i=0; i<10; ++i)	{
			check_key_dim_tbl[i] = null;
		}
	}
	
	//メニューのリセット
	private	void	dim_key_reset()	{
		// Clears key wait, cursor offsets and their previous copies; the cursor selection is kept.
		sys_key_flg = sys_key_wait = 0;
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
	}
	
	//メッセージウインドウで入力できるようにするためのもの
	private	void	check_dim_key_init()	{
		// Min trackers start at 9999 and the min index at -1 before input in the message window
		// begins.
		check_key_dim_sx = check_key_dim_sy = 0;
		check_key_dim_min_x = check_key_dim_min_y = 9999;
		check_key_dim_min_idx = -1;
		
		sys_menu_csr_select = 0;
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
		check_dim_key_csr_init();
		dim_key_flg = 0;
		
		icade_btn_num = icade_btn_num_trg = -1;
		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;
		
		menu_ok_wait = 0;
	}
	
	private	void	check_dim_key_csr_init()	{
		check_dim_key_csr_x = check_dim_key_csr_y = 0;
		// -1 means no cursor number is set; check_dem_key_csr_pos_set stores one together with a
		// wait.
		check_dim_key_csr_num = -1;
		check_dim_key_csr_num_chg_wait = 0;
	}
	
	/// <summary>
	/// Records only the cursor number and its change wait.
	/// </summary>
	private	void	check_dem_key_csr_pos_set(int num, int wait)	{
		check_dim_key_csr_num = num;
		check_dim_key_csr_num_chg_wait = wait;
	}
	
	/// <summary>
	/// Reads the table cell at cursor x and y, then returns the KEY_DIR_SC_UP column of
	/// sys_button_key for that entry; the table must be allocated and the cell must hold a valid
	/// key index.
	/// </summary>
	private	int	check_dim_csr_idx()	{
		int	ret_val;
		
		ret_val = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
		ret_val = (int)sys_button_key[ret_val, KEY_DIR_SC_UP];
		return (ret_val);
	}
}
