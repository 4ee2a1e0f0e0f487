/*
 * Reads touch, mouse, keyboard and gamepad input each frame and drives the per-frame game loop.
 * Update starts any requested coroutine, then runs game_exec between the render request setup and
 * the flush. game_exec calls onTouchEvent, which assigns each finger to one of three slots and
 * passes press, move and release events to onTouchEventSub; that method converts screen points to
 * canvas coordinates and appends them to a 32-entry ring in sys_touch_on_buff. old_mv_x/old_mv_y
 * hold -1 for a slot with no active press, and that marker is what separates a new press from a
 * move or a release. Awake builds the shared work objects and Start sizes the screen and resets
 * input state, so both must run before the first Update.
 */
using System.Text;			//エンコード取得用

public partial class gameSystem{
	public bool[] cam_flush_flg = new bool[3];
	/// <summary>
	/// Size of each ring in sys_touch_on_buff; onTouchEventSub wraps its write index modulo this
	/// value.
	/// </summary>
	public const int SYS_TOUCH_MAX = 32;
	public float pinch_dist;
	/// <summary>
	/// 9999 is the "no baseline" marker; it is set whenever fewer than two touches are down.
	/// </summary>
	public float pinch_old_dist;
	/// <summary>
	/// onTouchEventSub treats -9999 here as "not yet computed" and fills both values on the first
	/// 180-degree-rotated touch.
	/// </summary>
	public int calac_key_x;
	public int calac_key_y;
	public int cam_shake_set_id;
	public int canvas_rotate;
	/// <summary>
	/// Divisor applied to canvas coordinates in onTouchEventSub; integer division, so with 2 the
	/// point 301 becomes 150.
	/// </summary>
	public int canvas_scale = 1;
	public int disp_height;
	public int disp_size_ofs;
	public int disp_width;
	public int first_exec_flg;
	public int kakin_ans_flg;
	public int kakin_cancel_flg;
	public int kakin_req_flg;
	public int last_mv_timer;
	public int last_mv_x;
	public int last_mv_y;
	/// <summary>
	/// Set by not_flip_cnt_ctrl at the start of each Update; while nonzero, game_exec skips touch
	/// polling.
	/// </summary>
	public int not_render_flg;
	public int old_ev_time;
	/// <summary>
	/// 0 means no pinch, 1 a pinch with no clear direction this frame, 2 fingers closing and 3
	/// fingers opening.
	/// </summary>
	public int pinch_flg;
	/// <summary>
	/// When nonzero, touch and mouse points are mirrored on both axes before scaling.
	/// </summary>
	public int screen_rotate;
	public int sys_height = 640;
	/// <summary>
	/// Count of presses reported and not yet released; game_sys_init sets -1, and it is raised to 0
	/// before the first press is counted.
	/// </summary>
	public int sys_key_old_cnt;
	public int sys_touch_swap;
	public int sys_width = 960;
	public int touch_offheight;
	public int touch_offwidth;
	public int touch_screen_height = 640;
	public int touch_screen_width = 960;
	public int xplay_chk_cnt;
	public int xplay_flg;
	/// <summary>
	/// Indexed as [buffer selected by sys_touch_swap, ring entry, field], where field 0 is the
	/// event type (0 press, 1 move, 2 release) and fields 1 and 2 are canvas x and y.
	/// </summary>
	public int[,,] sys_touch_on_buff = new int[2, SYS_TOUCH_MAX, 3];
	public int[] first_touch_pos_x = new int[3];
	public int[] first_touch_pos_y = new int[3];
	public int[] key_flgp = new int[3];
	/// <summary>
	/// Maps the i-th touch of this frame to a slot 0..2, or -1 when getPointerId finds none.
	/// </summary>
	public int[] key_newidx = new int[3];
	public int[] key_newx = new int[3];
	public int[] key_newy = new int[3];
	public int[] last_touch_pos_x = new int[3];
	public int[] last_touch_pos_y = new int[3];
	/// <summary>
	/// Last point reported per slot in view coordinates, -1 when the slot has no active press; the
	/// x2/y2 arrays hold the same point in canvas coordinates.
	/// </summary>
	public int[] old_mv_x2 = new int[3];
	public int[] old_mv_x = new int[3];
	public int[] old_mv_y2 = new int[3];
	public int[] old_mv_y = new int[3];
	public int[] sys_touch_on_cnt = new int[2];
	public int[] touch_pos_y = new int[3];
	public string ama_key_str_back;
	public string model_name;

