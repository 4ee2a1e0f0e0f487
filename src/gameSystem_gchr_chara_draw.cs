/*
 * Sets up character slots from map entries and draws character sprites. gchr_Chara turns one entry
 * into pixel position, flags, alpha and hit points, then branches once by slot or kind: the player
 * (continue, warp walk, random maps), ride slots 1 and 2, chests whose opened state is read from
 * bit words in scr_hensu, and marker kinds. gchr_Reset later returns a slot to the make_* values
 * stored here. The drawing helpers look up six-value patterns, cull horizontally, draw an optional
 * shadow, and dispatch by image type. Deferred draws go through a queue: top_draw_chr_init empties
 * it, top_draw_chr_req appends up to 30 entries, and top_draw_chr_disp replays them.
 */
using UnityEngine;

public partial class gameSystem
{
	// Character sprite patterns, six values each: x, y, width, height, centre x, centre y. 0 a person,
	// 1 a closed chest, 2 an opened chest.
	public int[] chr_ptn = { 0, 0, 60, 60, 0, 0, 60, 0, 60, 60, 0, 0, 120, 0, 60, 60, 0, 0 };
	// The shadow pattern drawn under a character, by shadow kind 1 and 2 (the smaller and the larger).
	public int[] kage_tbl = { 144, 145 };
	/// <summary>
	/// Map positions arrive in tiles and are stored in pixels at 60 per tile. Each call writes only
	/// slot num, apart from the shared player, chest and marker indexes set in the branches below.
	/// </summary>
	private void gchr_Chara(gameSystem.GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang)
	{
		int item_num;
		int item_idx;
		int item_cnt;
		short spawn_x;
		short spawn_y;
		// Each row is a pair of flag masks: the first is ORed into gchr_flg, the second into
		// gchr_flg2.
		int[][] think_tbl = new int[][]
		{
			new int[]
			{
				64,
				0
			},
			new int[]
			{
				256,
				0
			},
			new int[]
			{
				128,
				0
			},
			new int[]
			{
				128,
				8
			},
			new int[]
			{
				192,
				8
			},
			new int[]
			{
				2097152,
				0
			},
			new int[]
			{
				4194304,
				0
			}
		};
		// Slots 200 and above are ignored, and nothing is written for them.
		if (num >= 200)
		{
			return;
		}
		// Tile 3 becomes pixel 180.
		x = (short)(x * 60);
		y = (short)(y * 60);
		// The map-given position and facing are saved to scr_hensu 1111, 1112 and 316 before a
		// pending warp replaces them, provided worpPosX is not negative. worpFlg is cleared so
		// this happens once, and worpFlg 2 also clears worpWalk and sets quick_save_flg to 2.
		if (num == app.plyIdx && app.worpFlg != 0)
		{
			app.scr_hensu[1111] = x;
			app.scr_hensu[1112] = y;
			app.scr_hensu[316] = muki;
			if (app.worpPosX >= 0)
			{
				x = (short)app.worpPosX;
				y = (short)app.worpPosY;
				muki = (sbyte)app.worpMuki;
			}
			if (app.worpFlg == 2)
			{
				app.worpWalk = 0;
				app.quick_save_flg = 2;
			}
			app.worpFlg = 0;
		}
		// gchr_spc is -1 unless char_type is 5, in which case it keeps move_type. move_type 5 or 6
		// then becomes char_type 4 with move_type 1, which sends the slot to sp_chr_req further
		// down.
		app.gchr_spc[num] = -1;
		if (char_type == 5)
		{
			app.gchr_spc[num] = move_type;
			switch (move_type)
			{
			case 5:
			case 6:
				char_type = 4;
				move_type = 1;
				break;
			}
		}
		app.gchr_eve[num] = (sbyte)char_eve;
		app.gchr_flg[num] |= 1;
		app.gchr_image_num[num] = image_num;
		app.gchr_ofs_x[num] = 0;
		app.gchr_ofs_y[num] = 0;
		// char_def2 and char_spd have two uses. Above 100 they become draw offsets (108 gives
		// offset 8) and leave the position unchanged. At 100 or less they are added straight to
		// the pixel position.
		if (char_def2 > 100)
		{
			app.gchr_ofs_x[num] = (sbyte)(char_def2 - 100);
		}
		else
		{
			x += (short)((int)char_def2);
		}
		if (char_spd > 100)
		{
			app.gchr_ofs_y[num] = (sbyte)(char_spd - 100);
		}
		else
		{
			y += (short)((int)char_spd);
		}
		// make_x and make_y hold the spawn point gchr_Reset returns to. spawn_x and spawn_y carry it
		// so the player branch can replace it.
		app.gchr_make_x[num] = (spawn_x = x);
		app.gchr_make_y[num] = (spawn_y = y);
		// Current, move and spawn facing all start from the same value.
		app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = muki));
		app.gchr_make_ang[num] = (app.gchr_ang[num] = char_ang);
		app.gchr_move_type[num] = move_type;
		app.gchr_ptn_cnt[num] = 0;
		app.gchr_think_cnt[num] = 0;
		app.gchr_muki_chg[num] = (app.gchr_act_cnt[num] = (app.gchr_stp_cnt[num] = 0));
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
		app.gchr_char_type[num] = char_type; 
		app.gchr_atr_type[num] = 1;
		// char_str and char_def1 are the hit area in tiles, stored in pixels: 2 becomes 120.
		app.gchr_atr_size_x[num] = char_str * 60;
		app.gchr_atr_size_y[num] = char_def1 * 60;
		// char_think 1 to 7 picks a row of think_tbl. 0 adds no flags.
		if (char_think != 0)
		{
			app.gchr_flg[num] |= think_tbl[char_think - 1][0];
			app.gchr_flg2[num] |= think_tbl[char_think - 1][1];
		}
		// The byte is read unsigned. A value from 101 to 255 loses 100 and sets flag bit
		// 1073741824, so sbyte -106 (150 unsigned) gives alpha 50 with the bit set.
		if (char_alp != 0)
		{
			int i = char_alp & 255;
			if (i > 100)
			{
				char_alp = (sbyte)(i - 100);
				app.gchr_flg[num] |= 1073741824;
			}
		}
		// 0, a negative value or anything above 100 means fully opaque (100). 1 means invisible
		// (0).
		if (char_alp <= 0 || char_alp > 100)
		{
			char_alp = 100;
		}
		else if (char_alp == 1)
		{
			char_alp = 0;
		}
		app.gchr_alpha[num] = char_alp;
		// Hit points are stored at ten times the map value; the player branch below overrides them
		// with 1.
		app.gchr_hp[num] = app.gchr_hp_max[num] = (short)(char_hp * 10);
		app.gchr_spd[num] = 12;
		app.gchr_bas_spd[num] = 8;
		app.gchr_make_z[num] = (app.gchr_old_z[num] = (app.gchr_object_z[num] = (app.gchr_z[num] = (app.gchr_bef_z[num] = 0))));
		app.gchr_add_pru[num] = 0;
		app.gchr_add_pru_cnt[num] = (app.gchr_rot_add[num] = (app.gchr_rot_add_frame[num] = 0));
		app.gchr_talk_flg[num] = -1;
		app.gchr_ang_idx[num] = 0;
		app.gchr_blend_add_cnt[num] = 0;
		if (num == app.plyIdx)
		{
			app.con_mst_flg = 0;
			if (app.continue_flg != 0)
			{
				x = app.scr_hensu[294];
				app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
				y = app.scr_hensu[295];
				app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
				spawn_x = app.scr_hensu[296];
				spawn_y = app.scr_hensu[297];
				muki = (sbyte)app.scr_hensu[1110];
				app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = muki));
				char_ang = 0;
				app.gchr_make_ang[num] = (app.gchr_ang[num] = char_ang);
				app.con_mst_flg = 1;
				app.continue_flg = 0;
				app.quick_save_cansel = 0;
				app.ply_old_x = x;
				app.ply_old_y = y;
				map_bgm_req_set(app, 1);
			}
			else if (app.worpWalk != 0)
			{
				// The player is moved worpWalk/4 tiles along their facing. Even facings change x
				// by muki-1 (0 gives -1, 2 gives +1), and odd facings change y by 2-muki (1 gives
				// +1, 3 gives -1). With worpWalk 8 and muki 2, x grows by 120.
				if ((muki & 1) == 0)
				{
					x += (short)((muki - 1) * (app.worpWalk / 4) * 60);
					app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
				}
				else
				{
					y += (short)((2 - muki) * (app.worpWalk / 4) * 60);
					app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
				}
			}
			else if (app.scr_hensu[299] >= 34 && app.continue_flg == 0)
			{
				randam_dun_start_set(app, 0);
				x = app.scr_hensu[294];
				app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
				y = app.scr_hensu[295];
				app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
				spawn_x = app.scr_hensu[296];
				spawn_y = app.scr_hensu[297];
			}
			// On maps 2 and below, the player's pixel position is also recorded in scr_hensu 251
			// and 252.
			if (app.scr_hensu[299] <= 2)
			{
				app.scr_hensu[251] = app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[app.plyIdx];
			}
			app.gchr_hp[num] = (app.gchr_hp_max[num] = 1);
			// These writes fill the slots that the continue branch reads back, so a later continue
			// places the player here.
			app.scr_hensu[294] = x;
			app.scr_hensu[295] = y;
			app.scr_hensu[296] = (app.gchr_make_x[app.plyIdx] = spawn_x);
			app.scr_hensu[297] = (app.gchr_make_y[app.plyIdx] = spawn_y);
			app.scr_hensu[1110] = muki;
			chara_worp(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
			app.gchr_flg[num] |= 24576;
			app.gchr_atr_type[num] = 1;
			app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
			gctrl_play_make(app, num);
		}
		else if (num == 1 && image_num == 21)
		{
			x = world_ride_pos_get(app, 0, 0);
			app.gchr_make_x[num] = (app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x)));
			y = world_ride_pos_get(app, 0, 1);
			app.gchr_make_y[num] = (app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y)));
			muki = (sbyte)world_ride_pos_get(app, 0, 2);
			app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = muki));
			char_ang = 0;
			app.gchr_make_ang[num] = (app.gchr_ang[num] = char_ang);
			app.gchr_flg[num] |= 64;
		}
		else if (num == 2 && image_num == 15)
		{
			x = world_ride_pos_get(app, 1, 0);
			app.gchr_make_x[num] = (app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x)));
			y = world_ride_pos_get(app, 1, 1);
			app.gchr_make_y[num] = (app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y)));
			muki = (sbyte)world_ride_pos_get(app, 1, 2);
			app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = muki));
			char_ang = 0;
			app.gchr_make_ang[num] = (app.gchr_ang[num] = char_ang);
		}
		else if (image_num == 58 || image_num == 60 || image_num == 62)
		{
			// tboxIdx keeps the first chest slot seen while it was -1. Later chests are counted
			// from it.
			if (app.tboxIdx == -1)
			{
				app.tboxIdx = num;
			}
			item_num = get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
			item_idx = num - app.tboxIdx + item_num;
			item_cnt = get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
			// item_idx is the item's index in the map's item list: chest order counted from the
			// first chest slot, plus get_map_item_num. Its opened bit, item_idx + 1, is read from the
			// two words at 319 + map * 2. Only indexes below 18 and within the map's item count are
			// checked.
			if (item_idx < 18 && num - app.tboxIdx < item_cnt && sint_bit_get(app, app.scr_hensu, 319 + app.scr_hensu[299] * 2, 2, item_idx + 1) != 0)
			{
				tbx_open_set(app, num);
				// An opened chest is marked on the mini map with kind -1 and an unopened one with
				// kind 3.
				mini_map_point_set(app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], -1);
			}
			else
			{
				mini_map_point_set(app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 3);
			}
			// The chest is counted with map_item_max_add whether opened or not, using char_dam - 1
			// and item_idx.
			map_item_max_add(app, char_dam - 1, item_idx);
		}
		else if (image_num == 47)
		{
			// For images 47 and 46, the first slot of each kind is kept both in the app index and
			// in scr_hensu 2848 or 2849, and each is set only while still -1.
			if (app.rand_tboxIdx == -1)
			{
				app.rand_tboxIdx = num;
			}
			if (app.scr_hensu[2848] == -1)
			{
				app.scr_hensu[2848] = (short)num;
			}
		}
		else if (image_num == 46)
		{
			if (app.rand_chrIdx == -1)
			{
				app.rand_chrIdx = num;
			}
			if (app.scr_hensu[2849] == -1)
			{
				app.scr_hensu[2849] = (short)num;
			}
		}
		else if (char_type == 12)
		{
			mini_map_point_set(app, app.gchr_x[num], app.gchr_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 2);
		}
		else if (char_type == 13)
		{
			// flg2 is replaced, not ORed. Kinds 0–2 become char_type 2, move_type 1 with flag 16,
			// and flag 16 makes gchr_chk_life false for them. worp_chr_idx takes the last kind-0
			// slot, while mst_chr_idx and obj_chr_idx keep the lowest slot. Kind 3 gets only the
			// flg2 value.
			app.gchr_flg2[num] = 2;
			switch (move_type)
			{
			case 0:
				app.worp_chr_idx = num;
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 1:
				if (app.mst_chr_idx > num)
				{
					app.mst_chr_idx = num;
				}
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 2:
				if (app.obj_chr_idx > num)
				{
					app.obj_chr_idx = num;
				}
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 3:
				break;
			}
		}
		else if (char_type == 4)
		{
			sp_chr_req(app, num);
		}
		else if (move_type == 5)
		{
			mov_flor_init(app, num);
		}
		else if (move_type >= 10 && move_type <= 13)
		{
			// Move types 10 to 13 get 1 hit point and both current and base speed 6.
			app.gchr_hp[num] = 1;
			app.gchr_bas_spd[num] = (app.gchr_spd[num] = 6);
		}
		else if (app.scr_hensu[299] >= 34)
		{
			// On random maps, images 67 and 17 are moved to a rand_map_start_end_pos pair: row
			// scr_hensu[2883], column pair scr_hensu[2886], converted from tiles to pixels.
			if (image_num == 67 || image_num == 17)
			{
				x = (short)(this.rand_map_start_end_pos[app.scr_hensu[2883], app.scr_hensu[2886] * 2] * 60);
				y = (short)(this.rand_map_start_end_pos[app.scr_hensu[2883], app.scr_hensu[2886] * 2 + 1] * 60);
				app.gchr_make_x[num] = (app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x)));
				app.gchr_make_y[num] = (app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y)));
				UnityEngine.Debug.Log("goal x=" + (x / 60) + " y=" + (y / 60));
			}
		}
		// This runs for every slot below 200 with its final position, whichever branch was taken.
		gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
	}
	/// <summary>
	/// Swaps a closed chest image for its opened one (58→59, 60→61, 62→63) and sets flag 536870912.
	/// The -1 row ends the search, and an image not in the table becomes 0.
	/// </summary>
	private void tbx_open_set(gameSystem.GameLib app, int num)
	{
		sbyte[][] img_tbl = new sbyte[][]
		{
			new sbyte[]
			{
				58,
				59
			},
			new sbyte[]
			{
				60,
				61
			},
			new sbyte[]
			{
				62,
				63
			},
			new sbyte[]
			{
				-1,
				0
			}
		};
		int row = 0;
		sbyte nxt_img = 0;
		while (img_tbl[row][0] != -1)
		{
			if (app.gchr_image_num[num] == img_tbl[row][0])
			{
				nxt_img = img_tbl[row][1];
				break;
			}
			row++;
		}
		app.gchr_image_num[num] = nxt_img;
		app.gchr_flg[num] |= 536870912;
	}
	/// <summary>
	/// Packs the map's two 16-bit chest words into one int, with the higher-index word in the upper
	/// half. Words 0x0003 at 319+map*2 and 0x0001 at 320+map*2 give 0x00010003.
	/// </summary>
	private int tbx_bit_data_get(gameSystem.GameLib app, int mapNum)
	{
		int word_cnt = 2;
		int bits = 0;
		for (int i = word_cnt - 1; i >= 0; i--)
		{
			bits <<= 16;
			bits |= app.scr_hensu[319 + i + mapNum * 2] & 65535;
		}
		return bits;
	}
	/// <summary>
	/// True only when bit 1 is set and bit 16 is clear: flags 1 give true, and flags 17 or 16 give
	/// false.
	/// </summary>
	private bool gchr_chk_life(gameSystem.GameLib app, int num)
	{
		return (app.gchr_flg[num] & 17) == 1;
	}
	private void gchr_Reset(gameSystem.GameLib app, int num)
	{
		// The hit attribute at the old object rectangle is cleared before the slot moves back to
		// its spawn point, facing and angle. z is left as it is.
		set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = app.gchr_make_x[num]));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = app.gchr_make_y[num]));
		app.gchr_muki[num] = (app.gchr_move_muki[num] = app.gchr_make_muki[num]);
		app.gchr_ang[num] = app.gchr_make_ang[num];
	}
	private void top_draw_chr_init(gameSystem.GameLib app)
	{
		app.top_draw_cnt = 0;
	}
	private void top_draw_chr_req(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int img_mode)
	{
		// Requests beyond 30 are dropped silently. The current trans_mode is captured per entry,
		// so it must be set before each request.
		if (app.top_draw_cnt >= 30)
		{
			return;
		}
		int top_draw_cnt = app.top_draw_cnt;
		app.top_draw_idx[top_draw_cnt] = idx;
		app.top_draw_x[top_draw_cnt] = x;
		app.top_draw_y[top_draw_cnt] = y;
		app.top_draw_pat[top_draw_cnt] = pat;
		app.top_draw_alpha[top_draw_cnt] = alpha;
		app.top_draw_rgb_alpha[top_draw_cnt] = rgb_alpha;
		app.top_draw_kage[top_draw_cnt] = kage;
		app.top_draw_mode[top_draw_cnt] = app.trans_mode;
		app.top_draw_img_mode[top_draw_cnt] = (short)img_mode;
		app.top_draw_cnt++;
	}
	/// <summary>
	/// Entries are replayed in request order, each with its own saved trans_mode. Draw mode 0 sets
	/// the half-scale flag for the call. Modes 0 and 2 draw as characters, and other modes draw pat
	/// directly with draw_ptn_sub2. The count is not reset here, and trans_mode ends at 0.
	/// </summary>
	private void top_draw_chr_disp(gameSystem.GameLib app)
	{
		for (int i = 0; i < app.top_draw_cnt; i++)
		{
			app.trans_mode = app.top_draw_mode[i];
			if (app.top_draw_alpha[i] == 100 && app.top_draw_rgb_alpha[i] == 100)
			{
				if (app.top_draw_img_mode[i] == 0 || app.top_draw_img_mode[i] == 2)
				{
					if (app.top_draw_img_mode[i] == 0)
					{
						this.chr_draw_scale_half_flg = 1;
					}
					draw_chr(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], app.top_draw_kage[i], 0, 0);
					this.chr_draw_scale_half_flg = 0;
				}
				else
				{
					draw_ptn_sub2(app, app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
				}
			}
			else if (app.top_draw_img_mode[i] == 0 || app.top_draw_img_mode[i] == 2)
			{
				if (app.top_draw_img_mode[i] == 0)
				{
					this.chr_draw_scale_half_flg = 1;
				}
				draw_chr_alpha(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], app.top_draw_kage[i], 0, 0);
				this.chr_draw_scale_half_flg = 0;
			}
			else
			{
				draw_ptn_sub2(app, app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
			}
		}
		app.trans_mode = 0;
	}
	private void draw_chr_alpha(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofx, int kage_ofy)
	{
		int ptn_w;
		int ptn_h;
		int anc_x;
		int anc_y;
		int min_x;
		int max_x;
		int blend;
		int rot_x;
		int rot_y;
		int angle;
		int scale = 100;
		// The pattern number indexes six-value chr_ptn entries, so pattern 2 starts at 12.
		pat = (short)(pat * 6);
		ptn_h = this.chr_ptn[pat + 3];
		anc_x = this.chr_ptn[pat + 4];
		anc_y = this.chr_ptn[pat + 5];
		ptn_w = this.chr_ptn[pat + 2];
		min_x = -screen_ofx;
		max_x = app.scr_put_dot_size_x;
		// Under layer zoom, or when zoom_normal_flg is set, the culling bounds widen by half the
		// screen width on each side.
		if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
		{
			min_x = -screen_ofx - screen_width / 2;
			max_x = app.scr_put_dot_size_x + screen_width / 2;
		}
		// A sprite past the right bound is trimmed: x 700, anchor 0, width 60 and max_x 720 leave
		// ptn_w 20. One entirely left of min_x is skipped.
		if (x - anc_x + ptn_w > max_x)
		{
			ptn_w = max_x - (x - anc_x);
			if (ptn_w <= 0)
			{
				return;
			}
		}
		else if (x - anc_x + ptn_w <= min_x)
		{
			return;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if (kage != 0)
		{
			// The shadow is 70% as opaque as the sprite, so alpha 50 gives 35. It is drawn 14
			// pixels below y using kage_tbl entry kage-1.
			int kage_alpha = 70 * alpha / 100;
			draw_ptn_sub2(app, this.kage_tbl[kage - 1], x - anc_x, y + 22 - 8 + kage_ofy, 100, 100, 0, kage_alpha, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4)
		{
			this.shared_data.sprite_hanten_flg = 1;
		}
		rot_x = (rot_y = 0);
		// The low two bits of trans_mode rotate the sprite in 90° steps about the pattern's
		// centre, so trans_mode 2 on a 60×60 pattern turns it 180° around (30,30). Mode 4 mirrors
		// and does not rotate.
		angle = (app.trans_mode & 3);
		if (angle != 0)
		{
			ptn_w = this.chr_ptn[pat + 2];
			angle *= 90;
			rot_x = ptn_w / 2;
			rot_y = ptn_h / 2;
		}
		blend = 0;
		// alpha_mode 1 selects blend 4096, and the half-scale flag draws at 50%.
		if (this.shared_data.alpha_mode == 1)
		{
			blend = 4096;
		}
		if (this.chr_draw_scale_half_flg != 0)
		{
			scale = 50;
		}
		this.SprReqSub(this.shared_data.all_img[idx], x - anc_x, y - anc_y, this.chr_ptn[pat], this.chr_ptn[pat + 1], this.chr_ptn[pat + 2], ptn_h, rot_x, rot_y, scale, scale, angle, -1, blend, alpha, rgb_alpha);
		// The mirror flag is shared, so it is cleared after every draw.
		this.shared_data.sprite_hanten_flg = 0;
	}
	/// <summary>
	/// The same pattern lookup, culling and shadow as draw_chr_alpha, but with a fixed shadow alpha
	/// of 70. Image type 1 draws through IdrawImageNumCut, type 2 through drawTex_cut, and any
	/// other type draws only the shadow.
	/// </summary>
	private void draw_chr(gameSystem.GameLib app, int idx, int x, int y, short pat, int kage, int kage_ofx, int kage_ofy)
	{
		int ptn_w;
		int ptn_h;
		int anc_x;
		int anc_y;
		int[] rect = new int[4];
		pat = (short)(pat * 6);
		ptn_h = this.chr_ptn[pat + 3];
		anc_x = this.chr_ptn[pat + 4];
		anc_y = this.chr_ptn[pat + 5];
		ptn_w = this.chr_ptn[pat + 2];
		int min_x = -this.screen_ofx;
		int max_x = app.scr_put_dot_size_x;
		if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
		{
			min_x = -this.screen_ofx - this.screen_width / 2;
			max_x = app.scr_put_dot_size_x + this.screen_width / 2;
		}
		if (x - anc_x + ptn_w > max_x)
		{
			ptn_w = max_x - (x - anc_x);
			if (ptn_w <= 0)
			{
				return;
			}
		}
		else if (x - anc_x + ptn_w <= min_x)
		{
			return;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if (kage != 0)
		{
			draw_ptn_sub2(app, this.kage_tbl[kage - 1], x - anc_x + kage_ofx, y + 22 - 8 + kage_ofy, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4)
		{
			this.shared_data.sprite_hanten_flg = 1;
		}
		if (app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - anc_x, y - anc_y, this.chr_ptn[pat], this.chr_ptn[pat + 1], this.chr_ptn[pat + 2], ptn_h);
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			int dx = x - anc_x;
			int dy = y - anc_y;
			rect[0] = this.chr_ptn[pat];
			rect[1] = this.chr_ptn[pat + 1];
			int vis_w = ptn_w;
			int vis_h = ptn_h;
			// vis_w and vis_h only decide whether anything shows: a sprite lying wholly left of or
			// above 0 is skipped.
			if (dx < 0)
			{
				vis_w += dx;
				dx = 0;
			}
			if (dy < 0)
			{
				vis_h += dy;
				dy = 0;
			}
			if (vis_w > 0 && vis_h > 0)
			{
				rect[2] = this.chr_ptn[pat + 2];
				rect[3] = this.chr_ptn[pat + 3];
				this.drawTex_cut(app, idx, x - anc_x, y - anc_y, 0, 0, 1, rect);
			}
		}
		this.shared_data.sprite_hanten_flg = 0;
	}
	/// <summary>
	/// tbl uses chr_ptn's six-value layout. flg is a single bit that selects trans_mode 1 to 7 (1,
	/// 2, 4, 8, 16, 32, 64), and any other value gives 0. Value 8 also mirrors.
	/// </summary>
	private void draw_chr_trans(gameSystem.GameLib app, int idx, int x, int y, short[] tbl, int flg, int alpha)
	{
		int ptn_h;
		int anc_x;
		int anc_y;
		int[] rect = new int[4];
		ptn_h = tbl[3];
		anc_x = tbl[4];
		anc_y = tbl[5];
		if (flg == 8)
		{
			this.shared_data.sprite_hanten_flg = 1;
		}
		if (app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - anc_x, y - anc_y, tbl[0], tbl[1], tbl[2], ptn_h);
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			switch (flg)
			{
			case 1:
				app.trans_mode = 1;
				break;
			case 2:
				app.trans_mode = 2;
				break;
			case 4:
				app.trans_mode = 3;
				break;
			case 8:
				app.trans_mode = 4;
				break;
			case 16:
				app.trans_mode = 5;
				break;
			case 32:
				app.trans_mode = 6;
				break;
			case 64:
				app.trans_mode = 7;
				break;
			default:
				app.trans_mode = 0;
				break;
			}
			int dx = x - anc_x;
			int dy = y - anc_y;
			rect[0] = tbl[0];
			rect[1] = tbl[1];
			rect[2] = tbl[2];
			int vis_w = rect[2];
			rect[3] = tbl[3];
			int vis_h = rect[3];
			if (dx < 0)
			{
				vis_w += dx;
				dx = 0;
			}
			if (dy < 0)
			{
				vis_h += dy;
				dy = 0;
			}
			// For odd modes the visible width and height swap before the visibility test.
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
			{
				rect[2] = vis_h;
				vis_h = vis_w;
				vis_w = rect[2];
			}
			if (vis_w > 0 && vis_h > 0)
			{
				this.drawTex_cut(app, idx, x - anc_x, y - anc_y, alpha, 0, 1, rect);
				// trans_mode is cleared only when the sprite was drawn.
				app.trans_mode = 0;
			}
		}
		this.shared_data.sprite_hanten_flg = 0;
	}
	/// <summary>
	/// Draws a six-value tbl pattern with no shadow, culling or transform. It uses the same
	/// image-type dispatch as draw_chr.
	/// </summary>
	private void draw_chr_tbl(gameSystem.GameLib app, int idx, int x, int y, short[] tbl)
	{
		int ptn_h;
		int anc_x;
		int anc_y;
		int[] rect = new int[4];
		ptn_h = tbl[3];
		anc_x = tbl[4];
		anc_y = tbl[5];
		if (app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - anc_x, y - anc_y, tbl[0], tbl[1], tbl[2], ptn_h);
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			int dx = x - anc_x;
			int dy = y - anc_y;
			rect[0] = tbl[0];
			rect[1] = tbl[1];
			rect[2] = tbl[2];
			int vis_w = rect[2];
			rect[3] = tbl[3];
			int vis_h = rect[3];
			if (dx < 0)
			{
				vis_w += dx;
				dx = 0;
			}
			if (dy < 0)
			{
				vis_h += dy;
				dy = 0;
			}
			if (vis_w > 0 && vis_h > 0)
			{
				this.drawTex_cut(app, idx, x - anc_x, y - anc_y, 0, 0, 1, rect);
			}
		}
	}
	private int chr_pat_get(gameSystem.GameLib app, int chr, int muki, int cnt)
	{
		int pat = app.image_ptn[chr];
		return this.chr_pat_get_sub(app, pat, muki, cnt);
	}
	private int chr_pat_get_sub(gameSystem.GameLib app, int pat, int muki, int cnt)
	{
		// With bit 15 clear, pat selects a chr_ptn_tbl row. The column is muki*4 + cnt/6, so each
		// facing has four frames held for 6 counts each: muki 2 and cnt 13 give column 10. With
		// bit 15 set, the low 15 bits are a fixed pattern, so 32773 gives 5.
		if ((pat & 32768) == 0)
		{
			pat = this.chr_ptn_tbl[pat][muki * 4 + cnt / 2 / 3];
		}
		else
		{
			pat &= 32767;
		}
		return pat;
	}
	private void gchr_draw_chr(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofx, int kage_ofy)
	{
		// Only fully opaque sprites outside alpha_mode 1 take the plain draw_chr path. Any
		// transparency, or the 4096 blend, needs draw_chr_alpha.
		if (alpha == 100 && rgb_alpha == 100)
		{
			if (this.shared_data.alpha_mode != 1)
			{
				draw_chr(app, idx, x, y, pat, kage, kage_ofx, kage_ofy);
				return;
			}
		}
		this.draw_chr_alpha(app, idx, x, y, pat, alpha, rgb_alpha, kage, kage_ofx, kage_ofy);
	}
}
