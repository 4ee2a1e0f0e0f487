/*
 * Turns raw touch positions into scrolling for up to three independent drag slots indexed by
 * drag_id. drag_ctrl runs each frame and reports one of several outcomes: nothing yet, a drag in
 * progress, a tap on a key-area cell, a flick code, or key input taking over. drag_button_ctrl
 * calls it and turns the displacement into a first-visible index (drag_btn_idx) plus a pixel
 * remainder, keeping inertia in drag_btn_spd* and a settling offset in drag_btn_hosei*.
 * drag_button_draw_ctrl then applies the stored remainder when drawing. Each routine does nothing
 * while drag_set_flg for the slot is zero, and drag_button_init or dram_roll_init must fill a
 * slot's list geometry first.
 */
using System;
using UnityEngine;
using Random = System.Random;


public partial class gameSystem
{
	/// <summary>
	/// Whole-item offset found by the last drag_button_ctrl call; drag_button_draw_ctrl adds it to
	/// drag_btn_idx to get the first drawn item.
	/// </summary>
	public int[] drag_btn_add_idx = new int[3];
	/// <summary>
	/// Pixel remainder left after whole items are taken out; drag_button_draw_ctrl shifts the
	/// drawing by it.
	/// </summary>
	public int[] drag_btn_add_posx = new int[3];
	public int[] drag_btn_add_posy = new int[3];
	/// <summary>
	/// Position built up during inertia: each frame it grows by the matching drag_btn_spd value
	/// divided by 65535.
	/// </summary>
	public int[] drag_btn_addx = new int[3];
	public int[] drag_btn_addy = new int[3];
	public int[] drag_btn_gyo = new int[3];
	/// <summary>
	/// Step added to drag_btn_hoseix each frame until that offset is cleared; its sign is always
	/// opposite to the offset, so the offset shrinks toward zero.
	/// </summary>
	public int[] drag_btn_hosei_addx = new int[3];
	public int[] drag_btn_hoseix = new int[3];
	public int[] drag_btn_hoseiy = new int[3];
	public int[] drag_btn_mode = new int[3];
	public int[] drag_btn_retu = new int[3];
	/// <summary>
	/// Inertia speed in fixed point (65535 per pixel per frame); it drops to 85% each frame.
	/// </summary>
	public int[] drag_btn_spdx = new int[3];
	public int[] drag_btn_spdy = new int[3];
	/// <summary>
	/// drag_ctrl's result for this frame, with KEY_DIR_5 stored as 0.
	/// </summary>
	public int[] drag_btn_stat = new int[3];
	public int[] drag_btn_width = new int[3];
	public int[] drag_end_x = new int[3];
	public int[] drag_end_y = new int[3];
	/// <summary>
	/// Which of the three touch slots owns this drag, or -1 when none does.
	/// </summary>
	public int[] drag_idx = new int[3];
	/// <summary>
	/// The key-area grid counts cells row by row: cell i sits at column i % drag_key_area_xlen and
	/// row i / drag_key_area_xlen, spaced by these steps.
	/// </summary>
	public int[] drag_key_area_addx = new int[3];
	public int[] drag_key_area_addy = new int[3];
	public int[] drag_key_area_xlen = new int[3];
	/// <summary>
	/// 0 until the touch has moved at least dist from its start, then 1 until release.
	/// </summary>
	public int[] drag_mode = new int[3];
	public int[] drag_set_flg = new int[3];
	public int[] drag_start_x = new int[3];
	public int[] drag_start_y = new int[3];
	/// <summary>
	/// Frames the drag has been held, capped at 100; compared with flick_time on release.
	/// </summary>
	public int[] drag_time = new int[3];
	/// <summary>
	/// Returns 0 when idle or still below the move threshold, 1 while dragging, KEY_DIR_5 when key
	/// input is held, KEY_DIR_4 when a tap lands on a key-area cell (index in key_on_area), or a
	/// flick code on a quick release. move_add_pos_* is the displacement from the drag start, and
	/// move_ofs_* is the point relative to the area's top-left corner (-1 when unused).
	/// </summary>
	public int drag_ctrl(int drag_id, out int move_add_pos_x, out int move_add_pos_y, out int key_on_area, out int move_ofs_x, out int move_ofs_y, bool flick_on, int flick_time, int dist)
	{
		int i;
		int i2;
		int i3;
		int i6;
		int i7;
		int i11;
		int result = 0;
		move_add_pos_x = 0;
		move_add_pos_y = 0;
		key_on_area = -1;
		move_ofs_x = -1;
		move_ofs_y = -1;
		if(drag_set_flg[drag_id] == 0)
		{
			return 0;
		}
		// While drag_wait counts down, input is ignored and no drag state changes.
		if(drag_wait[drag_id] > 0)
		{
			(drag_wait[drag_id])--;
			return 0;
		}
		int i16 = drag_area_x[drag_id];
		int i17 = drag_area_y[drag_id];
		int i18 = drag_area_wh[drag_id];
		int i19 = drag_area_ht[drag_id];
		int i20 = drag_area_x2[drag_id];
		int i21 = drag_area_y2[drag_id];
		int i22 = drag_area_wh2[drag_id];
		int i23 = drag_area_ht2[drag_id];
		drag_reset_flg[drag_id] = 0;
		// Key movement cancels any touch drag, so a stale drag cannot resume when the key is
		// released.
		if((gameLibWork.joy & DEF_KEY_MOVE) != 0)
		{
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_idx[drag_id] = -1;
			drag_mode[drag_id] = 0;
			drag_time[drag_id] = 0;
			return KEY_DIR_5;
		}
		for(i = 0; i < 3; i++)
		{
			// A touch slot qualifies only if it is set now and last_touch_pos_x is -1, it is the
			// owning slot (or nothing owns the drag), and either its first touch lay strictly
			// inside the primary area or, once owned, its current point lies inside the second
			// area.
			if(touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1 && ((drag_idx[drag_id] == -1 || drag_idx[drag_id] == i) && (first_touch_pos_x[i] > i16 && first_touch_pos_x[i] < i16 + i18 && first_touch_pos_y[i] > i17 && first_touch_pos_y[i] < i17 + i19 || (drag_idx[drag_id] != - 1 && touch_pos_x[i] > i20 && touch_pos_x[i] < i20 + i22 && touch_pos_y[i] > i21 && touch_pos_y[i] < i21 + i23))))
			{
				break;
			}
		}
		if(i < 3)
		{
			drag_idx[drag_id] = i;
			if(drag_time[drag_id] < 100)
			{
				(drag_time[drag_id])++;
			}
			i2 = touch_pos_x[i];
			i3 = touch_pos_y[i];
			drag_end_x[drag_id] = i2;
			drag_end_y[drag_id] = i3;
			move_ofs_x = i2 - i16;
			move_ofs_y = i3 - i17;
			// The first qualifying frame only records the start point, so the displacement stays
			// 0.
			if(drag_start_x[drag_id] == -1)
			{
				drag_start_x[drag_id] = i2;
				drag_start_y[drag_id] = i3;
			}
			else
			{
				move_add_pos_x = i2 - drag_start_x[drag_id];
				move_add_pos_y = i3 - drag_start_y[drag_id];
				if(drag_mode[drag_id] == 0)
				{
					// Movement is hidden until it reaches dist, so a tap does not scroll; with
					// dist 10, a 6 px wobble still reports 0,0.
					if(get_distance(drag_start_x[drag_id], drag_start_y[drag_id], i2, i3) >= dist)
					{
						drag_mode[drag_id] = 1;
					}
					else
					{
						move_add_pos_x = 0;
						move_add_pos_y = 0;
					}
				}
			}
			result = drag_mode[drag_id];
		}
		else
		{
			// Released without ever passing dist counts as a tap, which is tested against the
			// key-area grid at the last touched point.
			if(drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1)
			{
				move_ofs_x = drag_end_x[drag_id] - i16;
				move_ofs_y = drag_end_y[drag_id] - i17;
				if(drag_key_area_max[drag_id] > 0)
				{
					i16 += drag_key_area_ofx[drag_id];
					i17 += drag_key_area_ofy[drag_id];
					i11 = drag_key_area_max[drag_id];
					for(i = 0; i < i11; i++)
					{
						// Example: xlen 3, addx 80, addy 60, cell i=4 sits at column 1, row 1, so
						// it is hit when x lies strictly between ofx+80 and ofx+80+width and y
						// strictly between ofy+60 and ofy+60+height.
						if(drag_end_x[drag_id] > i16 + i % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id] && drag_end_x[drag_id] < i16 + i % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id] + drag_key_area_width[drag_id] && drag_end_y[drag_id] > i17 + i / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id] && drag_end_y[drag_id] < i17 + i / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id] + drag_key_area_height[drag_id])
						{
							key_on_area = i;
							break;
						}
					}
					if(key_on_area >= 0)
					{
						result = KEY_DIR_4;
					}
				}
			}
			else if(flick_on && drag_time[drag_id] < flick_time && drag_mode[drag_id] == 1)
			{
				for(i = 0; i < 3; i++)
				{
					if(last_touch_pos_x[i] != -1 && drag_idx[drag_id] == i)
					{
						break;
					}
				}
				if(i < 3)
				{
					// Absolute distance from the start to the release point on each axis, reduced
					// by any drag_sub_dist amount.
					i6 = drag_start_x[drag_id] - last_touch_pos_x[i];
					if(i6 < 0)
					{
						i6 *= -1;
					}
					i7 = drag_start_y[drag_id] - last_touch_pos_y[i];
					if(i7 < 0)
					{
						i7 *= -1;
					}
					if(drag_sub_dist_x[drag_id] != 0)
					{
						i6 -= drag_sub_dist_x[drag_id];
					}
					if(drag_sub_dist_y[drag_id] != 0)
					{
						i7 -= drag_sub_dist_y[drag_id];
					}
					// The longer axis picks the base code: 10 for a move left, 2 for right, 6 for
					// up, 14 for down. Then 3, 2 or 1 is added for more than 100, 70 or KEY_DIR_16
					// px; a 80 px move left gives 12.
					if(i6 > KEY_DIR_6 || i7 > KEY_DIR_6)
					{
						if(i6 >= i7)
						{
							result = 10;
							if(drag_start_x[drag_id] - last_touch_pos_x[i] < 0)
							{
								result = 2;
							}
							if(i6 > 100)
							{
								result += 3;
							}
							else if(i6 > 70)
							{
								result += 2;
							}
							else if(i6 > KEY_DIR_16)
							{
								result++;
							}
						}
						else
						{
							result = 6;
							if(drag_start_y[drag_id] - last_touch_pos_y[i] < 0)
							{
								result = 14;
							}
							if(i7 > 100)
							{
								result += 3;
							}
							else if(i7 > 70)
							{
								result += 2;
							}
							else if(i7 > KEY_DIR_16)
							{
								result++;
							}
						}
					}
				}
				// A flick also reports its whole displacement so the caller can keep the list
				// where the finger left it.
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
			}
			else if(drag_mode[drag_id] == 1)
			{
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
				move_ofs_x = drag_end_x[drag_id] - i16;
				move_ofs_y = drag_end_y[drag_id] - i17;
			}
			// Every release clears ownership, start point and timers, so the next touch starts a
			// new drag.
			drag_idx[drag_id] = -1;
			drag_time[drag_id] = 0;
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_sub_dist_x[drag_id] = 0;
			drag_sub_dist_y[drag_id] = 0;
			drag_mode[drag_id] = 0;
		}
		return result;
	}
	/// <summary>
	/// Sets the list geometry (item size, total count, visible rows in drag_btn_gyo, items per row
	/// in drag_btn_retu, first index) and clears all motion state.
	/// </summary>
	private void drag_button_init(int drag_id, int mode, int width, int height, int list_all_num, int dsp_max, int retu, int idx)
	{
		drag_btn_mode[drag_id] = mode;
		drag_btn_width[drag_id] = width;
		drag_btn_height[drag_id] = height;
		drag_btn_list_all_num[drag_id] = list_all_num;
		drag_btn_retu[drag_id] = retu;
		drag_btn_gyo[drag_id] = dsp_max;
		drag_btn_stat[drag_id] = 0;
		drag_btn_idx[drag_id] = idx;
		drag_btn_add_idx[drag_id] = 0;
		drag_btn_spdx[drag_id] = 0;
		drag_btn_spdy[drag_id] = 0;
		drag_btn_addx[drag_id] = 0;
		drag_btn_addy[drag_id] = 0;
		drag_btn_hoseix[drag_id] = 0;
		drag_btn_hoseiy[drag_id] = 0;
		drag_btn_hosei_addx[drag_id] = 0;
		drag_btn_hosei_addy[drag_id] = 0;
		drag_btn_add_posx[drag_id] = 0;
		drag_btn_add_posy[drag_id] = 0;
	}
	private void drag_button_idx_chk(int drag_id, int list_start)
	{
		if(drag_set_flg[drag_id] == 0)
		{
			return;
		}
		// The caller's list_start is taken only when the slot is fully at rest, so an outside
		// index change never fights a scroll in progress.
		if(drag_btn_stat[drag_id] == 0 && drag_btn_spdx[drag_id] == 0 && drag_btn_spdy[drag_id] == 0 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 && list_start != drag_btn_idx[drag_id])
		{
			drag_btn_idx[drag_id] = list_start;
		}
	}
	// ドラッグ操作中の時は1になる
	private int drag_button_stat_chk(int drag_id)
	{
		int result = 0;
		if(drag_set_flg[drag_id] == 0)
		{
			return 0;
		}
		// A KEY_DIR_4 status (tap on a key cell) does not count as motion; any other status, any
		// inertia or any pending offset does.
		if(drag_btn_stat[drag_id] != 0 && drag_btn_stat[drag_id] != KEY_DIR_4 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
		{
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Returns the tapped key-cell index, or -1. It writes drag_btn_idx back to list_start, and
	/// once the list has settled it moves list_idx so it stays inside the visible window.
	/// </summary>
	private int drag_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, int dist)
	{
		int i;
		int pos_x;
		int pos_y;
		int key_on_area;
		int ofs_x;
		int ofs_y;
		int i2 = 0;
		int i3;
		int i4;
		int i5;
		int i6;
		int i7;
		int i8;
		int i9;
		int i10;
		int i11 = -1;
		int i12;
		int i13 = 0;
		int i14 = 0;
		int i15 = 0;
		if(drag_set_flg[drag_id] == 0)
		{
			return -1;
		}
		i5 = drag_btn_width[drag_id];
		i6 = drag_btn_height[drag_id];
		i7 = drag_btn_list_all_num[drag_id];
		i8 = drag_btn_retu[drag_id];
		i9 = drag_btn_gyo[drag_id];
		drag_btn_stat[drag_id] = 0;
		// The flick window is fixed at 7 frames here.
		i = drag_ctrl(drag_id, out pos_x, out pos_y, out key_on_area, out ofs_x, out ofs_y, flick_on, 7, dist);
		// Stops early when key input is held and nothing is settling, when every item already fits
		// (drag_btn_list_all_num <= rows*retu) and this is not a tap, or when the tapped cell lies
		// past the end of the list.
		if(i == KEY_DIR_5 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 || (i7 <= i9 * i8 && i != KEY_DIR_4 || i == KEY_DIR_4 && drag_btn_idx[drag_id] + key_on_area >= i7))
		{
			return -1;
		}
		// Key input with an offset still pending goes on settling as if idle.
		if(i == KEY_DIR_5)
		{
			i = 0;
		}
		drag_btn_stat[drag_id] = i;
		i4 = 0;
		if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
		{
			// A new touch during inertia stops it; the built-up offset is carried through i13 so
			// the content does not jump.
			if(drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)
			{
				i2 = 1;
				i13 = 1;
				i14 = drag_btn_addx[drag_id];
				i15 = drag_btn_addy[drag_id];
				drag_btn_spdx[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				drag_btn_addx[drag_id] = 0;
				drag_btn_addy[drag_id] = 0;
			}
			else if(drag_btn_spdx[drag_id] != 0)
			{
				// Example: speed 20*65535 moves 20 px this frame, and the speed then drops to
				// 17*65535.
				drag_btn_addx[drag_id] += drag_btn_spdx[drag_id] / 65535;
				drag_btn_spdx[drag_id] = drag_btn_spdx[drag_id] * 85 / 100;
				pos_x = drag_btn_addx[drag_id];
				// Once the step is under 5 px a frame, the built-up offset is split into whole
				// items plus a remainder that settles.
				if(drag_btn_spdx[drag_id] / 65535 < 5 && drag_btn_spdx[drag_id] / 65535 > -5)
				{
					drag_btn_addx[drag_id] = 0;
					drag_btn_spdx[drag_id] = 0;
					int i16 = pos_x;
					pos_x = 0;
					//　右にスクロール
					if(i16 < 0 && drag_btn_idx[drag_id] < i7 - i9)
					{
						// Moved left by 230 with width 100: the index goes up by 2. The remainder
						// 30 is not over half, so hoseix becomes -30 and creeps back by +10 a
						// frame. A remainder of 70 would add one more item and settle from +30
						// instead.
						drag_btn_idx[drag_id] += i16 * -1 / i5;
						if(drag_btn_idx[drag_id] > i7 - i9)
						{
							drag_btn_idx[drag_id] = i7 - i9;
						}
						else
						{
							if(i16 * -1 % i5 > i5 / 2)
							{
								drag_btn_idx[drag_id] += 1;
								i16 = i5 + i16 % i5;
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = i16 % i5;
							pos_x = drag_btn_hoseix[drag_id];
							i2 = 1;
						}
					}
						//　左にスクロール
					else if(i16 > 0 && drag_btn_idx[drag_id] > 0)
					{
						// Moved right by 230: the index first drops by 3 and i16 becomes -70.
						// Because 70 is over half, one item is added back and hoseix becomes 30,
						// giving a net change of -2.
						drag_btn_idx[drag_id] += i16 * -1 / i5 - 1;
						i16 = i16 % i5 - i5;
						if(drag_btn_idx[drag_id] < 0)
						{
							drag_btn_idx[drag_id] = 0;
						}
						else
						{
							if(i16 * -1 % i5 > i5 / 2)
							{
								drag_btn_idx[drag_id] += 1;
								i16 = i5 + i16 % i5;
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = i16 % i5;
							pos_x = drag_btn_hoseix[drag_id];
							i2 = 1;
						}
					}
				}
				else
				{
					i2 = 1;
				}
			}
			else
			{
				drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;
				drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85 / 100;
				pos_y = drag_btn_addy[drag_id];
				if(drag_btn_spdy[drag_id] / 65535 < 5 && drag_btn_spdy[drag_id] / 65535 > -5)
				{
					// The vertical settling step comes from the leftover speed, and is at least 1
					// px a frame.
					int i17 = drag_btn_spdy[drag_id] / 65535;
					if(i17 < 0)
					{
						i17 *= -1;
					}
					else if(i17 == 0)
					{
						i17 = 1;
					}
					drag_btn_addy[drag_id] = 0;
					drag_btn_spdy[drag_id] = 0;
					int i18 = pos_y;
					pos_y = 0;
					//　下にスクロール
					if(i18 < 0 && drag_btn_idx[drag_id] < i7 - i9 * i8)
					{
						// Vertical moves count whole rows and scale them by drag_btn_retu so the
						// index stays at the start of a row.
						drag_btn_idx[drag_id] += i18 * -1 / i6 * i8;
						if(drag_btn_idx[drag_id] > i7 - i9 * i8)
						{
							drag_btn_idx[drag_id] = i7 - i9 * i8;
						}
						else
						{
							drag_btn_idx[drag_id] += i8;
							i18 = i6 + i18 % i6;
							drag_btn_hosei_addy[drag_id] = -i17;
							drag_btn_hoseiy[drag_id] = i18 % i6;
							pos_y = drag_btn_hoseiy[drag_id];
						}
						i2 = 1;
					}
						//　上にスクロール
					else if(i18 > 0 && drag_btn_idx[drag_id] > 0)
					{
						drag_btn_idx[drag_id] += i18 * -1 / i6 * i8 - i8;
						i18 = i18 % i6 - i6;
						if(drag_btn_idx[drag_id] < 0)
						{
							drag_btn_idx[drag_id] = 0;
						}
						else
						{
							drag_btn_hosei_addy[drag_id] = i17;
							drag_btn_hoseiy[drag_id] = i18 % i6;
							pos_y = drag_btn_hoseiy[drag_id];
						}
						i2 = 1;
					}
				}
				else
				{
					i2 = 1;
				}
			}
		}
		else if(drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
		{
			// Touching during settling cancels it, and the pending offset is carried into the new
			// drag through i13.
			if(drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)
			{
				i2 = 1;
				i13 = 2;
				i14 = drag_btn_hoseix[drag_id];
				i15 = drag_btn_hoseiy[drag_id];
				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;
			}
			else
			{
				if(drag_btn_hoseix[drag_id] != 0)
				{
					drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
					i3 = drag_btn_hoseix[drag_id];
					if(i3 < 0)
					{
						i3 *= -1;
					}
					//	戻し量が残り少なくなったら戻し量を削除
					if(i3 < 10 || i3 >= i5)
					{
						drag_btn_hoseix[drag_id] = 0;
						drag_btn_hosei_addx[drag_id] = 0;
					}
					pos_x = drag_btn_hoseix[drag_id];
					i2 = 1;
				}
				if(drag_btn_hoseiy[drag_id] != 0)
				{
					drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
					i3 = drag_btn_hoseiy[drag_id];
					if(i3 < 0)
					{
						i3 *= -1;
					}
					//	戻し量が残り少なくなったら戻し量を削除
					i10 = drag_btn_hosei_addy[drag_id];
					if(i10 < 0)
					{
						i10 *= -1;
					}
					// The vertical offset is cleared once it is smaller than its own step or
					// reaches a full item height.
					if(i3 < i10 || i3 >= i6)
					{
						drag_btn_hoseiy[drag_id] = 0;
						drag_btn_hosei_addy[drag_id] = 0;
					}
					pos_y = drag_btn_hoseiy[drag_id];
					i2 = 1;
				}
			}
		}
		else if(i == 0)
		{
			// After a plain drag ends, the displacement is snapped to whole items, with a settling
			// remainder, just as when inertia stops.
			if(pos_x != 0 || pos_y != 0)
			{
				int i16 = pos_x;
				int i18 = pos_y;
				pos_x = 0;
				pos_y = 0;
				//横方向リスト表示モード
				if(drag_btn_mode[drag_id] == 0)
				{
					// 右にスクロール
					if(i16 < 0 && drag_btn_idx[drag_id] < i7 - i9)
					{
						drag_btn_idx[drag_id] += i16 * -1 / i5;
						if(drag_btn_idx[drag_id] > i7 - i9)
						{
							drag_btn_idx[drag_id] = i7 - i9;
						}
						else
						{
							if(i16 * -1 % i5 > i5 / 2)
							{
								drag_btn_idx[drag_id] += 1;
								i16 = i5 + i16 % i5;
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = i16 % i5;
							pos_x = drag_btn_hoseix[drag_id];
							i2 = 1;
						}
					}
						//左にスクロール
					else if(i16 > 0 && drag_btn_idx[drag_id] > 0)
					{
						drag_btn_idx[drag_id] += i16 * -1 / i5 - 1;
						i16 = i16 % i5 - i5;
						if(drag_btn_idx[drag_id] < 0)
						{
							drag_btn_idx[drag_id] = 0;
						}
						else
						{
							if(i16 * -1 % i5 > i5 / 2)
							{
								drag_btn_idx[drag_id] += 1;
								i16 = i5 + i16 % i5;
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = i16 % i5;
							pos_x = drag_btn_hoseix[drag_id];
							i2 = 1;
						}
					}
				}
					//縦方向リスト表示モード
				else
				{
					//	下にスクロール
					if(i18 < 0 && drag_btn_idx[drag_id] < i7 - i9 * i8)
					{
						drag_btn_idx[drag_id] += i18 * -1 / i6 * i8;
						if(drag_btn_idx[drag_id] > i7 - i9 * i8)
						{
							drag_btn_idx[drag_id] = i7 - i9 * i8;
						}
						else
						{
							drag_btn_idx[drag_id] += i8;
							i18 = i6 + i18 % i6;
							drag_btn_hosei_addy[drag_id] = -10;
							drag_btn_hoseiy[drag_id] = i18 % i6;
							pos_y = drag_btn_hoseiy[drag_id];
							i2 = 1;
						}
					}
						//上にスクロール
					else if(i18 > 0 && drag_btn_idx[drag_id] > 0)
					{
						drag_btn_idx[drag_id] += i18 * -1 / i6 * i8 - i8;
						i18 = i18 % i6 - i6;
						if(drag_btn_idx[drag_id] < 0)
						{
							drag_btn_idx[drag_id] = 0;
						}
						else
						{
							drag_btn_hosei_addy[drag_id] = 10;
							drag_btn_hoseiy[drag_id] = i18 % i6;
							pos_y = drag_btn_hoseiy[drag_id];
							i2 = 1;
						}
					}
				}
			}
		}
		else if(i >= 2 && i <= KEY_DIR_3)
		{
			i2 = 3;
		}
		else if(i == 1)
		{
			i2 = 2;
		}
			//キーエリアが選ばれた
		else if(i == KEY_DIR_4)
		{
			i11 = key_on_area;
		}
		// Carried-over offset is folded into the index, and the drag start is moved back by the
		// remainder through drag_ctrl_start_pos_set so the next frame goes on from the same spot.
		if(i13 != 0)
		{
			i2 = 1;
			//	横リスト
			if(drag_btn_mode[drag_id] == 0)
			{
				drag_btn_idx[drag_id] += i14 * -1 / i5;
				pos_x = i14 % i5;
				drag_ctrl_start_pos_set(drag_id, -pos_x, 0);
				//	縦リスト
			}
			else
			{
				drag_btn_idx[drag_id] += i15 * -1 / i6 * i8;
				pos_y = i15 % i6;
				drag_ctrl_start_pos_set(drag_id, 0, -pos_y);
			}
			drag_btn_stat[drag_id] = drag_mode[drag_id];
		}
		// Splits the displacement into whole items i4 and a pixel remainder, and clamps at either
		// end of the list.
		if(i2 != 0)
		{
			int i16 = pos_x;
			int i18 = pos_y;
			//横リスト
			if(drag_btn_mode[drag_id] == 0)
			{
				// 右にスクロール
				if(pos_x < 0)
				{
					i4 = pos_x * -1 / i5;
					pos_x %= i5;
					if(drag_btn_idx[drag_id] + i4 >= i7 - i9)
					{
						pos_x = 0;
						drag_btn_idx[drag_id] = i7 - i9;
						i4 = 0;
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;
						// When clamped during a drag, the start is moved to the current finger
						// point so that dragging back scrolls at once.
						if(i2 == 2)
						{
							drag_start_x[drag_id] = i16 + drag_start_x[drag_id];
							drag_start_y[drag_id] = i18 + drag_start_y[drag_id];
						}
					}
				}
					//左にスクロール
				else if(pos_x > 0)
				{
					i4 = pos_x * -1 / i5 - 1;
					pos_x = pos_x % i5 - i5;
					if(drag_btn_idx[drag_id] + i4 < 0)
					{
						pos_x = 0;
						drag_btn_idx[drag_id] = 0;
						i4 = 0;
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;
						if(i2 == 2)
						{
							drag_start_x[drag_id] = i16 + drag_start_x[drag_id];
							drag_start_y[drag_id] = i18 + drag_start_y[drag_id];
						}
					}
				}
				//	左右ドラッグされた
				if(i >= 10 && i <= KEY_DIR_SC_DN)
				{
					drag_btn_spdx[drag_id] = - (KEY_DIR_6 + (i - 10) * 10) * 65535;
					drag_btn_addx[drag_id] = i16;
				}
				else if(i >= 2 && i <= 5)
				{
					drag_btn_spdx[drag_id] = (KEY_DIR_6 + (i - 2) * 10) * 65535;
					drag_btn_addx[drag_id] = i16;
				}
				//縦リスト
			}
			else
			{
				//	下にスクロール
				if(pos_y < 0)
				{
					i4 = pos_y * -1 / i6 * i8;
					pos_y %= i6;
					// Rounds the item count up to full rows; 10 items in rows of 3 gives 12.
					i12 = (i7 + (i8 - 1)) / i8 * i8;
					if(drag_btn_idx[drag_id] + i4 >= i12 - i9 * i8)
					{
						pos_y = 0;
						drag_btn_idx[drag_id] = i12 - i9 * i8;
						i4 = 0;
						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;
						if(i2 == 2)
						{
							drag_start_x[drag_id] = i16 + drag_start_x[drag_id];
							drag_start_y[drag_id] = i18 + drag_start_y[drag_id];
						}
					}
				}
					//上にスクロール
				else if(pos_y > 0)
				{
					i4 = pos_y * -1 / i6 * i8 - i8;
					pos_y = pos_y % i6 - i6;
					if(drag_btn_idx[drag_id] + i4 < 0)
					{
						pos_y = 0;
						drag_btn_idx[drag_id] = 0;
						i4 = 0;
						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;
						if(i2 == 2)
						{
							drag_start_x[drag_id] = i16 + drag_start_x[drag_id];
							drag_start_y[drag_id] = i18 + drag_start_y[drag_id];
						}
					}
				}
				// Up flicks (6 to 9) give negative y speed and down flicks (14 up) positive y
				// speed.
				if(i >= 6 && i <= 9)
				{
					drag_btn_spdy[drag_id] = - (KEY_DIR_6 + (i - 6) * 10) * 65535;
					drag_btn_addy[drag_id] = i18;
				}
				else if(i >= 14 && i <= KEY_DIR_3)
				{
					drag_btn_spdy[drag_id] = (KEY_DIR_6 + (i - 14) * 10) * 65535;
					drag_btn_addy[drag_id] = i18;
				}
			}
		}
		list_start = drag_btn_idx[drag_id];
		// Example: window start 6 with 2 rows of 3 covers 6 to 11. list_idx 14 drops one row to
		// 11, and list_idx 2 moves to 6 + 2%3 = 8.
		if(pos_x == 0 && pos_y == 0)
		{
			if(list_idx < list_start + i4)
			{
				list_idx = list_start + i4 + list_idx % i8;
			}
			else if(list_idx >= list_start + i4 + i9 * i8)
			{
				list_idx = list_idx - ((list_idx - (list_start + i4 + i9 * i8)) / i8 + 1) * i8;
			}
		}
		drag_btn_add_idx[drag_id] = i4;
		drag_btn_add_posx[drag_id] = pos_x;
		drag_btn_add_posy[drag_id] = pos_y;
		return i11;
	}
	//	表示の為の位置調整
	private int drag_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
	{
		int i;
		int i2;
		int i3 = 0;
		int i4;
		int i5;
		int i6;
		GameLib gameLib = gameLibWork;
		if(drag_set_flg[drag_id] == 0)
		{
			return 0;
		}
		i4 = drag_btn_list_all_num[drag_id];
		i5 = drag_btn_retu[drag_id];
		i6 = drag_btn_gyo[drag_id];
		i = drag_btn_idx[drag_id];
		i += drag_btn_add_idx[drag_id];
		int dsp_max;
		if(drag_btn_mode[drag_id] == 0)
		{
			dsp_max = i6;
			if(drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
			{
				dsp_max++;
			}
		}
		else
		{
			dsp_max = i6 * i5;
			if(drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
			{
				dsp_max += i5;
			}
		}
		i2 = 0;
		int i7 = 0;
		// The stored remainder is only applied while dragging (status 1), during inertia or while
		// settling. It returns 1 with x or y shifted and list_start set to the first drawn item;
		// otherwise the ref values are left alone.
		if(drag_btn_stat[drag_id] == 1 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
		{
			if(drag_btn_mode[drag_id] == 0)
			{
				i2 = drag_btn_add_posx[drag_id];
			}
			else
			{
				i7 = drag_btn_add_posy[drag_id];
			}
			i3 = 1;
		}
		if(i3 != 0 || drag_btn_stat[drag_id] == 1)
		{
			//位置を計算してから値を設定
			x = x + i2;
			y = y + i7;
			list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Repeats the list entries until the count exceeds dsp_max, so the roll always has more items
	/// than rows. For example, 3 items with dsp_max 5 grows to 6. The arrays must have room for the
	/// copies. A negative idx counts back from the grown count, and a one-item list sets
	/// dram_roll_move_flg.
	/// </summary>
	private void dram_roll_init(int drag_id, int mode, int dram_width, int dram_height, short[] dram_list, string[] dram_str_list, short[] dram_icon_list, int width, int height, int list_all_num, int dsp_max, int idx, int select_idx)
	{
		int i;
		int i2;
		int dummy = list_all_num;
		if(list_all_num <= dsp_max)
		{
			i2 = list_all_num;
			while(list_all_num <= dsp_max)
			{
				for(i = 0; i < i2; i++)
				{
					dram_list[i + list_all_num] = dram_list[i];
					if(dram_str_list != null)
					{
						dram_str_list[i + list_all_num] = dram_str_list[i];
					}
					if(dram_icon_list != null)
					{
						dram_icon_list[i + list_all_num] = dram_icon_list[i];
					}
				}
				list_all_num += (short)i2;
			}
		}
		drag_btn_mode[drag_id] = mode;
		drag_btn_width[drag_id] = width;
		drag_btn_height[drag_id] = height;
		drag_btn_list_all_num[drag_id] = list_all_num;
		drag_btn_retu[drag_id] = 1;
		drag_btn_gyo[drag_id] = dsp_max;
		if(idx < 0)
		{
			idx += list_all_num;
		}
		drag_btn_stat[drag_id] = 0;
		drag_btn_idx[drag_id] = idx;
		drag_btn_add_idx[drag_id] = 0;
		drag_btn_spdx[drag_id] = 0;
		drag_btn_spdy[drag_id] = 0;
		drag_btn_addx[drag_id] = 0;
		drag_btn_addy[drag_id] = 0;
		drag_btn_hoseix[drag_id] = 0;
		drag_btn_hoseiy[drag_id] = 0;
		drag_btn_hosei_addx[drag_id] = 0;
		drag_btn_hosei_addy[drag_id] = 0;
		drag_btn_add_posx[drag_id] = 0;
		drag_btn_add_posy[drag_id] = 0;
		drag_btn_select_idx[drag_id] = select_idx;
		drag_btn_select_roll_cnt[drag_id] = 0;
		dram_roll_list[drag_id] = dram_list;
		dram_roll_str_list[drag_id] = dram_str_list;
		dram_roll_icon_list[drag_id] = dram_icon_list;
		dram_roll_width[drag_id] = dram_width;
		dram_roll_height[drag_id] = dram_height;
		dram_roll_move_flg[drag_id] = 0;
		if(dummy == 1)
		{
			dram_roll_move_flg[drag_id] = 1;
		}
	}
	//	ドラムロールの座標を設定
	public void dram_area_set(int drag_id, int x, int y, int x2, int y2, int wh2, int ht2)
	{
		// The key grid is centred horizontally in the roll. Vertically the middle row is centred,
		// with drag_btn_gyo/2 rows above it; with height 300, item height 60 and 5 rows, the y
		// offset is 150-30-120 = 0.
		drag_area_set_sub(drag_id, x, y, dram_roll_width[drag_id], dram_roll_height[drag_id], x2, y2, wh2, ht2, (dram_roll_width[drag_id] - drag_btn_width[drag_id]) / 2, dram_roll_height[drag_id] / 2 - drag_btn_height[drag_id] / 2 - drag_btn_height[drag_id] * (drag_btn_gyo[drag_id] / 2), drag_btn_gyo[drag_id], 1, drag_btn_width[drag_id], drag_btn_height[drag_id], 0, drag_btn_height[drag_id]);
	}
}