	/*------------------------------------------------------------------*/
	/*	タッチイベント													*/
	/*------------------------------------------------------------------*/
	public void onTouchEvent() {
		// Converts this frame's touches (or the mouse) into per-slot press, move and release calls
		// to onTouchEventSub, updates the clamped touch_pos/first/last position arrays, and tracks
		// pinch gestures. The first loop computes positions and slots for up to three touches; the
		// second loop dispatches each touch by phase and then sends moves for the others.
		int		i;
		int		i2,i3;
		int		aidx;
		int		num;
		int		tt=0;
		int		tx,ty;

		int		tmpbtn;
		int		fender_chk;
		int		pointer;
		int		lim;
		int		dx,dy;
		int		chk_bit;

		int		chk4out;

		fender_chk = -1;

		// Positions are cleared every frame so that only slots touched this frame carry a
		// position.
		touch_pos_clr();
		flick_end_flg = 0;

		// Escape goes to the back handler, Menu to the menu handler, and only when neither is
		// pressed are the icade keys checked.
		if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) == true) {
			onKeyEventBack(0);
		} else
		if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Menu) == true) {
			onKeyEventMenu();
		} else {
			icade_key_event_chk();
		}
		tx = ty = 0;

		//------------------------------------------------------------
		if(tt == 0) {
			int		touch_cnt,an;
			touch_cnt = UnityEngine.Input.touchCount;
			// Only three slots exist, so further touches are ignored here and by the break in the
			// next loop.
			if(touch_cnt > 3)	touch_cnt = 3;

			for(i=0;i<UnityEngine.Input.touchCount;i++) {
				UnityEngine.Touch t;
				if(i >= 3)	break;

				t = UnityEngine.Input.GetTouch(i);
				an = i;
				tx = (int)t.position.x;
				ty = (int)t.position.y;
				// Unity reports touch y from the bottom edge; this turns it into a top-down
				// coordinate.
				ty = camera.pixelHeight - ty;
				if(screen_rotate != 0) {
					tx = camera.pixelWidth - tx;
					ty = camera.pixelHeight - ty;
				}
				// Removes the view offset and scale; for example tx 500 with view_x 20 and
				// view_scale 2 gives 240.
				key_newx[i] = (int)((tx-view_x)/view_scale);
				key_newy[i] = (int)((ty-view_y)/view_scale);
				chk_bit = 0;
				lim = 80;
				// A moving touch is matched with chk_bit 0 and limit 80; any other phase uses
				// KEY_DIR_12 for both.
				if(t.phase != UnityEngine.TouchPhase.Moved) {
					chk_bit = KEY_DIR_12;				// 2
					lim = KEY_DIR_12;					// 12
				}
				// In this mode the Unity fingerId is used directly as the slot; an id of 3 or more
				// is matched by position with getPointerId, first with the base limits and then
				// with them doubled (j = 2), and a touch still unmatched falls back to slot 2.
				if(gameLibWork.sys_save[KEY_DIR_4] == 0) {
					key_newidx[i] = t.fingerId;

					if(key_newidx[i] >= 3) {
						int j;
						j = 1;

						key_newidx[i] = -1;

						while(key_newidx[i] == -1 && j < 3) {
							key_newidx[i] = getPointerId(key_newx[i], key_newy[i], chk_bit*j, lim*j);
							j++;
						}
					}
					if(key_newidx[i] == -1) key_newidx[i] = 2;
				} else {
					// In the other mode every slot is found by position through getPointerId and
					// may stay -1.
					key_newidx[i] = getPointerId(key_newx[i], key_newy[i], chk_bit, lim);
				}
			}

			for(i=0;i<touch_cnt;i++) {
				an = i;
				UnityEngine.Touch t = UnityEngine.Input.GetTouch(i);

				//----------------------------------------------------
				switch(t.phase) {
				// A new or resting touch marks every touch that has a slot, and each marked slot
				// without an active press (old_mv_x -1) gets a press event and is counted in
				// sys_key_old_cnt.
				case UnityEngine.TouchPhase.Began:
				case UnityEngine.TouchPhase.Stationary:
					for(i2=0;i2<3;i2++) //不要なフリップを無くす
					{
						key_flgp[i2] = 0;
					}

					for(i2=0;i2<touch_cnt;i2++)
					{
						tx = key_newx[i2];
						ty = key_newy[i2];
						aidx = key_newidx[i2];

						if(aidx != -1)						key_flgp[i2] = 1;
					}

					if(sys_key_old_cnt < 0) sys_key_old_cnt=0;

					for(i2=0;i2<3;i2++) //不要なフリップを無くす
					{
						if(key_flgp[i2] != 0)
						{
							if(old_mv_x[key_newidx[i2]] == -1)
							{
								onTouchEventSub(key_newidx[i2], key_newx[i2], key_newy[i2], 0);
								sys_key_old_cnt++;
							}
						}
					}

					// Only the first two touches drive particles and the stored positions;
					// first_touch_pos is written only on the frame the touch begins.
					if(i < 2) {
						if(gameLibWork.sys_save[KEY_DIR_MENU] != 0)
						Glb.Wk.touch_particle.make_particle(tx,ty);

						if(key_newidx[i] != -1) set_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);

						if(t.phase == UnityEngine.TouchPhase.Began && key_newidx[i] != -1) {
							set_first_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
						}
					}
					break;
				case UnityEngine.TouchPhase.Ended:
				case UnityEngine.TouchPhase.Canceled:
					int otouch_cnt;

					otouch_cnt = touch_cnt;

					// When at least as many presses are counted as touches remain, every flagged
					// slot that still has an active press is released and touch_cnt drops by one
					// per release; otherwise only the ending touch's slot is released.
					if(sys_key_old_cnt >= touch_cnt) {
						for(i2=0;i2<3;i2++) //不要なフリップを無くす
						{
							key_flgp[i2] = 1;
						}

						for(i2=0;i2<touch_cnt;i2++)
						{
							tx = key_newx[i2];
							ty = key_newy[i2];
							aidx = key_newidx[i2];

							if(aidx != -1)						key_flgp[i2] = 0;
						}

						if(key_newidx[an] != -1)
						{
							key_flgp[key_newidx[an]] = 1;
						}

						for(i2=0;i2<3;i2++) //不要なフリップを無くす
						{
							if(key_flgp[i2] != 0)
							{
								if(key_newidx[i2] != -1)
								{
									if(old_mv_x[key_newidx[i2]] != -1)
									{
										onTouchEventSub(key_newidx[i2], old_mv_x[key_newidx[i2]], old_mv_y[key_newidx[i2]], 1);
										touch_cnt--;
									}
								}
							}
						}
					} else {
						aidx = key_newidx[an];

						if(aidx != -1)
						{
							if(old_mv_x[aidx] != -1)
							{
								onTouchEventSub(aidx, old_mv_x[aidx], old_mv_y[aidx], 1);
							}

						}
					}

					if(key_newidx[i] != -1) set_last_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);

					// Leaves the press count at the number of touches that remain after the
					// releases above.
					sys_key_old_cnt = touch_cnt;

					//一つ終ったからって他の指が全く離されてるわけではないので
					touch_cnt = otouch_cnt;
					break;
				}

				// For a moving touch no index is excluded, so the pass below checks every touch;
				// for the other phases the touch just handled is skipped.
				if(t.phase == UnityEngine.TouchPhase.Moved)  an = -1;

				// Sends a move for each active slot whose point changed, or for every active slot
				// when the phase is Moved; onTouchEventSub still drops shifts under 3 pixels.
				for(i2=0;i2<touch_cnt;i2++) {
					if(key_newidx[i2] != -1) {
						tx = key_newx[i2];
						ty = key_newy[i2];
						aidx = key_newidx[i2];

						if(i2 != an) {
							if(old_mv_x[aidx] != -1) {
								if(old_mv_x[aidx] != tx || old_mv_y[aidx] != ty || t.phase == UnityEngine.TouchPhase.Moved) {
									onTouchEventSub(aidx, tx, ty, 2);

									if(i2 < 2) {
										if(gameLibWork.sys_save[KEY_DIR_MENU] != 0)
										Glb.Wk.touch_particle.make_particle(tx,ty);

										set_touch_pos(key_newidx[i2], key_newx[i2], key_newy[i2]);
									}
								}
							}
						}
					}
				}
			}

			if(UnityEngine.Input.touchCount >= 2) {
				UnityEngine.Touch	t1 = UnityEngine.Input.GetTouch(0);
				UnityEngine.Touch	t2 = UnityEngine.Input.GetTouch(1);

				// Pinch distance is measured only between touches 0 and 1, in screen pixels.
				pinch_dist = UnityEngine.Vector2.Distance(t1.position, t2.position);
				if(pinch_old_dist != 9999.0f) {
					float			chk_val;
					chk_val = pinch_dist-pinch_old_dist;

					// A pinch starts only after the distance has moved more than 50 pixels from
					// the baseline; for example a baseline of 200 and a new distance of 260 give
					// 60 and set pinch_flg 1, and the touch positions are cleared so the pinch
					// does not also act as a tap.
					if(pinch_flg == 0) {
						if(chk_val < 0)		chk_val *= -1;
						if(chk_val > 50) {
							pinch_flg = 1;
							touch_pos_clr();
						}
					} else {
						// Once pinching, the change is measured per frame: more than +3 pixels is
						// opening (3), less than -3 is closing (2), anything between is 1.
						if(chk_val > 3.0f) {
							pinch_flg = 3;
						} else if(chk_val < -3.0f) {
							pinch_flg = 2;
						} else {
							pinch_flg = 1;
						}
					}
				}

				// Before a pinch starts the baseline is kept from the first two-finger frame, so
				// slow drift accumulates toward the 50-pixel threshold.
				if(pinch_flg != 0 || pinch_old_dist == 9999.0f)
				pinch_old_dist = pinch_dist;
			} else {
				// With fewer than two touches the pinch ends, and positions are cleared if one was
				// in progress.
				if(pinch_flg != 0)
				touch_pos_clr();

				pinch_flg = 0;
				pinch_old_dist = 9999.0f;
			}
		//------------------------------------------------------------
		} else if(UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.GetMouseButtonUp(0) || UnityEngine.Input.GetMouseButton(0)) {
			// The mouse acts as a single pointer (num 1) whose entry is index 0.
			aidx = 0;
			fender_chk = 0;
			num = 1;
			chk_bit = 0;
			lim = 80;
			// A frame where the button is not held is the release frame and uses the same limits
			// as a non-moving touch.
			if(UnityEngine.Input.GetMouseButton(0) == false) {
				chk_bit = KEY_DIR_12;				// 2
				lim = KEY_DIR_12;					// 12
			}

			tx = (int)UnityEngine.Input.mousePosition.x;
			ty = (int)UnityEngine.Input.mousePosition.y;
			ty = camera.pixelHeight - ty;
			if(screen_rotate != 0) {
				tx = camera.pixelWidth - tx;
				ty = camera.pixelHeight - ty;
			}
			key_newx[fender_chk] = (int)((tx-view_x)/view_scale);
			key_newy[fender_chk] = (int)((ty-view_y)/view_scale);

			if(gameLibWork.sys_save[KEY_DIR_4] == 0) {
				key_newidx[fender_chk] = 0;
				if(key_newidx[fender_chk] >= 3) {
					key_newidx[fender_chk] = getPointerId(key_newx[fender_chk], key_newy[fender_chk], chk_bit, lim);
				}
			} else {
				key_newidx[fender_chk] = getPointerId(key_newx[fender_chk], key_newy[fender_chk], chk_bit, lim);
			}

			// While the button is down or held, slot 0 gets a press event if it has no active
			// press, and its position is stored.
			if(UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.GetMouseButton(0)) {
				for(i=0;i<3;i++) //不要なフリップを無くす
				{
					key_flgp[i] = 0;
				}


				for(i=0;i<num;i++)
				{
					tx = key_newx[i];
					ty = key_newy[i];
					aidx = key_newidx[i];

					if(aidx != -1)
					{
						key_flgp[aidx] = 1;
					}
				}

				if(sys_key_old_cnt < 0) sys_key_old_cnt = 0;


				for(i=0;i<3;i++) //不要なフリップを無くす
				{
					if(key_flgp[i] != 0)
					{
						if(old_mv_x[i] == -1)
						{
							onTouchEventSub(i, key_newx[i], key_newy[i], 0);
							sys_key_old_cnt++;
						}
					}
				}
				if(gameLibWork.sys_save[KEY_DIR_MENU] != 0)
				Glb.Wk.touch_particle.make_particle(tx,ty);

				set_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);

				if(UnityEngine.Input.GetMouseButtonDown(0)) {
					set_first_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
				}
			} else if(UnityEngine.Input.GetMouseButtonUp(0)) {
				int otouch_cnt;

				otouch_cnt = num;

				if(sys_key_old_cnt >= num) {
					for(i=0;i<3;i++) //不要なフリップを無くす
					{
						key_flgp[i] = 1;
					}

					for(i=0;i<num;i++)
					{
						tx = key_newx[i];
						ty = key_newy[i];
						aidx = key_newidx[i];

						if(aidx != -1)
						{
							key_flgp[aidx] = 0;
						}
					}

					if(key_newidx[fender_chk] != -1)
					{
						key_flgp[key_newidx[fender_chk]] = 1;
					}


					for(i=0;i<3;i++) //不要なフリップを無くす
					{
						if(key_flgp[i] != 0)
						{
							if(old_mv_x[i] != -1)
							{
								onTouchEventSub(i, old_mv_x[i], old_mv_y[i], 1);
								num--;
							}
						}
					}
				} else {
					aidx = key_newidx[fender_chk];

					if(aidx != -1)
					{
						if(old_mv_x[aidx] != -1)
						{
							onTouchEventSub(aidx, old_mv_x[aidx], old_mv_y[aidx], 1);
						}

					}
				}

				set_last_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);

				sys_key_old_cnt = num;

				//一つ終ったからって他の指が全く離されてるわけではないので
				num = otouch_cnt;
			}

			// While held, no index is excluded from the move pass; on the release frame index 0
			// stays excluded so no move follows its release.
			if(UnityEngine.Input.GetMouseButton(0)) fender_chk = -1;

			for(i=0;i<num;i++)
			{
				if(key_newidx[i] != -1)
				{
					tx = key_newx[i];
					ty = key_newy[i];
					aidx = key_newidx[i];

					if(i != fender_chk)
					{
						if(old_mv_x[aidx] != -1)
						{
							if(old_mv_x[aidx] != tx || old_mv_y[aidx] != ty)
							{
								onTouchEventSub(aidx, tx, ty, 2);
							}
						}
					}
					if(i == 0) {
						if(gameLibWork.sys_save[KEY_DIR_MENU] != 0)
						Glb.Wk.touch_particle.make_particle(tx,ty);

						set_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
					}
				}
			}
		}
	}

	/*------------------------------------------------------------------*/
	/*	タッチイベント→ゲームシステム用						*/
	/*------------------------------------------------------------------*/
	public void onTouchEventSub(int idx, int x, int y, int ev) {

		//同じポイントのみ
		if(ev == 2) {
			// For a move (ev 2), a shift under 3 pixels on both axes from the slot's last point is
			// dropped with nothing updated; for example from (100,100), (102,98) is ignored and
			// (103,100) is recorded.
			int		vx,vy;
			vx = old_mv_x[idx]-x;
			vy = old_mv_y[idx]-y;
			if(vx < 0)		vx *= -1;
			if(vy < 0)		vy *= -1;
			if(vx < 3 && vy < 3) {
				return;
			}
		}

		// The stored point is still in view coordinates; later press and move checks in
		// onTouchEvent compare against it.
		old_mv_x[idx] = x;
		old_mv_y[idx] = y;

		// With the canvas turned 180 degrees, the point is shifted by the lazily computed offset
		// and mirrored inside the touch area; for example with sys_width 960, touch_offwidth 0 and
		// touch_screen_width 960 the offset is 0 and x 100 becomes 860.
		if(canvas_rotate == 180.0f) {
			if(calac_key_x == -9999) {
				calac_key_x = sys_width-(touch_offwidth+touch_screen_width);
				calac_key_y = sys_height-(touch_offheight+touch_screen_height);
			}

			x = x-calac_key_x;
			y = y-calac_key_y;

			x = touch_screen_width-x;
			y = touch_screen_height-y;
		} else {
			x -= touch_offwidth;
			y -= touch_offheight;
		}
		x = x / canvas_scale;
		y = y / canvas_scale;

		old_mv_x2[idx] = x;
		old_mv_y2[idx] = y;

		int chk_idx;
		// Takes the write index and then advances the counter modulo 32, so index 31 is followed
		// by 0 and a 33rd event before the buffer is read reuses the first entry.
		chk_idx = sys_touch_on_cnt[sys_touch_swap];
		sys_touch_on_cnt[sys_touch_swap] = (sys_touch_on_cnt[sys_touch_swap]+1)%SYS_TOUCH_MAX;

		switch(ev) {
		case 0:
			// A press also raises touch_sensor_flg in the shared data.
			shared_data.touch_sensor_flg = 1;
			sys_touch_on_buff[sys_touch_swap, chk_idx, 0] = 0;
			sys_touch_on_buff[sys_touch_swap, chk_idx, 1] = x;
			sys_touch_on_buff[sys_touch_swap, chk_idx, 2] = y;
			break;
		case 1:
			sys_touch_on_buff[sys_touch_swap, chk_idx, 0] = 2;
			sys_touch_on_buff[sys_touch_swap, chk_idx, 1] = x;
			sys_touch_on_buff[sys_touch_swap, chk_idx, 2] = y;
			// Marking the slot -1 lets the next contact on this slot be treated as a new press.
			old_mv_x[idx] = -1;
			old_mv_y[idx] = -1;
			old_mv_x2[idx] = -1;
			old_mv_y2[idx] = -1;
			break;
		case 2:
			sys_touch_on_buff[sys_touch_swap, chk_idx, 0] = 1;
			sys_touch_on_buff[sys_touch_swap, chk_idx, 1] = x;
			sys_touch_on_buff[sys_touch_swap, chk_idx, 2] = y;
			break;
		}
	}
	/// <summary>
	/// Stores a slot's current position clamped to 0..disp_width and 0..disp_height; for example x
	/// -5 becomes 0.
	/// </summary>
	public void set_touch_pos(int idx, int x, int y)
	{
		touch_pos_x[idx] = x;
		touch_pos_y[idx] = y;

		if(touch_pos_x[idx] < 0) touch_pos_x[idx] = 0;
		else if(touch_pos_x[idx] > disp_width) touch_pos_x[idx] = disp_width;
		if(touch_pos_y[idx] < 0) touch_pos_y[idx] = 0;
		else if(touch_pos_y[idx] > disp_height) touch_pos_y[idx] = disp_height;
	}
	/// <summary>
	/// Same clamping as set_touch_pos, for the point where the slot was released.
	/// </summary>
	public void set_last_touch_pos(int idx, int x, int y)
	{
		last_touch_pos_x[idx] = x;
		last_touch_pos_y[idx] = y;

		if(last_touch_pos_x[idx] < 0) last_touch_pos_x[idx] = 0;
		else if(last_touch_pos_x[idx] > disp_width) last_touch_pos_x[idx] = disp_width;
		if(last_touch_pos_y[idx] < 0) last_touch_pos_y[idx] = 0;
		else if(last_touch_pos_y[idx] > disp_height) last_touch_pos_y[idx] = disp_height;
	}
	/// <summary>
	/// Same clamping as set_touch_pos, for the point where the slot was first pressed.
	/// </summary>
	public void set_first_touch_pos(int idx, int x, int y)
	{
		first_touch_pos_x[idx] = x;
		first_touch_pos_y[idx] = y;

		if(first_touch_pos_x[idx] < 0) first_touch_pos_x[idx] = 0;
		else if(first_touch_pos_x[idx] > disp_width) first_touch_pos_x[idx] = disp_width;
		if(first_touch_pos_y[idx] < 0) first_touch_pos_y[idx] = 0;
		else if(first_touch_pos_y[idx] > disp_height) first_touch_pos_y[idx] = disp_height;
	}
	/// <summary>
	/// Sets all three slots' current, last and first positions to -1, meaning no position this
	/// frame.
	/// </summary>
	public void touch_pos_clr()
	{
		int idx;

		for(idx=0;idx<3;idx++)
		{
			touch_pos_x[idx] = -1;
			touch_pos_y[idx] = -1;

			last_touch_pos_x[idx] = -1;
			last_touch_pos_y[idx] = -1;

			first_touch_pos_x[idx] = -1;
			first_touch_pos_y[idx] = -1;
		}
	}
	public void priritec_kakin_init()
	{
		//課金ポイント上限
		Binding.priritec_point_max_set(13000);
	}

	/*------------------------------------------------------------------*/
	/*	ゲーム処理													*/
	/*------------------------------------------------------------------*/
	/*------------------------------------------------------------------*/
	/*	エンジンからの呼び出し											*/
	/*------------------------------------------------------------------*/
	void Awake() {
		// Creates the work objects the rest of the class reads and registers this instance and its
		// camera in Glb.Wk; set_screen_size, called from Start, reads the camera through
		// Glb.Wk.main_camear, so Awake must run first.
		gameLibWork = new GameLib();
		gameLibWork.d_light = new UnityEngine.GameObject("Directional Light").AddComponent<UnityEngine.Light>();
		gameLibWork.light_obj = gameLibWork.d_light.gameObject;
		gameWork = new GameWork();
		shared_data = new SHARED_DATA();
		GSYS = new GameSystem();
		Glb.Wk.game_system = this;
		Glb.Wk.main_camear = camera;
		// sdcard_path stays null until the plugin reports a readable card (paint, gamPha 61).
		mem_path = UnityEngine.Application.persistentDataPath + "/";
	}
	void Start() {
		// The screen size and draw offset are set before game_sys_init, which calls appCanvas and
		// menu_init.
		set_screen_size();
		game_sys_init();
		g2d_init(960, 640);
	}
	/// <summary>
	/// not_flip_cnt_ctrl runs first because it sets not_render_flg, which game_exec reads; the
	/// drawing requests made in game_exec sit between req_init and req_flush/req_end.
	/// </summary>
	void Update() {
		// 1 map load, 2 same-map warp (the loader skips the resources), 3 download, 4 version check.
		if(coroutine_make_flg != 0) {
			if(coroutine_make_flg <= 2) {
				coroutine_pha = coroutine_make_flg;
				StartCoroutine(coroutine_map_res_read(gameLibWork));
			} else if(coroutine_make_flg == 3) {
				StartCoroutine(coroutine_data_download(gameLibWork));
			} else {
				StartCoroutine(coroutine_data_chk(gameLibWork));
			}
			// Clearing the request means each request starts exactly one coroutine.
			coroutine_make_flg = 0;
		}
		not_flip_cnt_ctrl();
		req_init();
		g2d_req_init(layer_zoom[cam_layer]);
		game_exec();
		req_flush(0);
		req_end();
	}
	public void game_exec() {
		// Runs one frame: input polling and key control, then the purchase state machine or the
		// game's paint, then the gameMode start-up sequence or the on-screen key layout, and
		// finally key cleanup.
		int 	ret;
		int 	cmd_key_flg = 0;

		// During frames with rendering suppressed, touches are not polled.
		if(not_render_flg == 0) {
			onTouchEvent();
			double_touch_ctrl();
		}

		Slb.SndDrv.snd_drv_ctrl();

		sys_touch_ctrl();

		key_ctrl();

		icade_key_ctrl();

		sys_key_req(-2,-1,-1,-1,-1,0,0);

		drag_area_reset();

		// State 8 waits on the purchase plugin: while both pause flags are clear, the frame
		// returns early for as long as the dialog result is not -1; after that the added points
		// are applied, first_exec_flg becomes 2 and the plugin is ended. While a pause is pending
		// the screen is filled black and the frame ends.
		if(kakin_req_flg == 8) {
			if(GSYS.next_pause_wait == 0 && GSYS.next_pause_on == 0) {
				if(Binding.priritec_point_dialog() != -1) {
					return;
				}

				int res;
				res = Binding.user_priritec_point_add_get();
				kakin_point_set(gameLibWork, res);
				first_exec_flg = 2;
				Binding.priritec_plugin_end();

				kakin_req_flg = 0;
			} else {
				fillRectRGB(0, 0, screen_width, screen_height, unchecked((int)0xff000000), -1, 1);

				return;
			}
		}

		// The game paints when no request is pending or an answer or cancel flag is set; request 6
		// starts the buy flow and 7 the check flow, both moving to state 8, and any other pending
		// value ends the plugin and clears the request.
		if(kakin_req_flg == 0 || kakin_ans_flg != 0 || kakin_cancel_flg != 0) {
			paint(gameLibWork);
		} else if(kakin_req_flg == 6) {
			kakin_req_flg = 8;
			Binding.priritec_plugin_init();
			Binding.priritec_point_buy();
		} else if(kakin_req_flg == 7) {
			kakin_req_flg = 8;
			Binding.priritec_plugin_init();
			Binding.priritec_point_chk();
		} else if(kakin_req_flg != 0) {
			Binding.priritec_plugin_end();
			kakin_req_flg = 0;
		}

		vib_ctrl();
		voice_play_chk();		//ボイスの再生再確認
		jingle_play_chk();		//ジングルの再生再確認

		// Start-up runs one-time setup at mode 0, moves 0 to 1 to 3 (2 also goes to 3), and at 3
		// suppresses rendering for a few frames before mode 4 and beyond run the per-frame key
		// layout.
		if(gameWork.gameMode == 0) {
			shared_data.sys_window_flg = KEY_DIR_18;
			shared_data.syswindow_key_on_wait = 0;
			shared_data.crack_flg = crack_chk();
			model_name = Binding.model_name_get();
			xplay_ctrl_init();

			notify_ctrl_init();

			priritec_kakin_init();

			gameWork.gameMode = 1;
		} else if(gameWork.gameMode == 1) {
			gameWork.gameMode = 3;
		} else if(gameWork.gameMode == 2) {
			gameWork.gameMode = 3;
		} else if(gameWork.gameMode == 3) {
			gameLibWork.not_flip_cnt = 2;
			gameWork.gameMode = 4;
		} else {
			xplay_ctrl();
			cmd_key_flg = 0;

			int			sys_key;
			int			sys_dir;

			sys_key = -1;
			sys_dir = -1;


			if(shared_data.key_spr_not_draw == 0) {
				int			w,h,w2,h2,w3,lim;
				int			tt;

				tt = 0;

				// Any of the window bits in this mask cancels the remaining key-on wait.
				if((shared_data.sys_window_flg&0x221) != 0) {
					shared_data.syswindow_key_on_wait = 0;
				}
				// On-screen keys are requested only while heal_auto_pha is 0 and either a key-on
				// wait remains or the window flags allow it.
				if(gameLibWork.heal_auto_pha == 0 && (shared_data.syswindow_key_on_wait > 0 || ((shared_data.sys_window_flg&0x101) == 0
				&& (((shared_data.sys_window_flg&(KEY_DIR_18)) == 0
				&& (shared_data.precious_menu_flg == 0)
				&& (shared_data.result_menu_flg == 0)
				&& ((shared_data.sys_window_flg&(KEY_DIR_2)) != 0))
				|| (shared_data.sys_window_flg&(gameSystem.KEY_DIR_ASTER)) == 0
				)))) {
					if(select_btn_typ_get(gameLibWork) != 0) {
						w = 100;
						h = 726+disp_size_ofs;
						h2 = 448+screen_ofy;
						sys_key_req(10, h, h2, (get_sys_image_size(0,0)+40)*w/100, (get_sys_image_size(0,1)+40)*w/100, 1, 2);
					}

					// The virtual pad is requested when sys_save[KEY_DIR_14] is above 1 and
					// sys_save[KEY_DIR_17] is 0; xplay_ctrl sets the latter when a controller is
					// in use.
					if(gameLibWork.sys_save[KEY_DIR_14] > 1 && gameLibWork.sys_save[KEY_DIR_17] == 0) {
						if((shared_data.sys_window_flg&KEY_DIR_2) != 0 && shared_data.syswindow_key_on_wait < KEY_DIR_SC_DN) {
							shared_data.syswindow_key_on_wait = KEY_DIR_SC_DN;
						}

						w = 100;
						h = 172;
						h2 = 127;
						// With no movement bits in joy, the pad angle is reset to -1.
						if((gameLibWork.joy & DEF_KEY_MOVE) == 0) {
							shared_data.key_deg = -1;
						}
						h = KEY_DIR_30+shared_data.key_disp_ofs[0].ofsX-disp_size_ofs;
						h2 = 340+shared_data.key_disp_ofs[0].ofsY+screen_ofy;
						// The touch area extends lim/2 = 30 pixels beyond the pad image on every
						// side.
						lim = 60;
						w2 = get_sys_image_size(2,0);
						w3 = get_sys_image_size(2,1);
						// In mode 3 the pad size is scaled by KEY_ALL_WORK_IDX percent.
						if(gameLibWork.sys_save[KEY_DIR_14] == 3) {
							w2 = w2*KEY_ALL_WORK_IDX/100;
							w3 = w3*KEY_ALL_WORK_IDX/100;
						}
						cmd_key_flg = 1;
						sys_key_req_num_tag(0, 6);
						sys_key_req(49, h-lim/2, h2-lim/2, w2+lim, w3+lim, 1, 3);

						if(shared_data.key_deg != -1) {
							int		dd;
							int		i;
							long[]	bit_flg = new long[]{
								0x040,
								0x041,
								0x001,
								0x081,
								0x080,
								0x088,
								0x008,
								0x048,
							};
							dd = KEY_DIR_26;

							for(i=0;i<8;i++) {
								if(shared_data.analog_key_dir_flg == bit_flg[i])		break;
							}
						}
						if(gameLibWork.menu_return[0] == 0) {
							sys_key = 12;
							sys_dir = 8;
							shared_data.menuKeyChk = _KEY_DIR_SOFT1;
						}
					}
				} else if((shared_data.sys_window_flg&1) != 0) {
					// With bit 1 of the window flags set, a key request covers the whole screen.
					sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 2, 2);
				}

				if(gameLibWork.menu_return[0] == 1) {
					sys_key = 11;
					sys_dir = 8;
					shared_data.menuKeyChk = _KEY_DIR_SOFT1;
				}
			} else {
				sys_dir = 8;
				shared_data.menuKeyChk = _KEY_DIR_SOFT1;
			}

			// These window bits are cleared every frame, so a window has to set them again each
			// frame to keep its keys.
			shared_data.sys_window_flg &= ~0x391;

			if(shared_data.syswindow_key_on_wait > 0) {
				shared_data.syswindow_key_on_wait--;
			}
		}
		notify_ctrl();

		// The pad angle is reset on any frame where the pad was not requested.
		if(cmd_key_flg == 0) {
			shared_data.key_deg = -1;
		}

		// sys_key_req(-3, ...) is held back while key_off_stop_cnt counts down.
		if(shared_data.key_off_stop_cnt > 0) {
			shared_data.key_off_stop_cnt--;
		} else {
			sys_key_req(-3,-1,-1,-1,-1,0,0);
		}

		sys_key_ctrl_end();

		drag_area_clr();
	}
	/*------------------------------------------------------------------*/
	/*	画面更新抑止カウンタの管理										*/
	/*------------------------------------------------------------------*/
	public void not_flip_cnt_ctrl() {
		// A request in not_flip_cnt becomes a countdown of that value plus one frames with
		// rendering suppressed; for example not_flip_cnt 2 gives not_flip_cnt_w 3, and this frame
		// and the next two set not_render_flg.
		not_render_flg = 0;

		if(gameLibWork.not_flip_cnt > 0) {
			gameLibWork.not_flip_cnt_w = (short)(gameLibWork.not_flip_cnt+1);
			gameLibWork.not_flip_cnt = 0;
		}

		if(gameLibWork.not_flip_cnt_w > 0) {
			gameLibWork.not_flip_cnt_w--;
			not_render_flg = 1;
		}
	}
	/*------------------------------------------------------------------*/
	/*	key_old_posi_work初期化											*/
	/*------------------------------------------------------------------*/
	private void key_old_posi_work_init() {
		int		can_cnt;
		// Every slot starts free (-1); sys_key_old_cnt -1 is raised to 0 on the first press.
		for(can_cnt=0;can_cnt<3;can_cnt++)
		old_mv_x[can_cnt] = old_mv_y[can_cnt] = -1;

		old_ev_time = 0;

		sys_key_old_cnt = -1;
		last_mv_y = last_mv_x = 0-1;
		last_mv_timer = 0;
	}

	private void obj_del_flg_ini()
	{
		int i;
		// Clears the object and texture delete flags and the battle texture flags.
		for(i=0;i<KEY_DIR_21;i++)
		{
			cobj_data_del_flg[i] = false;
		}
		for(i=0;i<200;i++)
		{
			cobj_tex_del_flg[i] = false;
		}
		GSYS.btl_release_tex_flg = false;
		GSYS.btl_release_tex_flg2 = false;

		GSYS.game_btl_flg = false;
	}
	/*------------------------------------------------------------------*/
	/*	処理初期処理														*/
	/*------------------------------------------------------------------*/
	public void game_sys_init() {
		//前のキーをクリア//

		//----------------//
		backKeyTrg = 0;
		// Resets key, shake, flash and touch state before the key system, tables, canvas and menus
		// are set up; shared_data must already exist from Awake.
		backKeyChk = 0;
		backKeyPadFlg = backKeyOnFlg = 0;
		touch_time = 0;
		// 画面揺らし用
		req_efe_idx = 0;
		cam_shake_time = 0;
		cam_shake_set_id = -1;
		cam_shake_flg = false;
		cam_flush_flg[0] = false;
		cam_flush_flg[1] = false;
		cam_flush_flg[2] = false;
		//空タッチ防止の為//
		menuKeyTrg = 0;
		shared_data.menuKeyChk = 0;

		//◆タッチパネル座標系◆//
		key_old_posi_work_init();


		sys_key_init(640,960);
		sys_key_req_init();
		obj_del_flg_ini();

		gameLibWork.vib_cnt = 0;

		sjis_tbl_set();

		appCanvas(gameLibWork);

		menu_init();
		pinch_flg = 0;
	}
	/*------------------------------------------------------------------*/
	/*	バイブ制御														*/
	/*------------------------------------------------------------------*/
	public void vib_ctrl() {
		// One Vibrate call is made per frame while vib_cnt is positive, so vib_cnt counts frames
		// of vibration.
		if(gameLibWork.vib_cnt > 0) {
			UnityEngine.Handheld.Vibrate();
			gameLibWork.vib_cnt--;
		}
	}
	private void set_screen_size() {
		// Keeps a 960x640 base and widens one axis to match the camera aspect, centring the base
		// area through the draw offset. For a 1136x640 camera the width becomes 1136 with
		// screen_ofx 88; for 1024x768 the width stays 960 and the height becomes 720 with
		// screen_ofy 40.
		float	u32_w = 960;
		float	u32_h = 640;

		screen_width	= (int)u32_w;
		screen_height	= (int)u32_h;
		screen_ofx = 0;
		screen_ofy = 0;
		screen_rotate = 0;
		disp_size_ofs = 0;

		set_draw_ofs(0,0);
		float	chk_hosei;
		chk_hosei = (float)Glb.Wk.main_camear.pixelWidth/(float)Glb.Wk.main_camear.pixelHeight;
		u32_w = u32_h*chk_hosei;
		if(u32_w < 960) {
			u32_w = 960/chk_hosei;
			screen_width	= 960;
			screen_height	= (int)u32_w;
			screen_ofy = (screen_height-640)/2;
			set_draw_ofs(0,screen_ofy);
		} else {
			screen_width	= (int)u32_w;
			screen_height	= 640;
			screen_ofx = (screen_width-960)/2;
			disp_size_ofs = screen_ofx;
			set_draw_ofs(screen_ofx,0);
		}
	}

	public int auto_sign_in_chk(){
		int		ioflg = 0;

		// Returns entry 66 of the loaded data when the load reports more than 0, otherwise 0.
		if(data_idx_load(gameLibWork, gameLibWork.any_buff, 0, SYS_KEY_BUTTON_ON) > 0) {
			ioflg = gameLibWork.any_buff[66];
		}

		return ioflg;
	}

	//==============================
	private void xplay_ctrl_init()
	{
		xplay_flg = xplay_chk();
		xplay_chk_cnt = 0;
	}
	private void xplay_ctrl()
	{
		// With xplay_flg set, the controller is checked and then KEY_DIR_16 frames pass before the
		// next check; a detected key sets sys_save[KEY_DIR_17] and a large icade_btn_on_cnt.
		// Without xplay_flg, sys_save[KEY_DIR_17] follows whether icade_btn_on_cnt is positive.
		if(xplay_flg != 0) {
			if(xplay_chk_cnt == 0) {
				if(xplay_key_chk() != 0) {
					if(gameLibWork.sys_save[KEY_DIR_17] == 0) {
						gameLibWork.sys_save[KEY_DIR_17] = 1;
					}
					icade_btn_on_cnt = 99999;
				} else {
					if(gameLibWork.sys_save[KEY_DIR_17] != 0) {
						gameLibWork.sys_save[KEY_DIR_17] = 0;
					}
					icade_btn_on_cnt = 0;
				}
				xplay_chk_cnt = KEY_DIR_16;
			} else {
				xplay_chk_cnt--;
			}
		} else {
			if(icade_btn_on_cnt > 0) {
				if(gameLibWork.sys_save[KEY_DIR_17] == 0)
				gameLibWork.sys_save[KEY_DIR_17] = 1;
			} else {
				if(gameLibWork.sys_save[KEY_DIR_17] != 0)
				gameLibWork.sys_save[KEY_DIR_17] = 0;
			}
		}
	}
	private bool xplay_key_down_chk(UnityEngine.KeyCode keycode)
	{
		bool		ret = false;

		ret = UnityEngine.Input.GetKeyDown(keycode);
		return ret;
	}
	private int iphone_game_controller_ctrl()
	{
		int		ret = -1;

		return ret;
	}


	private string GetPlatformPrefix(){
		// Android gets the "Android" axis prefix; the editor and Windows platforms return null,
		// meaning keyboard input. Any other platform also returns null and records its name once
		// in ama_key_str_back.
		switch(UnityEngine.Application.platform){
		case UnityEngine.RuntimePlatform.Android: return "Android";
		case UnityEngine.RuntimePlatform.OSXEditor:
		case UnityEngine.RuntimePlatform.WindowsPlayer:
		case UnityEngine.RuntimePlatform.WindowsWebPlayer:
		case UnityEngine.RuntimePlatform.WindowsEditor: return null;
		default:
			if(ama_key_str_back == null){
				ama_key_str_back = string.Empty + UnityEngine.Application.platform;
			}
			return null;
		}
	}
	private bool Input_GetButton(int no)
	{
		// The prefix is cached in ama_key_str; because null is also the keyboard result, the
		// lookup repeats on every call on those platforms.
		if(ama_key_str == null){
			ama_key_str = GetPlatformPrefix();
		}

		if(ama_key_str == null){
			// PC仕様
			switch(no){
            // Button numbers 0-3 are up, down, right and left, and 4-12 map to single letter keys;
            // any other number is false.
            case 0: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.UpArrow	))	return true;else return false;
            case 1: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.DownArrow	))	return true;else return false;
            case 2: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightArrow))	return true;else return false;
            case 3: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftArrow	))	return true;else return false;
            case 4: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.A)			)	return true;else return false;
            case 5: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.B)    		) 	return true;else return false;
            case 6: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.X)    			)	return true;else return false;
            case 7: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.Y)    			)	return true;else return false;
            case 8: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.R)				)	return true;else return false;
            case 9: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.L)				)	return true;else return false;
            case 10: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.P)			)	return true;else return false;
            case 11: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.M)			)	return true;else return false;
			case 12: if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.H)			)	return true;else return false;
			default: return false;
			}
		} else {
			// Pad input reads as released while sys_key_clr_time is positive.
			if(sys_key_clr_time > 0) {
				return false;
			}

			if(no < 4) {
				// Directions come from the prefixed DpadX and DpadY axes, for example
				// "AndroidDpadY"; any positive y counts as up and any negative y as down.
				float x = UnityEngine.Input.GetAxisRaw(ama_key_str + "DpadX");
				float y = UnityEngine.Input.GetAxisRaw(ama_key_str + "DpadY");

				switch(no){
				case 0: if(y >  0.0f)	return true;else return false;
				case 1: if(y <  0.0f)	return true;else return false;
				case 2: if(x >  0.0f)	return true;else return false;
				case 3: if(x <  0.0f)	return true;else return false;
				default: return false;
				}
			}

			// Buttons other than 10 and 11 use the prefixed button name from ama_key; on a pad, 11
			// always reads false.
			if(no != 11 && no != 10) {
				if(UnityEngine.Input.GetButton(ama_key_str + ama_key[no])) return true;
			} else if(no == 10){
				float	ret;
				// Button 10 is an analog axis and counts as pressed at a magnitude of 0.2 or more;
				// for example -0.25 becomes 25 and returns true.
				ret = UnityEngine.Input.GetAxisRaw(ama_key_str + ama_key[no]);
				if(ret < 0.0f)		ret *= -1.0f;
				ret *= 100.0f;
				if(ret >= 20.0f)		return true;
			}

			return false;
		}
	}
}
