/*
 * Runs the battle scene's visual effects and layout. It queues frame-by-frame tweens of color,
 * alpha, position, rotation and scale for battle characters and the camera, places and sways the
 * camera, tracks which enemy occupies which slot and gives each one a position, draws and
 * hit-tests a row of page tabs, and assigns battle character materials. Each *_req_set method
 * writes a request into the first free row (column 0 == -1) of a KEY_DIR_16-row table on app. The
 * matching *_req_chk, called once per frame, counts down the wait, interpolates, applies the
 * result and frees the row once elapsed reaches the duration. In the translate and rotate tables
 * the id KEY_DIR_8 means the camera, whose results go to _cam, field_of_view and _rot.
 * set_3d_camera_sub feeds these tables, and page_window_touch_init must reset the tab touch state
 * before page_window_touch_ctrl runs.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Nine materials filled by btl_chr_material_load from the names in btl_chr_mat_name and handed
	/// out to renderers by btl_chr_material_set.
	/// </summary>
	public Material[] btcha_mtl_tbl = new Material[9];
	/// <summary>
	/// Camera rotation, set at once by set_3d_camera_sub in mode 0 and each frame by
	/// btl_chr_rotate_req_chk while a camera (KEY_DIR_8) rotation is running.
	/// </summary>
	public Quaternion _rot;
	// Where a monster stands in each battle area from 4 (x, y, z, then its turn x, y, z): 4-6 the front
	// row, 7-9 the back row, 10 alone.
	public float[,] btl_mon_pos_dat = {
		{ -2f, 0f, -2f, 0f, 0f, 0f }, { 0f, 0f, -2f, 0f, 0f, 0f }, { 2f, 0f, -2f, 0f, 0f, 0f },
		{ -2f, 0f, -4f, 0f, 0f, 0f }, { 0f, 0f, -4f, 0f, 0f, 0f }, { 2f, 0f, -4f, 0f, 0f, 0f },
		{ 0f, 0f, -3f, 0f, 0f, 0f } };
	// A correction (x, y, z) of where each monster model stands.
	public float[][] monster_pos_hosei = { new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f } };
	/// <summary>
	/// Touch slot (0-2) currently tracked by page_window_touch_ctrl, or -1 when none.
	/// </summary>
	public int page_window_touch_id;
	/// <summary>
	/// Tab the tracked touch started on, or -1 when none or when the touch reached a different tab.
	/// </summary>
	public int page_window_touch_idx;
	/// <summary>
	/// Two entries per scene object: index obj*2 picks the material for the object's first material
	/// slot, obj*2+1 for every later slot.
	/// </summary>
	public int[] btl_chr_mat_idx;
	/// <summary>
	/// Resource names under cha/Materials for the nine entries of btcha_mtl_tbl.
	/// </summary>
	public string[] btl_chr_mat_name;
	//--------------------------------------------------------------
	int chr_zoku_chk(GameLib app, int chr, int skill_no)
	{
		// The result depends only on column 1 of the skill's row: 1 when that value is anything
		// but 1, otherwise 0; app and chr do not affect it.
		if (skill_data_tbl[skill_no][1] != 1) {
			return 1;	//game added
		}
		return 0;
	}

	//--------------------------------------------------------------
	void page_window_draw(GameLib app, int x, int y, int width, int ofx, int max, int sel, int add, int dist)
	{
		int i;

		// Scale percent that stretches pattern 253 to width, e.g. width 60 on a 120-wide pattern
		// gives 50.
		int size = width * 100 / get_ptn_width(app, 253);
		// While add is non-zero the highlight slides: a green bar is drawn at the selected tab
		// shifted left by about ofx*add/dist pixels, with the 65535 factor keeping integer
		// precision. For example ofx 40, dist 4, add 1 moves it 10 pixels. dist must be non-zero
		// here.
		if (add != 0) {
			__setColor(app, (0 * 0x010000) + (255 * 0x0100) + (0 * 0x01));
			_fillRect(x - (width / 2) - (max - 1) * (ofx / 2) + (sel * ofx) - (ofx * 65535 / dist * add / 65535) + 6, y + 6, width - 12, 16);	//30fps
		}
		// Tab i's left edge is x - width/2 - (max-1)*(ofx/2) + i*ofx, which centers the row on x;
		// x 100, width 30, ofx 40, max 3 gives edges 45, 85, 125 and centers 60, 100, 140.
		for (i = 0; i < max; i++) {

			// At rest the selected tab gets a bar inset 6 pixels, whose green level is
			// icade_col_par_get() percent of 255, at full alpha.
			if (i == sel && add == 0) {
				fillRectRGB(x - (width / 2) - (max - 1) * (ofx / 2) + (i * ofx) + 6, y + 6, width - 12, 16, ((byte)(255 * icade_col_par_get() / 100) << 8) | unchecked((int)0xff000000), 0, 1);	//30fps
			}
			draw_ptn_sub2(app, 253, x - (width / 2) - (max - 1) * (ofx / 2) + (i * ofx), y, size, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
	}
	//--------------------------------------------------------------
	void page_window_touch_init(GameLib app)
	{
		// Must run before the first page_window_touch_ctrl call so no earlier tracking carries
		// over.
		page_window_touch_id  = -1;
		page_window_touch_idx = -1;
	}
	int page_window_touch_ctrl(GameLib app, int x, int y, int width, int ofx, int max, int sel)
	{
		int i;
		int j = 0;
		int dx;
		int ret = 0;

		// Uses the same tab geometry as page_window_draw, shifted by the screen offset to match
		// touch coordinates. Returns 0, or tab index plus one on a completed tap.
		x += screen_ofx;	//game added
		y += screen_ofy;	//game added

		// Looks for a touch slot that is down now but empty in last_touch_pos, and that is either
		// untracked or is the tracked slot.
		for (i = 0; i < 3; i++) {
			if (touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1) {
				if (page_window_touch_id == -1 || page_window_touch_id == i) {
					for (j = 0; j < max; j++) {
						dx = x - (width / 2) - (max - 1) * (ofx / 2) + (j * ofx);
						// A tab matches when the touch's first position lies strictly inside it,
						// width wide and KEY_DIR_14 tall; once a touch is tracked, its current
						// position also counts.
						if (first_touch_pos_x[i] > dx      && first_touch_pos_x[i] < dx + width && first_touch_pos_y[i] > y && first_touch_pos_y[i] < y + KEY_DIR_14) {
							break;
						} else if (page_window_touch_id != -1 && touch_pos_x[i] > dx && touch_pos_x[i] < dx + width && touch_pos_y[i] > y && touch_pos_y[i] < y + KEY_DIR_14) {	//30fps
							break;
						}
					}
					// j < max means a tab matched, so the slot loop stops with i at that slot.
					if (j < max) {
						break;
					}
				}
			}
		}
		// A match found: the first one starts tracking, while a tracked touch landing on a
		// different tab clears the tab index so it can no longer produce a hit.
		if (i < 3) {
			if (page_window_touch_id == -1) {
				page_window_touch_id  = i;
				page_window_touch_idx = j;
			} else if (page_window_touch_idx != -1 && page_window_touch_idx != j) {
				page_window_touch_idx = -1;
			}
		} else {
			// With no match, the tracked slot's last_touch_pos is checked: if it lies on the
			// recorded tab, the result is that tab plus one (tab 2 returns 3). Tracking is reset
			// afterwards either way.
			if (page_window_touch_idx != -1) {
				for (i = 0; i < 3; i++) {
					if (last_touch_pos_x[i] != -1 && page_window_touch_id == i) {
						for (j = 0; j < max; j++) {
							dx = x - (width / 2) - (max - 1) * (ofx / 2) + (j * ofx);
							if (last_touch_pos_x[i] > dx && last_touch_pos_x[i] < dx + width && last_touch_pos_y[i] > y && last_touch_pos_y[i] < y + KEY_DIR_14) {
								break;
							}
						}
						if (j < max && page_window_touch_idx == j) {
							break;
						}
					}
				}
				if (i < 3) {
					ret = page_window_touch_idx + 1;
				}
			}
			page_window_touch_id  = -1;
			page_window_touch_idx = -1;
		}
		return ret;
	}
	//--------------------------------------------------------------
	void set_3d_camera(GameLib app, int type, int mode, int time, int wait)
	{
		// Same as set_3d_camera_sub with a zero extra offset.
		set_3d_camera_sub(app, type, mode, time, wait, new Vector3(0f, 0f, 0f));
	}

	void set_3d_camera_sub(GameLib app, int type, int mode, int time, int wait, Vector3 ofs_tvec)
	{
		// Nothing happens when the type is already active; btl_gcam_type is recorded at the end so
		// repeated calls are skipped. Row type of btl_cam_dat holds position (columns 0-2), Euler
		// angles (3-5) and field of view (6).
		if (app.btl_gcam_type != type) {
			int i;
			int fwd_sum = 0;
			int back_sum = 0;
			float[] ofs_tbl = { 0f, 0f, 0f };

			// Mode 0 jumps there at once (ofs_tbl is still zero here) and calls mov_rol_req_reset.
			if (mode == 0) {
				_cam   = new Vector3(btl_cam_dat[type, 0] + ofs_tbl[0], btl_cam_dat[type, 1] + ofs_tbl[1], btl_cam_dat[type, 2] + ofs_tbl[2]);		//30fps
				_rot   = Quaternion.Euler(btl_cam_dat[type, 3], btl_cam_dat[type, 4], btl_cam_dat[type, 5]);	//30fps
				field_of_view = btl_cam_dat[type, 6];																			//30fps
				mov_rol_req_reset(app);			//30fps
			} else if (mode == 2) {
				// Mode 2 tweens the camera to a spot offset from the x and z of the character at
				// the head of the action queue, plus ofs_tvec; y is taken from the table alone.
				btl_chr_trans_req_set(app, KEY_DIR_8, new Vector3(app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 0] + btl_cam_dat[type, 0] + ofs_tvec.x, btl_cam_dat[type, 1] + ofs_tvec.y, app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 2] + btl_cam_dat[type, 2] + ofs_tvec.z), btl_cam_dat[type, 6], time, wait);		//30fps
				btl_chr_rotate_req_set(app, KEY_DIR_8, new Vector3(btl_cam_dat[type, 3], btl_cam_dat[type, 4], btl_cam_dat[type, 5]), time, wait);																				//30fps
			} else {
				// Other modes tween to the table position. Camera type 2 adds adjustments unless
				// forward_cnt or back_cnt is 3.
				if (type == 2 && app.forward_cnt != 3 && app.back_cnt != 3) {
					// With bit 0x10000000 clear on index btl_ply_max (the first enemy), fwd_sum
					// becomes the leftmost and back_sum the rightmost column (0-2) holding a
					// living enemy in either row, each minus 1.
					if ((app.btl_chr_flg2[app.btl_ply_max] & 0x10000000) == 0) {
						for (i = 0; i < 3; i++) {
							if ((area_chr_chk(app, 4 + i, 1) != 0 && app.btl_chr_hp[area_emy_idx_get(app, 4 + i)] > 0) ||
								(area_chr_chk(app, 7 + i, 1) != 0 && app.btl_chr_hp[area_emy_idx_get(app, 7 + i)] > 0)) {
								fwd_sum = i - 1;
								break;
							}
						}
						for (i = 2; i >= 0; i--) {
							if ((area_chr_chk(app, 4 + i, 1) != 0 && app.btl_chr_hp[area_emy_idx_get(app, 4 + i)] > 0) ||
								(area_chr_chk(app, 7 + i, 1) != 0 && app.btl_chr_hp[area_emy_idx_get(app, 7 + i)] > 0)) {
								back_sum = i - 1;
								break;
							}
						}
						if (app.back_cnt == 0) {
							ofs_tbl[0] = 0.03f;
							ofs_tbl[1] = 0.6f;
							ofs_tbl[2] = 2.3f;
						}
					} else if (app.scr_hensu[317] != 71 && app.scr_hensu[317] != 75) {	//game added
						ofs_tbl[0] = -0.4f;
						ofs_tbl[2] = 1.0f;		//30fps
					}
				}
				// Each unit of the sum moves the camera 0.6 in x and -0.1 in y and z. Enemies only
				// in column 2 give 1 + 1 = 2, so x +1.2 and y, z -0.2; enemies spread across all
				// three columns give -1 + 1 = 0 and no shift.
				if (fwd_sum + back_sum != 0) {
					btl_chr_trans_req_set(app, KEY_DIR_8, new Vector3(btl_cam_dat[type, 0] + (0.6f * (fwd_sum + back_sum)) + ofs_tbl[0], /*game*/		//30fps
													 btl_cam_dat[type, 1] + (-0.1f * (fwd_sum + back_sum)) + ofs_tbl[1], btl_cam_dat[type, 2] + (-0.1f * (fwd_sum + back_sum)) + ofs_tbl[2]), btl_cam_dat[type, 6], time, wait);			//30fps
				} else {
					btl_chr_trans_req_set(app, KEY_DIR_8, new Vector3(btl_cam_dat[type, 0] + ofs_tbl[0], /*game*/
																	 btl_cam_dat[type, 1] + ofs_tbl[1], btl_cam_dat[type, 2] + ofs_tbl[2]), btl_cam_dat[type, 6], time, wait);			//30fps
				}
				btl_chr_rotate_req_set(app, KEY_DIR_8, new Vector3(btl_cam_dat[type, 3], btl_cam_dat[type, 4], btl_cam_dat[type, 5]), time, wait);			//30fps
			}
			app.btl_gcam_type = type;
		}
	}
	//--------------------------------------------------------------
	void area_emy_idx_set(GameLib app, int area, int idx, int size)
	{
		// Maps area numbers onto the six slots of area_emy_idx_tbl: 10 becomes slot 0, numbers
		// above 10 drop by 6, then all drop by 4, so areas 4-9 become slots 0-5.
		if (area == 10) {		//game change
			area = 4;
		} else if (area >= 10) {
			area -= 6;
		}
		area -= 4;
		// Sizes 4, 2 and 6 fill one column in both rows (slots c and c+3); size 3 fills the slot
		// and the one two further on; any other size fills one slot. Size 4 at area 8 fills slots
		// 1 and 4, size 3 at area 4 fills 0 and 2.
		if (size == 4 || size == 2 || size == 6) {
			app.area_emy_idx_tbl[area % 3    ] = (sbyte)idx;
			app.area_emy_idx_tbl[(area % 3) + 3] = (sbyte)idx;
		} else if (size == 3) {
			app.area_emy_idx_tbl[area    ] = (sbyte)idx;
			app.area_emy_idx_tbl[area + 2] = (sbyte)idx;	//game change
		} else {
			app.area_emy_idx_tbl[area] = (sbyte)idx;
		}
	}
	//--------------------------------------------------------------
	int area_free_chk(GameLib app, int size, int cnt)
	{
		int i;
		int ret = 0;
		// Returns 1 when at least one placement for this size is empty. Sizes 4, 6, 2 and 1 try
		// the three front areas; the others try six.
		int max = 6;

		if (size == 4 || size == 6 || size == 2|| size == 1) {
			max = 3;
		}
		// For sizes 4 and 6, only the first column is tried unless wlong_emy_num equals cnt.
		if (size == 4 || size == 6) {
			if (app.wlong_emy_num != cnt) {
				max = 1;
			}
		}
		for (i = 0; i < max; i++) {
			// Indices 1 and 4 are never tried, so size 1, for example, checks only areas 4 and 6.
			if ((i % 3) != 1) {	//30fps game change added
				// Sizes 4, 6 and 2 need the area and the one three further on empty, and size 3
				// the area and the one two further on. Other sizes need only the area itself,
				// matching the slots area_emy_idx_set fills.
				if (size == 4 || size == 6 || size == 2) {
					if (area_chr_chk(app, 4 + i, 1) == 0 && area_chr_chk(app, 4 + i + 3, 1) == 0) {
						break;
					}
				} else if (size == 3) {
					if (area_chr_chk(app, 4 + i, 1) == 0 && area_chr_chk(app, 4 + i + 2, 1) == 0) {
						break;
					}
				} else {
					if (area_chr_chk(app, 4 + i, 1) == 0) {
						break;
					}
				}
			}
		}
		if (i != max) {
			ret = 1;
		}
		return ret;
	}
	//--------------------------------------------------------------
	void area_data_del(GameLib app, int idx)
	{
		// Clears every slot holding idx; idx -1 clears all six.
		for (int i = 0; i < 6; i++) {
			if (app.area_emy_idx_tbl[i] == idx || idx == -1) {
				app.area_emy_idx_tbl[i] = -1;
			}
		}
	}
	//--------------------------------------------------------------
	void btl_chr_color_req_set(GameLib app, int idx, int r, int g, int b, int time, int wait)
	{
		// Uses the first free row; when all KEY_DIR_16 rows are busy the request is dropped.
		// Columns: 0 character, 1-3 target RGB 0-255, 4 duration frames, 5 wait frames, 6 elapsed
		// frames.
		for (int i = 0; i < KEY_DIR_16; i++) {
			if (app.btl_chr_color_req[i, 0] == -1) {
				app.btl_chr_color_req[i, 0] = (short)idx;
				app.btl_chr_color_req[i, 1] = (short)r;
				app.btl_chr_color_req[i, 2] = (short)g;
				app.btl_chr_color_req[i, 3] = (short)b;
				app.btl_chr_color_req[i, 4] = (short)time;
				app.btl_chr_color_req[i, 5] = (short)wait;
				app.btl_chr_color_req[i, 6] = 0;
				break;
			}
		}
	}

	//--------------------------------------------------------------
	void btl_chr_color_req_chk(GameLib app)
	{
		int i;
		float lpar;
		float add;
		Color col_org;
		Color col_trg;
		Color col;

		// Rows still waiting count column 5 down. Running rows blend from btl_chr_col toward the
		// target by elapsed/duration, so elapsed 5 of 10 gives halfway.
		for (i = 0; i < KEY_DIR_16; i++) {				//[30fps]
			if (app.btl_chr_color_req[i, 0] != -1) {
				if (app.btl_chr_color_req[i, 5] == 0) {
					int chr = app.btl_chr_color_req[i, 0];

					lpar = (float)1 / app.btl_chr_color_req[i, 4];
					add = lpar * app.btl_chr_color_req[i, 6];

					// The start is the stored color, which changes only when the request ends, so
					// the blend is linear from a fixed start.
					col_org = new Color(app.btl_chr_col[chr, 0], app.btl_chr_col[chr, 1], app.btl_chr_col[chr, 2], (float)app.btl_chr_alpha[chr] / 100);
					col_trg = new Color((float)app.btl_chr_color_req[i, 1] / 255, (float)app.btl_chr_color_req[i, 2] / 255, (float)app.btl_chr_color_req[i, 3] / 255, (float)app.btl_chr_alpha[chr] / 100);
					col = Color.Lerp(col_org, col_trg, add);
					// On the last frame add is 1 and the target is shown; the stored color is
					// written only for indices below btl_chr_max, then the row is freed.
					if (app.btl_chr_color_req[i, 6] >= app.btl_chr_color_req[i, 4]) {
						if (chr < app.btl_chr_max) {			//[0710_1]
							app.btl_chr_col[chr, 0] = col_trg.r;
							app.btl_chr_col[chr, 1] = col_trg.g;
							app.btl_chr_col[chr, 2] = col_trg.b;
						}
						app.btl_chr_color_req[i, 0] = -1;
						app.btl_chr_color_req[i, 1] = -1;
						app.btl_chr_color_req[i, 2] = -1;
						app.btl_chr_color_req[i, 3] = -1;
						app.btl_chr_color_req[i, 4] = -1;
						app.btl_chr_color_req[i, 5] = -1;
						app.btl_chr_color_req[i, 6] = 0;
					} else {
						app.btl_chr_color_req[i, 6]++;
					}
					g3d_col_set_chr(app, chr, col.r, col.g, col.b, ((float)app.btl_chr_alpha[chr] / 100), 0);
				} else {
					app.btl_chr_color_req[i, 5]--;
				}
			}
		}
	}
	//--------------------------------------------------------------
	void btl_chr_alpha_req_set(GameLib app, int idx, int alpha, int time, int wait)
	{
		// Same free-row rule as the color queue. Columns: 0 character, 1 target alpha percent, 2
		// duration frames (must be non-zero), 3 wait, 4 elapsed.
		for (int i = 0; i < KEY_DIR_16; i++) {
			if (app.btl_chr_alpha_req[i, 0] == -1) {
				app.btl_chr_alpha_req[i, 0] = (short)idx;
				app.btl_chr_alpha_req[i, 1] = (short)alpha;
				app.btl_chr_alpha_req[i, 2] = (short)time;
				app.btl_chr_alpha_req[i, 3] = (short)wait;
				app.btl_chr_alpha_req[i, 4] = 0;
				break;
			}
		}
	}
	//--------------------------------------------------------------
	void btl_chr_alpha_req_chk(GameLib app)
	{
		int i;
		int alpha;
		float color;

		for (i = 0; i < KEY_DIR_16; i++) {
			if (app.btl_chr_alpha_req[i, 0] != -1) {
				if (app.btl_chr_alpha_req[i, 3] == 0) {
					int chr = app.btl_chr_alpha_req[i, 0];

					if (chr < app.btl_chr_max) {
						// Integer steps from the stored alpha: 100 toward 0 over 10 frames at
						// elapsed 3 gives 100 + (-100*3/10) = 70, shown as 0.7. Indices at or
						// above btl_chr_max start from 100.
						alpha = (app.btl_chr_alpha_req[i, 1] - app.btl_chr_alpha[chr]) * app.btl_chr_alpha_req[i, 4] / app.btl_chr_alpha_req[i, 2];
						color = (float)(app.btl_chr_alpha[chr] + alpha) / 100;
					} else {
						alpha = (app.btl_chr_alpha_req[i, 1] - 100) * app.btl_chr_alpha_req[i, 4] / app.btl_chr_alpha_req[i, 2];
						color = (float)(100 + alpha) / 100;
					}

					// The final frame shows the exact target and stores it for indices below
					// btl_chr_max before freeing the row.
					if (app.btl_chr_alpha_req[i, 4] >= app.btl_chr_alpha_req[i, 2]) {
						color = (float)app.btl_chr_alpha_req[i, 1] / 100;
						if (chr < app.btl_chr_max) {			//[0710_1]
							app.btl_chr_alpha[chr] = (app.btl_chr_alpha_req[i, 1]);
						}
						app.btl_chr_alpha_req[i, 0] = -1;
						app.btl_chr_alpha_req[i, 1] = -1;
						app.btl_chr_alpha_req[i, 2] = -1;
						app.btl_chr_alpha_req[i, 3] = -1;
						app.btl_chr_alpha_req[i, 4] = 0;
					} else {
						app.btl_chr_alpha_req[i, 4]++;
					}

					g3d_col_set_chr(app, chr, app.btl_chr_col[chr, 0], app.btl_chr_col[chr, 1], app.btl_chr_col[chr, 2], color, 0);
				} else {
					app.btl_chr_alpha_req[i, 3]--;
				}
			}
		}
	}

	//--------------------------------------------------------------
	void btl_chr_trans_req_set(GameLib app, int idx, Vector3 vec, float fov, int time, int wait)
	{
		// Columns: 0 id (KEY_DIR_8 for the camera), 1 duration, 2 wait, 3 elapsed, 4 target field
		// of view times 100, 5 per-frame field-of-view step filled in later. reqf row 0 holds the
		// target, row 1 the start captured when the tween begins.
		for (int i = 0; i < KEY_DIR_16; i++) {				//[30fps]
			if (app.btl_chr_trans_req[i, 0] == -1) {
				app.btl_chr_trans_req[i, 0] = (short)idx;
				app.btl_chr_trans_req[i, 1] = (short)time;
				app.btl_chr_trans_req[i, 2] = (short)wait;
				app.btl_chr_trans_req[i, 4] = (short)(fov * 100);			//30fps
				app.btl_chr_trans_req[i, 3] = 0;

				app.btl_chr_trans_reqf[i, 0] = vec;
				app.btl_chr_trans_reqf[i, 1].x = 0;
				app.btl_chr_trans_reqf[i, 1].y = 0;
				app.btl_chr_trans_reqf[i, 1].z = 0;
				app.chr_move_flg = true;

				break;
			}
		}
	}
	//--------------------------------------------------------------
	void btl_chr_trans_req_chk(GameLib app)
	{
		int i;
		int j;
		int chr;
		int idx = 0;
		float tbl;
		float add;
		Vector3 trans;

		trans = new Vector3(0f, 0f, 0f);

		// Any active row keeps chr_move_flg raised; this method never clears it.
		for (i = 0; i < KEY_DIR_16; i++) {			//[30fps]
			if (app.btl_chr_trans_req[i, 0] != -1) {
				app.chr_move_flg = true;
				if (app.btl_chr_trans_req[i, 2] == 0) {
					chr = app.btl_chr_trans_req[i, 0];
					if (chr == KEY_DIR_8) {
						// On the first running frame the camera starts from app.kp_cam, and its
						// field-of-view step is (target*100 - current*100)/duration hundredths,
						// truncated. 45 to 60 over 30 frames gives 50, so +0.5 per frame.
						if (app.btl_chr_trans_req[i, 3] == 0) {
							app.btl_chr_trans_reqf[i, 1] = app.kp_cam;
							app.btl_chr_trans_req[i, 5] = (short)((app.btl_chr_trans_req[i, 4] - (field_of_view * 100)) / app.btl_chr_trans_req[i, 1]);		//30fps
						}
					} else {
						// Players map to scene object scr_hensu[269 + chr]; enemies map to 8 plus
						// their offset past btl_ply_max.
						if (chr < app.btl_ply_max) {
							idx = app.scr_hensu[269 + chr];
						} else {
							idx = 8 + chr - app.btl_ply_max;
						}
						if (app.btl_chr_trans_req[i, 3] == 0 && GSYS.cobj_data_obj[idx] != null) {
							app.btl_chr_trans_reqf[i, 1] = GSYS.cobj_data_obj[idx].transform.position;
						}
					}
					// Ease-out: add sums 1.5/T - j/T^2 over the elapsed frames. For T 10, elapsed
					// 1 gives 0.15, 5 gives 0.65, 9 gives 0.99 and 10 gives 1.05, which
					// Vector3.Lerp clamps to 1.
					tbl = 1f / app.btl_chr_trans_req[i, 1];
					add = 0f;
					for (j = 0; j < app.btl_chr_trans_req[i, 3]; j++) {
						add += tbl * 1.5f - (tbl * j / app.btl_chr_trans_req[i, 1]);
					}
					trans = Vector3.Lerp(app.btl_chr_trans_reqf[i, 1], app.btl_chr_trans_reqf[i, 0], add);
					// The field of view steps every running frame including the first; truncation
					// leftovers vanish when it snaps to the exact target at the end.
					if (chr == KEY_DIR_8 && app.btl_chr_trans_req[i, 5] != 0) {
						tbl = (float)app.btl_chr_trans_req[i, 5] / 100;
						field_of_view += tbl;
					}

					if (app.btl_chr_trans_req[i, 3] >= app.btl_chr_trans_req[i, 1]) {
						trans = app.btl_chr_trans_reqf[i, 0];
						if (chr == KEY_DIR_8) {
							field_of_view = (float)app.btl_chr_trans_req[i, 4] / 100;	//30fps
						}
						app.btl_chr_trans_req[i, 0] = -1;
						app.btl_chr_trans_req[i, 1] = -1;
						app.btl_chr_trans_req[i, 2] = -1;
						app.btl_chr_trans_req[i, 3] = -1;

						app.btl_chr_trans_reqf[i, 0].x = 0;
						app.btl_chr_trans_reqf[i, 0].y = 0;
						app.btl_chr_trans_reqf[i, 0].z = 0;
						app.btl_chr_trans_reqf[i, 1].x = 0;
						app.btl_chr_trans_reqf[i, 1].y = 0;
						app.btl_chr_trans_reqf[i, 1].z = 0;
					} else {
						app.btl_chr_trans_req[i, 3]++;
					}
					// A character with no scene object is not moved, but its tween still runs to
					// completion.
					if (chr == KEY_DIR_8) {
						_cam = trans;
					} else if (GSYS.cobj_data_obj[idx] != null) {
						GSYS.cobj_data_obj[idx].transform.position = trans;
					}
				} else {
					app.btl_chr_trans_req[i, 2]--;
				}
			}
		}
	}
	//--------------------------------------------------------------
	void btl_chr_rotate_req_set(GameLib app, int idx, Vector3 vec, int time, int wait)
	{
		// Same columns 0-3 as the translate queue; the target quaternion is built from Euler
		// angles and the start is captured when the tween begins.
		for (int i = 0; i < KEY_DIR_16; i++) {			//[30fps]
			if (app.btl_chr_rotate_req[i, 0] == -1) {
				app.btl_chr_rotate_req[i, 0] = (short)idx;
				app.btl_chr_rotate_req[i, 1] = (short)time;
				app.btl_chr_rotate_req[i, 2] = (short)wait;
				app.btl_chr_rotate_req[i, 3] = 0;

				app.btl_chr_rotate_reqf[i, 0] = Quaternion.Euler(vec);
				app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}
		}
	}
	//--------------------------------------------------------------
	void btl_chr_rotate_req_set2(GameLib app, int idx, Quaternion qua, int time, int wait)
	{
		// Like btl_chr_rotate_req_set, but the target is given as a quaternion.
		for (int i = 0; i < KEY_DIR_16; i++) {			//[30fps]
			if (app.btl_chr_rotate_req[i, 0] == -1) {
				app.btl_chr_rotate_req[i, 0] = (short)idx;
				app.btl_chr_rotate_req[i, 1] = (short)time;
				app.btl_chr_rotate_req[i, 2] = (short)wait;
				app.btl_chr_rotate_req[i, 3] = 0;

				app.btl_chr_rotate_reqf[i, 0] = qua;
				app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}
		}
	}
	//--------------------------------------------------------------
	void btl_chr_rotate_req_chk(GameLib app)
	{
		int i;
		int j;
		int chr;
		int idx = 0;
		float tbl;
		float add;
		Quaternion rot;

		rot = Quaternion.identity;

		for (i = 0; i < KEY_DIR_16; i++) {			//[30fps]
			if (app.btl_chr_rotate_req[i, 0] != -1) {
				app.chr_move_flg = true;
				if (app.btl_chr_rotate_req[i, 2] == 0) {
					chr = app.btl_chr_rotate_req[i, 0];
					if (chr == KEY_DIR_8) {
						if (app.btl_chr_rotate_req[i, 3] == 0) {
							app.btl_chr_rotate_reqf[i, 1] = app.kp_qua;
						}
					} else {
						if (chr < app.btl_ply_max) {
							idx = app.scr_hensu[269 + chr];
						} else {
							idx = 8 + chr - app.btl_ply_max;
						}
						if (app.btl_chr_rotate_req[i, 3] == 0 && GSYS.cobj_data_obj[idx] != null) {
							app.btl_chr_rotate_reqf[i, 1] = GSYS.cobj_data_obj[idx].transform.rotation;
						}
					}
					// Same ease-out curve as btl_chr_trans_req_chk; the camera starts from
					// app.kp_qua, and Quaternion.Lerp clamps the final frame's overshoot.
					tbl = 1f / app.btl_chr_rotate_req[i, 1];
					add = 0f;
					for (j = 0; j < app.btl_chr_rotate_req[i, 3]; j++) {
						add += tbl * 1.5f - (tbl * j / app.btl_chr_rotate_req[i, 1]);
					}
					rot = Quaternion.Lerp(app.btl_chr_rotate_reqf[i, 1], app.btl_chr_rotate_reqf[i, 0], add);

					if (app.btl_chr_rotate_req[i, 3] >= app.btl_chr_rotate_req[i, 1]) {
						rot = app.btl_chr_rotate_reqf[i, 0];
						app.btl_chr_rotate_req[i, 0] = -1;
						app.btl_chr_rotate_req[i, 1] = -1;
						app.btl_chr_rotate_req[i, 2] = -1;
						app.btl_chr_rotate_req[i, 3] = -1;

						app.btl_chr_rotate_reqf[i, 0] = Quaternion.identity;
						app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
					} else {
						app.btl_chr_rotate_req[i, 3]++;
					}
					if (chr == KEY_DIR_8) {
						_rot = rot;
					} else if (GSYS.cobj_data_obj[idx] != null) {
						GSYS.cobj_data_obj[idx].transform.rotation = rot;
					}
				} else {
					app.btl_chr_rotate_req[i, 2]--;
				}
			}
		}
	}
	//--------------------------------------------------------------
	void btl_chr_scale_req_set(GameLib app, int idx, int scale, int time, int wait)
	{
		// Columns: 0 character, 1 duration, 2 wait, 3 elapsed, 4 target scale percent, 5 start
		// scale percent taken from the x scale when queued, not when the wait ends.
		for (int i = 0; i < KEY_DIR_16; i++) {
			if (app.btl_chr_scale_req[i, 0] == -1) {
				app.btl_chr_scale_req[i, 0] = (short)idx;
				app.btl_chr_scale_req[i, 1] = (short)time;
				app.btl_chr_scale_req[i, 2] = (short)wait;
				app.btl_chr_scale_req[i, 3] = 0;
				app.btl_chr_scale_req[i, 4] = (short)scale;
				app.btl_chr_scale_req[i, 5] = (short)(app.btl_chr_scale[idx, 0]*100);		//30fps	game change
				app.chr_move_flg = true;		//30fps
				break;
			}
		}
	}
	//--------------------------------------------------------------
	void btl_chr_scale_req_chk(GameLib app)
	{
		int i;
		int chr;
		int idx = 0;

		for (i = 0; i < KEY_DIR_16; i++) {
			if (app.btl_chr_scale_req[i, 0] != -1) {
				app.chr_move_flg = true;		//30fps
				if (app.btl_chr_scale_req[i, 2] == 0) {
					chr = app.btl_chr_scale_req[i, 0];
					if (chr < app.btl_ply_max) {
						idx = app.scr_hensu[269 + chr];
					} else {
						idx = 8 + chr - app.btl_ply_max;
					}
					// Linear: per-frame step is (target - start)/duration/100. 100 to 150 over 5
					// frames gives 0.1, so elapsed 2 draws the stored scale plus 0.2; the stored
					// scale stays unchanged until completion.
					float scale = (float)(app.btl_chr_scale_req[i, 4] - app.btl_chr_scale_req[i, 5]) / (float)app.btl_chr_scale_req[i, 1] / 100;	//30fps
					float add = scale * app.btl_chr_scale_req[i, 3];	//30fps
					if (app.btl_chr_scale_req[i, 3] >= app.btl_chr_scale_req[i, 1]) {
						// At completion all three axes shift by target/100 minus the stored x
						// scale, keeping differences between axes; add is zeroed so the drawn
						// scale equals the stored one.
						add = ((float)app.btl_chr_scale_req[i, 4] / 100 - app.btl_chr_scale[chr, 0]);		//30fps
						app.btl_chr_scale[chr, 0] += add;
						app.btl_chr_scale[chr, 1] += add;
						app.btl_chr_scale[chr, 2] += add;
						add = 0f;
						app.btl_chr_scale_req[i, 0] = -1;
						app.btl_chr_scale_req[i, 1] = -1;
						app.btl_chr_scale_req[i, 2] = -1;
						app.btl_chr_scale_req[i, 3] = -1;
						app.btl_chr_scale_req[i, 4] = 0;
						app.btl_chr_scale_req[i, 5] = 0;
					} else {
						app.btl_chr_scale_req[i, 3]++;
					}
					// The scale is drawn on the scene object index but stored per character index.
					M_postScale(idx, app.btl_chr_scale[chr, 0] + add, app.btl_chr_scale[chr, 1] + add, app.btl_chr_scale[chr, 2] + add);	//30fps
				} else {
					app.btl_chr_scale_req[i, 2]--;
				}
			}
		}
	}

	//--------------------------------------------------------------
	void gcam_rotate_ctrl(GameLib app)
	{
		Ray m_ray;
		Vector3 point = new Vector3(0f, 0f, 0f);

		if (app.bcombo_ply_flg == false) {
			if (app.btl_gcam_type != KEY_DIR_17) {				//game other change
				if (app.btl_gcam_type != 3) {
					// Pivot is 10 units ahead along the view center. The battle-start countdown
					// stops at 0 and sets not_flip_cnt to 2 when it reads 70.
					m_ray = gcam.camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
					point = m_ray.GetPoint(10);
					if (app.btl_start_mov) {
						if (app.btl_start_mov_time == 70) {			//game change
							app.not_flip_cnt = 2;
						}
						if (app.btl_start_mov_time != 0) {
							app.btl_start_mov_time -= 1;
						}
					}
				} else {
					// Type 3 orbits a fixed pivot.
					point.Set(0, 0.8f, 2.85f);
				}
				// RotateAround turns the camera from its current pose by the given degrees about
				// app._up through the pivot: type 0 uses gcam_angle - 12, type 3 gcam_angle, the
				// others 0. LookAt then faces the pivot.
				if (app.btl_gcam_type == 3 || app.btl_gcam_type == 0) {
					if (app.btl_gcam_type != 3) {
						gcam.camera.transform.RotateAround(point, app._up, app.gcam_angle - 12f);	//30fps
					} else {
						gcam.camera.transform.RotateAround(point, app._up, app.gcam_angle);			//30fps
					}
				} else {
					gcam.camera.transform.RotateAround(point, app._up, 0);
				}
				gcam.camera.transform.LookAt(point);
				// Type 0 sways: gcam_angle_add flips to +0.01 below 1.5 and to -0.01 above 4, so
				// the angle bounces between about 1.5 and 4. Type 3 climbs 0.02 per call and wraps
				// to 0 at 360.
				if (app.btl_gcam_type == 3 || app.btl_gcam_type == 0) {
					app.gcam_angle += app.gcam_angle_add;
					if (app.btl_gcam_type != 3) {
						if (app.gcam_angle < 1.5f) {
							app.gcam_angle_add = 0.01f;
						} else if (app.gcam_angle > 4f) {
							app.gcam_angle_add = -0.01f;
						}
					} else {
						app.gcam_angle_add = 0.02f;
						if (app.gcam_angle >= 360) {
							app.gcam_angle = 0;
						}
					}
				}
			}
		}
	}
	//--------------------------------------------------------------
	float emy_pos_get(GameLib app, int emy_idx, int area, int pos)
	{
		// The size comes from column 1 of the enemy's monster_dat_tbl row, found by its offset
		// past btl_ply_max.
		return emy_pos_get_sub(app, emy_idx, area, pos, app.monster_dat_tbl[emy_idx - app.btl_ply_max][1]);
	}
	//--------------------------------------------------------------
	float emy_pos_get_sub(GameLib app, int emy_idx, int area, int pos, int size)
	{
		float ret;

		ret = btl_mon_pos_dat[area, pos];
		// Enemies with bit 0x10000000 use row 6, or a size-specific row for sizes 7, 4, 6, 2 and
		// 8. This holds except while phase 2 or 4 has an acting character with flag 0x04 and no
		// effect pending.
		if ((app.btl_chr_flg2[emy_idx] & 0x10000000) != 0 &&
			((app.btl_pha != 2 && app.btl_pha != 4) || ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x04) == 0 || app.effect_set_flg))) {
			ret = btl_mon_pos_dat[6, pos];
			if (size == 7 || size == 4 || size == 6) {	//game change
				ret = btl_mon_pos_dat[KEY_DIR_SC_DN, pos];
			} else if (size == 2) {
				ret = btl_mon_pos_dat[KEY_DIR_6, pos];
			} else if (size == 8) {
				ret = btl_mon_pos_dat[KEY_DIR_13, pos];
			}
		} else if (app.scr_hensu[317] == 76 || app.scr_hensu[317] == 78 || app.scr_hensu[317] == 79 || app.scr_hensu[317] == 80 || app.scr_hensu[317] == 81) {	//game added
			// When scr_hensu[317] is 76 or 78-81, rows are offset by KEY_DIR_7, and image numbers
			// KEY_DIR_7 to KEY_DIR_11 stand at x 0.
			ret = btl_mon_pos_dat[area + KEY_DIR_7, pos];
			if (app.btl_chr_img_no[emy_idx] == KEY_DIR_7 || app.btl_chr_img_no[emy_idx] == KEY_DIR_8 || app.btl_chr_img_no[emy_idx] == KEY_DIR_9 || app.btl_chr_img_no[emy_idx] == KEY_DIR_10 || app.btl_chr_img_no[emy_idx] == KEY_DIR_11) {
				if (pos == 0) {
					ret = 0;
				}
			}
		} else if (pos < 3 && size == 1 && area < 3) {
			// Size 1 in rows 0-2 adds 0.5 to z.
			if (pos == 2) {
				ret += 0.5f;
			}
		} else {
			// For rows below 7, sizes 4 and 6 read the row 7 further on and size 2 the row 14
			// further on.
			if (size == 4 || size == 6) {		//game change
				if (area < 7) {
					ret = btl_mon_pos_dat[area + 7, pos];
				}
			} else if (size == 2) {
				if (area < 7) {
					ret = btl_mon_pos_dat[area + 14, pos];
				}
			}
		}
		if (pos < 3) {
			// The model correction is added to x, y and z, except x while phase 2 or 4 has an
			// acting character with flag 0x04 and no effect pending.
			if ((app.btl_pha != 2 && app.btl_pha != 4) || ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x04) == 0 || app.effect_set_flg || pos != 0)) {	//game change
				ret += monster_pos_hosei[app.btl_chr_img_no[emy_idx]][pos];
			}
		}
		return ret;
	}
	//--------------------------------------------------------------
	void dcount_dat_set(GameLib app, int idx, int num, int wait)
	{
		// Sets flag bit 26, then starts stat counter KEY_DIR_2 with num for both count arguments;
		// wait does not affect the result.
		btl_chr_flg_set(app, idx, (1 << 26));
		stat_counter_set(app, idx, KEY_DIR_2, num, num);
	}
	//------------------------------------------------------------------
	void btl_chr_material_load()
	{
		// Any exception ends loading and is ignored, leaving later entries as they were; a missing
		// resource yields null through the as cast.
		try {
				for (int i = 0; i < 9; i++) {
					btcha_mtl_tbl[i] = Resources.Load("cha/Materials/" + btl_chr_mat_name[i]) as Material;
				}
		} catch (System.Exception) {
		}
	}
	//------------------------------------------------------------------
	void btl_chr_material_set(int obj_idx)
	{
		int i;
		int j;
		int cnt = 0;

			// Does nothing when the scene object is not loaded.
			if (GSYS.cobj_data_obj[obj_idx] != null) {
				Renderer[] renderer = GSYS.cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>();
				for (i = 0; i < renderer.Length; i++) {
						Material[] mats = new Material[renderer[i].materials.Length];
						// Renderer.materials hands out an array, so it is edited and assigned back
						// for the change to take effect.
						mats = renderer[i].materials;
						for (j = 0; j < renderer[i].materials.Length; j++) {
							// cnt runs across all renderers of the object, so only the very first
							// material slot gets the first entry and every other slot on every
							// renderer gets the second.
							if (cnt == 0) {
								mats[j] = btcha_mtl_tbl[btl_chr_mat_idx[(obj_idx * 2) + 0]];
							} else {
								mats[j] = btcha_mtl_tbl[btl_chr_mat_idx[(obj_idx * 2) + 1]];
							}
							cnt++;
						}
					renderer[i].materials = mats;
				}
			}
	}

}
