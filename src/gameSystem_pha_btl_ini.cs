/*
 * Prepares a battle in stages, each run once by a phase loop that reads app.gamPha: pha_btl_ini
 * frees map-side images and objects, forces a garbage collection and grows or shrinks the loaded
 * character models to the count stored in app.sys_save; pha_btl_retry_ini stops and detaches those
 * models; pha_btl_ini_map picks the battle field and loads its image and light; pha_btl_ini_map2
 * clears cursors and effect requests and places the party. Each stage draws the loading screen and
 * sets app.gamPha to a following phase before it returns. The helpers reset movement and rotation
 * requests, follow changes in the action queue, test level caps and apply experience awards.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	public bool cam_shake_flg;
	/// <summary>
	/// Index into app.sys_save; the value stored there is the number of character models kept
	/// loaded, compared against app.def_chr_obj_num.
	/// </summary>
	public const int KEY_DIR_29 = 43;
	/// <summary>
	/// pha_btl_ini_map2 resets delay, size and speed to 0, 1 and 1 before each battle.
	/// </summary>
	public float req_efe_delay;
	public float req_efe_size;
	public float req_efe_speed;
	// Where each party member stands (x, y, z, then its turn x, y, z), by the size of the party (1 to 4).
	public float[][][] btl_chr_pos_dat_sub = {
		new float[][] { new float[] { 0f, 0f, 2f, 0f, 180f, 0f } },
		new float[][] { new float[] { -0.8f, 0f, 2f, 0f, 180f, 0f }, new float[] { 0.8f, 0f, 2f, 0f, 180f, 0f } },
		new float[][] { new float[] { -1.6f, 0f, 2f, 0f, 180f, 0f }, new float[] { 0f, 0f, 2f, 0f, 180f, 0f }, new float[] { 1.6f, 0f, 2f, 0f, 180f, 0f } },
		new float[][] { new float[] { -2.4f, 0f, 2f, 0f, 180f, 0f }, new float[] { -0.8f, 0f, 2f, 0f, 180f, 0f }, new float[] { 0.8f, 0f, 2f, 0f, 180f, 0f }, new float[] { 2.4f, 0f, 2f, 0f, 180f, 0f } } };
	// The light's angles on each battle field.
	public int[][] btl_light_rotate_tbl = { new int[] { 50, -30, 0 } };
	/// <summary>
	/// For each of KEY_DIR_16 characters, marks all six move-request slots and four rotate-request
	/// slots with -1, and zeroes both stored target vectors and rotations (identity).
	/// </summary>
	private void mov_rol_req_reset(gameSystem.GameLib app)
	{
		for (int i = 0; i < gameSystem.KEY_DIR_16; i++)
		{
			for (int j = 0; j < 6; j++)
			{
				app.btl_chr_trans_req[i, j] = -1;
			}
			for (int j = 0; j < 2; j++)
			{
				app.btl_chr_trans_reqf[i, j].x = 0f;
				app.btl_chr_trans_reqf[i, j].y = 0f;
				app.btl_chr_trans_reqf[i, j].z = 0f;
			}
		}
		for (int i = 0; i < gameSystem.KEY_DIR_16; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				app.btl_chr_rotate_req[i, j] = -1;
			}
			for (int j = 0; j < 2; j++)
			{
				app.btl_chr_rotate_reqf[i, j] = Quaternion.identity;
			}
		}
	}

	/// <summary>
	/// Snapshots each action queue entry into column 0 and clears its change counter in column 1.
	/// </summary>
	private void act_tbl_copy(gameSystem.GameLib app)
	{
		for (int i = 0; i < gameSystem.KEY_DIR_SC_UP; i++)
		{
			app.keep_act_que_tbl[i, 0] = app.btl_act_que_tbl[i];
			app.keep_act_que_tbl[i, 1] = 0;
		}
	}

	/// <summary>
	/// Returns 1 if any queue entry differs from its snapshot, else 0. In auto battle the snapshot
	/// is just refreshed and 0 returned. With mode 1 a differing entry's counter grows each call,
	/// and on the sixth such call the snapshot takes the new value and the counter restarts; the
	/// counter is not cleared when the entry matches again.
	/// </summary>
	private int keep_act_tbl_chk(gameSystem.GameLib app, int mode)
	{
		int changed = 0;
		if (app.btl_auto_flg)
		{
			this.act_tbl_copy(app);
			return 0;
		}
		for (int i = 0; i < gameSystem.KEY_DIR_SC_UP; i++)
		{
			if (app.keep_act_que_tbl[i, 0] != app.btl_act_que_tbl[i])
			{
				changed = 1;
				if (mode == 1)
				{
					app.keep_act_que_tbl[i, 1]++;
					if (app.keep_act_que_tbl[i, 1] >= 6)
					{
						app.keep_act_que_tbl[i, 0] = app.btl_act_que_tbl[i];
						app.keep_act_que_tbl[i, 1] = 0;
					}
				}
			}
		}
		return changed;
	}

	/// <summary>
	/// Returns the first index whose snapshot equals dat, or KEY_DIR_SC_UP when none matches, so
	/// callers must treat that value as not found.
	/// </summary>
	private int keep_act_tbl_idx_get(gameSystem.GameLib app, int dat)
	{
		int i;
		for (i = 0; i < gameSystem.KEY_DIR_SC_UP; i++)
		{
			if (app.keep_act_que_tbl[i, 0] == dat)
			{
				break;
			}
		}
		return i;
	}

	/// <summary>
	/// Returns 1 once lv has reached the cap. Mode 0 uses a fixed cap of 99; other modes read a
	/// per-character cap from scr_hensu, with one block of 8 entries per mode starting at 848 (mode
	/// 2, chr 3 reads 859).
	/// </summary>
	private int lv_up_cap_chk(gameSystem.GameLib app, int chr, int lv, int mode)
	{
		int result = 0;
		if (mode == 0)
		{
			if (lv >= 99)
			{
				result = 1;
			}
		}
		else if (app.scr_hensu[848 + chr + (mode - 1) * 8] <= lv)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Returns how many levels this award gains. The counter at 746+chr_no*2 holds experience still
	/// needed for the next level; num is taken from it, and each pass of the loop adds the next
	/// level's requirement, so one large award can gain several levels.
	/// </summary>
	private int exp_dat_set(gameSystem.GameLib app, int i, int num)
	{
		int result = 0;
		int lv_cnt = 0;
		int chr_no = app.scr_hensu[269 + i];
		// Only members whose sint_get2 value is positive and who lack flag bit 524288 gain
		// experience; everyone else returns 0.
		if (this.sint_get2(app, app.scr_hensu, 394 + chr_no, 1115 + chr_no) > 0 && (app.btl_chr_flg[i] & 524288) == 0)
		{
			this.sint_add(app, app.scr_hensu, 746 + chr_no * 2, -num);
			while (this.sint_get(app, app.scr_hensu, 746 + chr_no * 2) <= 0)
			{
				// At a combined level of 998 the remaining counter is set to 0 and no more levels
				// are gained.
				if (app.scr_hensu[738 + chr_no] + app.lvup_cnt[0][i] >= 998)
				{
					this.sint_set(app, app.scr_hensu, 746 + chr_no * 2, 0);
					break;
				}
				else
				{
					app.lvup_cnt[0][i] += 1;
					// Below level 98 the per-level table gives the next requirement; higher levels
					// use ply_next_lv2 in bands of 100 levels, clamped to its ends (level 250
					// gives (250-99)/100 = 1).
					if (app.scr_hensu[738 + chr_no] + app.lvup_cnt[0][i] < 98)
					{
						this.sint_add(app, app.scr_hensu, 746 + chr_no * 2, this.ply_next_lv[app.scr_hensu[738 + chr_no] + app.lvup_cnt[0][i]]);
					}
					else
					{
						int lv2_idx = (app.scr_hensu[738 + chr_no] + app.lvup_cnt[0][i] - 99) / 100;
						if (lv2_idx < 0)
						{
							lv2_idx = 0;
						}
						else if (lv2_idx >= this.ply_next_lv2.Length)
						{
							lv2_idx = this.ply_next_lv2.Length - 1;
						}
						this.sint_add(app, app.scr_hensu, 746 + chr_no * 2, this.ply_next_lv2[lv2_idx]);
					}
					result = ++lv_cnt;
				}
			}
			// The running total at 808+chr_no*2 also receives the award and is held at 999999999.
			this.sint_add(app, app.scr_hensu, 808 + chr_no * 2, num);
			if (this.sint_get(app, app.scr_hensu, 808 + chr_no * 2) > 999999999)
			{
				this.sint_set(app, app.scr_hensu, 808 + chr_no * 2, 999999999);
			}
		}
		return result;
	}

	/// <summary>
	/// Clears all four skill lists and their fill indexes.
	/// </summary>
	private void get_skill_tbl_clear(gameSystem.GameLib app)
	{
		for (int i = 0; i < 4; i++)
		{
			app.get_skill_tbl_idx[i] = 0;
			for (int j = 0; j < gameSystem.KEY_DIR_16; j++)
			{
				app.btl_get_skill[i][j] = 0;
			}
		}
	}

	private void pha_btl_ini(gameSystem.GameLib app)
	{
		this.btl_chr_obj_layer_reset();
		this.GSYS.route_ctrl_init(1);
		this.ply_next_pos_init(app);
		this.shared_data.sys_window_flg |= gameSystem.KEY_DIR_18;
		this.shared_data.key_spr_not_draw = 1;
		this.btl_retry_data_init(app);
		this.ctl_img_free(app);
		this.map_chr_img_free(app);
		this.keep_read_tex_name_reset();
		this.image_delete(app, 11);
		this.image_delete(app, gameSystem.KEY_DIR_MOVE);
		this.image_delete(app, gameSystem.KEY_DIR_25);
		this.menu_bup_sub_img_del(app);
		this.app_image_delate(app);
		app.map_op_del_flg = true;
		this.GSYS.res_unload_req_flg = 1;
		// The map zoom is kept in bk_layer_zoom only when it differs from 1, then forced to 1 for
		// battle.
		if (this.layer_zoom[1] != 1f)
		{
			app.bk_layer_zoom = this.layer_zoom[1];
			this.layer_zoom[1] = 1f;
		}
		this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
		app.gamPha = gameSystem.KEY_DIR_MOVE;
		// Collecting again after waiting for finalizers also frees objects released by those
		// finalizers.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		// When fewer models are wanted, deletes the extra character objects at 0+i and, when
		// shadow_use_flg is false, their separate shadow objects at 61+i.
		if (app.def_chr_obj_num > (int)app.sys_save[gameSystem.KEY_DIR_29])
		{
			for (int i = (int)app.sys_save[gameSystem.KEY_DIR_29]; i < app.def_chr_obj_num; i++)
			{
				this.deleteGameObjectRec(0 + i);
				if (!app.shadow_use_flg)
				{
					this.deleteGameObjectRec(61 + i);
				}
			}
		}
		else if (app.def_chr_obj_num < (int)app.sys_save[gameSystem.KEY_DIR_29])
		{
			// When more are wanted, loads each missing character model, its shadow object when
			// shadow_use_flg is false, and its weapon models.
			for (int i = app.def_chr_obj_num; i < (int)app.sys_save[gameSystem.KEY_DIR_29]; i++)
			{
				this.GSYS.fbx_data_read(0 + i, "cha/cha0" + i);
				if (!app.shadow_use_flg)
				{
					this.GSYS.fbx_data_read(61 + i, "cha/S");
					this.GSYS.obj_parent_set(0 + i, 61 + i, "shadow");
				}
				int soubi_max = this.get_wep_soubi_max(app);
				for (int j = 0; j < soubi_max; j++)
				{
					int item_no = this.get_chr_wep_item_no(app, i, j);
					// Items from 115 up are weapons; wep_fbx_tex_tbl holds two values per weapon
					// at (item_no-115)*2, the model suffix and the texture suffix.
					if (item_no >= 115)
					{
						string mode = "wepon/w0" + this.item_dat_tbl[item_no][1] + "_" + (int)this.wep_fbx_tex_tbl[(item_no - 115) * 2];
						this.GSYS.fbx_data_read(14 + i, mode);
						// Texture slots are 114+i+j*8, so character i's slot for equipment index j
						// sits 8 slots further on per index.
						this.makeTexture_png_sub(14 + i, 114 + i + j * 8, string.Concat(new object[]
						{
							"wepon/w0",
							this.item_dat_tbl[item_no][1],
							"_",
							(int)this.wep_fbx_tex_tbl[(item_no - 115) * 2],
							"p",
							(int)this.wep_fbx_tex_tbl[(item_no - 115) * 2 + 1]
						}), 0, 1, 0);
					}
				}
				// The weapon object is attached to the "weapon" node only when the first equipment
				// slot is filled.
				if (this.get_chr_wep_item_no(app, i, 0) != -1)
				{
					this.GSYS.obj_parent_set(0 + i, 14 + i, "weapon");
				}
			}
		}
		// Records the new count so the next battle compares against it.
		app.def_chr_obj_num = (int)app.sys_save[gameSystem.KEY_DIR_29];
	}

	private void pha_btl_retry_ini(gameSystem.GameLib app)
	{
		app.jidou_muki = -1;
		// A zero in scr_hensu[261] is replaced with 2.
		if (app.scr_hensu[261] == 0)
		{
			app.scr_hensu[261] = 2;
		}
		app.scr_flg[59] = 0;
		app.snow_btl_map_flg = false;
		app.btl_pause_flg = 0;
		app.gamPha = gameSystem.KEY_DIR_19;
		app.sftKeyChg = 0;
		app.ply_stat_draw_flg = 1;
		// Battle images and voices are reset only when this is not a retry.
		if (app.btl_retry_flg == 0)
		{
			this.btl_chr_img_init(app);
			this.btl_voi_all_release();
		}
		this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
		for (int i = 0; i < 6; i++)
		{
			// Touches only model slots below the saved count that are loaded, stopping their
			// animations and queuing them with g3d_del_req.
			if (i < app.sys_save[gameSystem.KEY_DIR_29] && this.GSYS.cobj_data_obj[0 + i] != null)
			{
				this.chr_btl_animation_all_stop(app, i, -1);
				this.GSYS.cobj_data_obj[0 + i].transform.rotation = new global::UnityEngine.Quaternion(0f, 0f, 0f, 0f);
				this.GSYS.cobj_data_obj[0 + i].transform.position.Set(0f, 0f, 0f);
				this.g3d_del_req(this.GSYS.cobj_data_obj[0 + i]);
				this.GSYS.cobj_data_obj[0 + i].animation.cullingType = AnimationCullingType.BasedOnRenderers;
			}
		}
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
	}

	private void pha_btl_ini_map(gameSystem.GameLib app)
	{
		app.sftKeyChg2 = 0;
		if (app.btl_retry_flg != 0)
		{
			app.sftKeyChg2 = 0;
		}
		int field;
		// A negative scr_btl_field means the field is chosen here; a set value is used once and
		// then reset to -1.
		if (app.scr_btl_field < 0)
		{
			if (app.scr_hensu[299] <= 2)
			{
				// Reads the map tile under the player, at 60 units per tile, using the low 16 bits
				// as its type.
				int tile_x = app.gchr_x[app.plyIdx] / 60;
				int tile_y = app.gchr_y[app.plyIdx] / 60;
				int tile = app.map_data_put[tile_x][tile_y] & 65535;
				// Flag KEY_DIR_23 gives field 2; tiles in the listed ranges give field 1; all
				// other tiles give 0.
				if (app.scr_flg[gameSystem.KEY_DIR_23] == 1)
				{
					field = 2;
				}
				else if ((tile >= 11 && tile <= gameSystem.KEY_DIR_2) || (tile >= gameSystem.KEY_DIR_14 && tile <= gameSystem.KEY_DIR_19) || (tile >= gameSystem.KEY_DIR_31 && tile <= gameSystem.KEY_DIR_MOVE) || (tile >= 65 && tile <= 66) || (tile >= 82 && tile <= 83))
				{
					field = 1;
				}
				else
				{
					field = 0;
				}
			}
			else
			{
				// Values of scr_hensu[299] above 2 choose the field through btl_map_num_set, with
				// 3 subtracted first.
				field = this.btl_map_num_set(app, app.scr_hensu[299] - 3);
				if (app.scr_flg[gameSystem.KEY_DIR_23] != 0 && app.scr_hensu[299] == gameSystem.KEY_DIR_5)
				{
					field = 3;
				}
			}
		}
		else
		{
			field = 0 + app.scr_btl_field;
			app.scr_btl_field = -1;
		}
		app.keep_btl_field = (short)field;
		if (app.btl_retry_flg == 0)
		{
			this.btl_chr_img_init(app);
			this.btl_voi_all_release();
			this.btl_map_png_set(app, field);
			// The light angles come from the row of btl_light_rotate_tbl that matches the field.
			app.light_obj.transform.rotation = UnityEngine.Quaternion.Euler(new Vector3((float)this.btl_light_rotate_tbl[field][0], (float)this.btl_light_rotate_tbl[field][1], (float)this.btl_light_rotate_tbl[field][2]));
		}
		app.gamPha = gameSystem.KEY_DIR_ANA_ALL3;
		this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
	}

	private void pha_btl_ini_map2(gameSystem.GameLib app)
	{
		this.req_efe_idx = 0;
		this.req_efe_speed = 1f;
		this.req_efe_delay = 0f;
		this.req_efe_size = 1f;
		this.cam_shake_flg = false;
		app.now_def_cam_type = 0;
		app.mnuFlg = 0;
		app.selMnu = 0;
		app.selBtl = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selItm = 0;
		app.selUse = 0;
		app.selSys = 0;
		app.selAsk = 0;
		app.selEqu = 0;
		app.selOdr = 0;
		app.selSubMnu = 0;
		app.selGrp = 0;
		app.selPos = 0;
		app.map_rewrite_flg = 1;
		app.gamPha = gameSystem.KEY_DIR_20;
		app.btl_pha = 0;
		app.joy_wait = 2L;
		app.btl_mst_max = 0;
		app.efe_draw_flg = 0;
		app.worpWalk = 0;
		app.player_max = (sbyte)this.player_num_get(app);
		app.btl_jinkei_type = 0;
		// With four or more members the formation type is scr_hensu[269] plus 1.
		if (app.player_max >= 4)
		{
			app.btl_jinkei_type = (short)(app.scr_hensu[269] + 1);
		}
		this.btl_init(app);
		app.btl_esc_flg = false;
		// btl_esc_flg is set when scr_hensu[276] is 0 or scr_hensu[277] is neither 0 nor 2.
		if (app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2))
		{
			app.btl_esc_flg = true;
		}
		// Copies each filled slot's position and turn from the row for this party size; with three
		// members the second stands at (0, 0, 2), turned 180 degrees.
		for (int i = 0; i < app.player_max; i++)
		{
			if (app.scr_hensu[269 + i] >= 0)
			{
				for (int j = 0; j < 6; j++)
				{
					app.btl_chr_pos_dat[i, j] = this.btl_chr_pos_dat_sub[app.player_max - 1][i][j];
				}
			}
		}
		app.btl_short_cut_num = 0;
		app.btl_chr_lv_ave = 0;
		app.btl_emy_max_lv = 0;
		app.emy_iwa_num = 0;
		app.emy_takara_num = 0;
		app.gamPha = 75;
		// Restarts model loading from the first party member.
		app.ply_fbx_load_idx = 0;
		this.draw_now_loading(app, app.sysTim, this.icade_col_par_get());
	}
}
