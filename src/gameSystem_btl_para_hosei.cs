/*
 * Works out battle damage modifiers and the temporary stat changes behind them, and draws enemy
 * status icons. add_para_hosei_dam_get runs a base damage through a long fixed chain of
 * percentage, halving and doubling steps driven by GameLib per-battler arrays and the current
 * skill row. Integer division truncates at each step, so the order of the steps changes the
 * result. para_chg_dat_set changes one of the four additive stat offsets, sets its paired up/down
 * flags and arms a duration counter with stat_counter_set. stat_counter_reset later advances that
 * counter and rolls whether the status ends. Indices below btl_ply_max are party members; the rest
 * are enemies.
 */
using System.IO.Compression;
using UnityEngine;

public partial class gameSystem
{
	// The damage in percent of a burst hit with each of the four weapon slots (the odd entries).
	public int[] fever_wep_data = { 0, 100, 0, 100, 0, 100, 0, 100 };
	/// <summary>
	/// get_rev_type_no reads this as [character number][form index] with no bounds check, so it has
	/// to be filled before btl_chr_flg3 bit 65536 is set on any battler.
	/// </summary>
	public int[][] rev_type_no_tbl;
	/// <summary>
	/// Returns the adjusted damage from use_idx hitting target_idx. mode 0 takes the physical stat
	/// block and mode 1 the magical one; any other mode skips both. All later steps apply to every
	/// mode. For skill effect 187 the method also advances app.dam_req_num, so repeated calls in
	/// one action see a growing count.
	/// </summary>
	int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int dam, int mode)//攻守補正込みのダメージ計算
	{
		int up, uv, uaa;
		int a = dam;
		int b;
		int d = use_idx;
		
		if (mode == 0)//物
		{
			// A positive total counts btl_chr_add_str twice: add_str 10, add_str2 5 on dam 200
			// gives 200 + 200*25/100 = 250. A negative total is applied as is: -10 and 0 give 200
			// - 20 = 180.
			if ((app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) != 0)
			{
				if ((app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) > 0)
				{
					dam += ((dam * ((app.btl_chr_add_str[use_idx] << 1) + app.btl_chr_add_str2[use_idx])) / 100);
				}
				else
				{
					dam += ((dam * (app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx])) / 100);
				}
			}
			// Skill effect 174 in column 8 ignores a positive defence total and only lets a
			// negative one through. Subtracting a negative percent raises damage: def -20 on 100
			// gives 120.
			if (skill_data_tbl[app.skillIdxSta][8] != 174 || (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) < 0)
			{
				if ((app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) != 0)
				{
					dam -= ((dam * (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx])) / 100);
				}
			}
		}
		else if (mode == 1)//法
		{
			if ((app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) != 0)
			{
				if ((app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) > 0)
				{
					dam += ((dam * ((app.btl_chr_add_mnd[use_idx] << 1) + app.btl_chr_add_mnd2[use_idx])) / 100);
				}
				else
				{
					dam += ((dam * (app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx])) / 100);
				}
			}
			if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) != 0)
			{
				// Effect 220 does the same for magic defence. Here the btl_chr_add_mdef term
				// counts twice only when the total is negative, so mdef -10 with mdef2 0 turns
				// into +20% damage.
				if (skill_data_tbl[app.skillIdxSta][8] != 220 || (app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0)
				{
					if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0)
					{
						dam -= ((dam * ((app.btl_chr_add_mdef[target_idx] << 1) + app.btl_chr_add_mdef2[target_idx])) / 100);
					}
					else
					{
						dam -= ((dam * (app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx])) / 100);
					}
				}
			}
			if (app.btl_com_dat != 3)
			{
			}
		}
		if (target_idx >= app.btl_ply_max)//敵の時
		{
			// Physical hits on an enemy with SYS_KEY_BUTTON_MOVE_END set and the sign bit clear
			// lose half, rounded in the attacker's favour: 7 becomes 4.
			if (mode == 0 && ((app.btl_chr_flg2[target_idx] & SYS_KEY_BUTTON_MOVE_END) != 0 && (app.btl_chr_flg2[target_idx] & int.MinValue) == 0))
			{
				dam -= (dam >> 1);
			}
			// Effect 109 in column 8 takes its mask from column 11; in column 9 it takes the mask
			// from column KEY_DIR_SC_UP. If the mask overlaps the enemy's btl_mst_zoku bits,
			// damage rises by KEY_DIR_ANA_ALL percent. Enemy rows are offset by btl_ply_max.
			if (skill_data_tbl[app.skillIdxSta][8] == 109)
			{
				if ((app.btl_mst_zoku[target_idx - app.btl_ply_max] & skill_data_tbl[app.skillIdxSta][11]) != 0)
				{
					dam += ((dam * KEY_DIR_ANA_ALL) / 100);
				}
			}
			else if (skill_data_tbl[app.skillIdxSta][9] == 109)
			{
				if ((app.btl_mst_zoku[target_idx - app.btl_ply_max] & skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP]) != 0)
				{
					dam += ((dam * KEY_DIR_ANA_ALL) / 100);
				}
			}
			if (use_idx < app.btl_ply_max)//プレイヤーの時
			{
			}
		}
		else//プレイヤーの時
		{
			// scr_hensu[269 + index] is the character number used for weapon lookups. The
			// defender's weapon parameter KEY_DIR_16 cuts damage by that percent.
			b = get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + target_idx], app.btl_chr_now_wep_idx[target_idx]), KEY_DIR_16);
			if (b != 0)
			{
				dam -= ((dam * b) / 100);
			}
		}
		if (use_idx >= app.btl_ply_max)//敵の時
		{

		}
		else//プレイヤーの時
		{
			// A matching weapon parameter multiplies damage by srnd % 4 + 2, that is 2 to 5 when
			// srnd is non-negative. The second check adds dam times 5 to 9, so the total is 6 to
			// 10 times.
			b = get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + use_idx], app.btl_chr_now_wep_idx[use_idx]), KEY_DIR_ANA_ALL3);
			if (b != 0 && b == app.atk_minutes[use_idx])
			{
				dam *= (srnd(app) % 4) + 2;
			}
			b = get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + use_idx], app.btl_chr_now_wep_idx[use_idx]), KEY_DIR_ANA_ALL4);
			if (b != 0 && b == app.atk_second[use_idx])
			{
				dam += (dam * ((srnd(app) % 5) + 5));
			}
		}
		// If target flag 4 is set, effect 124 adds 60% (100 to 160). Only without that flag can
		// effect 179 in column 9 replace damage with column KEY_DIR_SC_UP percent of it, which can
		// also lower it.
		if ((app.btl_chr_flg2[target_idx] & 4) != 0)
		{
			if((skill_data_tbl[app.skillIdxSta][8] == 124) || (skill_data_tbl[app.skillIdxSta][9] == 124))
			{
				dam += ((dam * 6) / 10);
			}
		}
		else if(skill_data_tbl[app.skillIdxSta][9] == 179)//崩拳
		{
            dam = ((dam * skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP]) / 100);
		}
		// flg3 bit 4096 is tested separately on the attacker and the target, so having it on both
		// multiplies damage by four. Bit 8192 on the attacker triples it.
		if ((app.btl_chr_flg2[use_idx] & 2048) != 0) {
			dam += (dam * gameSystem.KEY_DIR_16) / 100;
		}
		if ((app.btl_chr_flg2[use_idx] & 256) != 0) {
			dam += dam;
		}
		if ((app.btl_chr_flg3[use_idx] & 4096) != 0) {
			dam += dam;
		}
		if ((app.btl_chr_flg3[target_idx] & 4096) != 0) {
			dam += dam;
		}
		if ((app.btl_chr_flg3[use_idx] & 8192) != 0) {
			dam += dam * 2;
		}
		// Attacker stat bit 65536 takes precedence over bit 256; only when it is absent does 256
		// remove a quarter (100 to 75).
		if ((app.btl_chr_stat[use_idx] & 65536) != 0) {
			dam += (dam * gameSystem.KEY_DIR_16) / 100;
		}
		else if ((app.btl_chr_stat[use_idx] & 256) != 0) {
			dam -= (dam >> 2);
		}
		// When the attacker has no form, get_rev_type_no returns -1 and no branch matches. Type 0
		// adds 10%, type 3 adds 20%, type 1 adds dam/KEY_DIR_6, and type 2 adds 30% for magic and
		// dam/KEY_DIR_6 otherwise.
		if ((app.btl_chr_flg3[use_idx] & 65536) != 0) {
			int e;
			e = get_rev_type_no(app, app.scr_hensu[269 + use_idx], app.now_rev_idx[use_idx]);
			if (e == 0) {
				dam += dam / 10;
			}
			else if (e == 2) {
				if (mode == 1) {
					dam += ((dam * 3) / 10);
				}
				else {
					dam += dam / gameSystem.KEY_DIR_6;
				}
			}
			else if (e == 1) {
				dam += dam / gameSystem.KEY_DIR_6;
			}
			else if (e == 3) {
				dam += dam / 5;
			}
		}
		// This mirrors the attacker's form bonus as a reduction on the target. Type 1 differs
		// here: it cuts physical damage by 30% and magic by dam/KEY_DIR_6.
		if ((app.btl_chr_flg3[target_idx] & 65536) != 0) {
			int f;
			f = get_rev_type_no(app, app.scr_hensu[269 + target_idx], app.now_rev_idx[target_idx]);
			if (f == 0) {
				dam -= dam / 10;
			}
			else if (f == 2) {
				if (mode == 1) {
					dam -= ((dam * 3) / 10);
				}
				else {
					dam -= dam / gameSystem.KEY_DIR_6;
				}
			}
			else if (f == 1) {
				if (mode == 0) {
					dam -= ((dam * 3) / 10);
				}
				else {
					dam -= dam / gameSystem.KEY_DIR_6;
				}
			}
			else if (f == 3) {
				dam -= dam / 5;
			}
		}
		// The shift truncates, so 5 becomes 2.
		if ((app.btl_chr_flg2[target_idx] & gameSystem.KEY_DIR_2) != 0) {//浄化で半減
			dam >>= 1;
		}
		// Only party attacks get the aura bonus. aura_dam_up_tbl must hold a percent for every
		// value btl_keep_aura can take.
		if (use_idx < app.btl_ply_max) {
			dam += dam * aura_dam_up_tbl[app.btl_keep_aura] / 100;
		}
		if ((app.btl_chr_stat[target_idx] & 65536) != 0) {
			dam += (dam * gameSystem.KEY_DIR_16) / 100;
		}
		// Doubling only applies across sides, party on enemy or enemy on party; same-side hits
		// skip it.
		if ((target_idx < app.btl_ply_max && use_idx >= app.btl_ply_max) || (target_idx >= app.btl_ply_max && use_idx < app.btl_ply_max)) {
			if (app.btl_chr_vector[target_idx] != 0) {
				dam <<= 1;
			}
		}
		if (app.nakama_kougeki_flg)//仲間の敵である時
		{
			dam >>= 1;
		}

		// The combo count is capped at 200 and gives tenths of bonus: combo 37 gives 37/5 = 7, so
		// +70% (100 to 170). At the cap, 40 tenths means five times the damage.
		if (app.skl_combo_num > 0) {
			int _dam_combo_hosei = app.skl_combo_num;
			if (_dam_combo_hosei >= 200)
			{
				_dam_combo_hosei = 200;
			}
			dam += (dam * (_dam_combo_hosei / 5)) / 10;
		}
		if ((app.btl_com_dat == 9) || app.btl_com_dat == 2) {//楯逃げ
			if ((skill_data_tbl[app.skillIdxSta][9] == 160) && (!app.btl_esc_flg)) {
				dam >>= 1;
			}
		}
		if ((skill_data_tbl[app.skillIdxSta][8] == 189 || skill_data_tbl[app.skillIdxSta][9] == 189) && app.btl_chr_pos[target_idx] != 0) {
			dam >>= 1;
		}
		if ((app.btl_chr_flg[use_idx] & 8388608) != 0) {//舞
			dam += dam;
		}
		if ((app.btl_chr_flg2[use_idx] & 33554432) != 0) {
			dam /= 2;//威圧ダメージ半減(攻撃側)
		}
		if ((app.btl_chr_flg2[target_idx] & 33554432) != 0) {
			dam *= 2;//威圧ダメージアップ(防御側)
		}
		if (app.btl_up_damage[use_idx] != 0) {
			dam += app.btl_up_damage[use_idx] * dam / 100;
		}
		// The burst scale needs a party attacker, bcombo_ply_flg set and an item in weapon slot
		// use_wep_idx. That slot must be 0 to 3 to stay within fever_wep_data.
		if (app.bcombo_ply_flg && use_idx < app.btl_ply_max && get_chr_wep_item_no(app, app.scr_hensu[269 + use_idx], app.use_wep_idx) != -1) {
			dam = (dam * fever_wep_data[app.use_wep_idx * 2 + 1]) / 100;
		}
		// Multi-hit scaling for effect 187 only applies to the listed target kinds (column 3
		// values, or column 2 equal to 1 or 2).
		if (skill_data_tbl[app.skillIdxSta][8] == 187 || skill_data_tbl[app.skillIdxSta][9] == 187)
		{
			if ((skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_DN) || (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_1) || (skill_data_tbl[app.skillIdxSta][3] == 11) || (skill_data_tbl[app.skillIdxSta][3] == 6) || (skill_data_tbl[app.skillIdxSta][3] == 8) || (skill_data_tbl[app.skillIdxSta][2] == 2) || (skill_data_tbl[app.skillIdxSta][2] == 1))
			{
                if (skill_data_tbl[app.skillIdxSta][9] == 192)
                {
                    // Each hit divides by the count plus one and then raises the count. From a
                    // count of 0, the hits give dam, dam/2, dam/3.
                    dam /= app.dam_req_num + 1;
                    app.dam_req_num++;
                }
                else if (skill_data_tbl[app.skillIdxSta][9] == 226)
                {
                    // Each count beyond one adds half the damage: a count of 3 turns 100 into 100
                    // + 50*2 = 200, while a count of 0 gives 100 - 50 = 50.
                    dam += (dam >> 1) * (app.dam_req_num - 1);
                }
                else
                {
                    // Five percent off per count, so a count of 4 removes 20%. For effect 197, or
                    // column 2 equal to 1 or 2 with a nonzero column 3, the count only grows when
                    // target_idx equals dam_req_idx.
                    dam -= dam * app.dam_req_num * 5 / 100;
                    if (skill_data_tbl[app.skillIdxSta][9] == 197 || (((skill_data_tbl[app.skillIdxSta][2] == 2) || (skill_data_tbl[app.skillIdxSta][2] == 1)) && skill_data_tbl[app.skillIdxSta][3] != 0))
                    {
                        if (app.dam_req_idx == target_idx)
                        {
                            app.dam_req_num++;
                        }
                    }
                    else
                    {
                        app.dam_req_num++;
                    }
                }
			}
		}
		
		return dam;
	}
	/// <summary>
	/// Type (0 to 3) of form rev_idx of party character chr_no, which sets the bonuses while
	/// btl_chr_flg3 bit 65536 is on. rev_type_no_tbl holds one row per character number, one entry
	/// per form. A rev_idx of -1 (no form, as btl_init leaves now_rev_idx) gives -1, no type.
	/// </summary>
	int get_rev_type_no(GameLib app, int chr_no, int rev_idx)
	{
		if (rev_idx < 0) {
			return -1;
		}
		return rev_type_no_tbl[chr_no][rev_idx];
	}
	/// <summary>
	/// Draws status icons for a living enemy at x, y; party members and dead battlers draw nothing.
	/// </summary>
	void btl_stat_ptn_draw(GameLib app, int idx, int x, int y)
	{

		int a, b, up, uv, d, e, f, g, h, uaa;
		int i = 0;
		int l, m, uab;
		bool p = false;

		d = idx;
		if (app.btl_chr_hp[d] > 0)
		{
			e = 0;
			// e counts icon categories 0 and 1 and f counts category 2, plus one for each flag
			// icon drawn in the second group. g counts the 67108864 icon, which sits outside the
			// grid.
			if (d >= app.btl_ply_max)
			{//敵の時
				e = st_icon_draw_num_get(app, app.btl_chr_stat[d], 0) + st_icon_draw_num_get(app, app.btl_chr_stat[d], 1);
				f = st_icon_draw_num_get(app, app.btl_chr_stat[d], 2);
					g = 0;
					if ((app.btl_chr_flg[d] & 1080049664) != 0 || (app.btl_chr_flg2[d] & unchecked(65536)) != 0)
					{
						f++;
					}
					else if ((app.btl_chr_flg2[d] & unchecked(16384)) != 0)
					{
						f++;
					}
					if ((app.btl_chr_flg[d] & unchecked(67108864)) != 0)
					{
						f++; g++;
					}
					else if (e <= 2 && f <= 4)
					{
						p = true;
					}

					// p is set when there is no 67108864 icon and few icons (e at most 2, f at
					// most 4). In that case both groups are drawn together, with the stat rows
					// pushed down by KEY_DIR_12 when f is nonzero. Otherwise the groups take turns
					// within each 60-tick cycle of sysTim, split at KEY_DIR_16, unless only one
					// group has icons.
					i = 0;
					l = 0;
					if (p == true && f != 0)
					{
						l = KEY_DIR_12;
					}
					if (app.sysTim % 60 >= KEY_DIR_16 || p == true || (e != 0 && f == 0))
					{
						int[] wep_data = new int[4];
						wep_data[0] = abs(app, app.btl_chr_add_agl[d] / KEY_DIR_11);
						wep_data[1] = abs(app, app.btl_chr_add_str[d] / KEY_DIR_11);
						wep_data[2] = abs(app, app.btl_chr_add_def[d] / KEY_DIR_11);
						wep_data[3] = abs(app, app.btl_chr_add_mnd[d] / KEY_DIR_11);

						// Each stat with an up or down bit gets its icon plus arrow pattern 250
						// for up or 251 for down; down wins if both bits are set. Rows step
						// KEY_DIR_7 downward.
						for (a = 0; a < 4; a++)
						{
							if ((app.btl_chr_stat[d] & (stat_up_flg_list[a] | stat_down_flg_list[a])) != 0)
							{
								m = 1; b = 250;
								if ((app.btl_chr_stat[d] & stat_down_flg_list[a]) != 0)
								{
									b = 251; m = -1;
								}
								draw_ptn_sub(app, stat_icon_list[a], x - KEY_DIR_14 + KEY_DIR_1, y + (i * KEY_DIR_7) + l, KEY_DIR_MAX, KEY_DIR_MAX, 0);
								draw_ptn_sub(app, b, x - KEY_DIR_14 + KEY_DIR_7 + KEY_DIR_1, y + (i * KEY_DIR_7) + l, KEY_DIR_MAX, KEY_DIR_MAX, 0);
								i++;
							}
						}
					}
					if (app.sysTim % 60 < KEY_DIR_16 || p == true || (e == 0 && f != 0))
					{
						// Icons fill a four-wide grid with KEY_DIR_12 spacing. h is the number of
						// icons still to place. A row with fewer than 4 left shifts left by
						// h*KEY_DIR_SC_DN, while fuller rows use the fixed KEY_DIR_ANA_ALL3
						// offset. With six icons the first row uses the fixed offset and the
						// second uses a shift of 2*KEY_DIR_SC_DN.
						uaa = stat_darw_list.Length; h = f - g; b = 0;
						for (a = 0; a < uaa; a++)
						{
							if ((app.btl_chr_stat[d] & stat_darw_list[a]) != 0)
							{
								if (h < 4) {
									draw_ptn_sub(app, stat_darw_icon_tbl[a], x - (h*KEY_DIR_SC_DN) + (b % 4) * KEY_DIR_12, y + ((b / 4) * KEY_DIR_12), 80, 80, 0);
								}
								else {
									draw_ptn_sub(app, stat_darw_icon_tbl[a], x - (KEY_DIR_ANA_ALL3) + (b % 4) * KEY_DIR_12, y + ((b / 4) * KEY_DIR_12), 80, 80, 0);
								}
								b++;
								if ((b % 4) == 0) {h -= 4;}
							}
						}
						// These two flag icons exclude each other in the same order as the f count
						// above, so the grid size matches.
						if ((app.btl_chr_flg[d] & 1080049664) != 0 || (app.btl_chr_flg2[d] & unchecked(65536)) != 0)
						{
							if (h < 4) {
								draw_ptn_sub(app, 247, x - (h*KEY_DIR_SC_DN) + (b % 4) * KEY_DIR_12, y + ((b / 4) * KEY_DIR_12), 80, 80, 0);
							}
							else {
								draw_ptn_sub(app, 247, x - (KEY_DIR_ANA_ALL3) + (b % 4) * KEY_DIR_12, y + ((b / 4) * KEY_DIR_12), 80, 80, 0);
							}
							b++;
							if ((b % 4) == 0) {h -= 4;}
						}
						else if ((app.btl_chr_flg2[d] & unchecked(16384)) != 0)
						{
							if (h < 4) {
								draw_ptn_sub(app, 274, x - (h*KEY_DIR_SC_DN) + (b % 4) * KEY_DIR_12, y + ((b / 4) * KEY_DIR_12), 80, 80, 0);
							}
							else {
								draw_ptn_sub(app, 274, x - (KEY_DIR_ANA_ALL3) + (b % 4) * KEY_DIR_12, y + ((b / 4) * KEY_DIR_12), 80, 80, 0);
							}
							b++;
							if ((b % 4) == 0) {h -= 4;}
						}

						// The 67108864 icon goes on the row under the grid. Beside it is a number
						// pattern taken from counter 16's max minus its current value.
						if ((app.btl_chr_flg[d] & unchecked(67108864)) != 0) {
							l = (b / 4) * KEY_DIR_12;
							if (b != 0) {l += KEY_DIR_12;}
							draw_ptn_sub(app, 275, x - KEY_DIR_8, y + l, 80, 80, 0);
							draw_ptn_sub(app, 0 + app.btl_stat_chk_max_cnt[d][16] - app.btl_chr_stat_counter[d][16], x + 5, y + l, KEY_DIR_ANA_ALL4, KEY_DIR_ANA_ALL4, 0);
						}
					}

			}
		}
	}
	/// <summary>
	/// Returns 1 when idx can be chosen as a target for the current skill, or for the current item
	/// when btl_com_dat is 3. Otherwise it returns 0.
	/// </summary>
	int zen_tag_chk(GameLib app, int idx)
	{
		int a = 0;
		// A living battler qualifies unless it is the opened kibako_idx or column 8 is KEY_DIR_8.
		// A dead one qualifies only when column 8 is KEY_DIR_8. Effect 92 and items whose column 2
		// is KEY_DIR_26 qualify either way.
		if (((app.btl_chr_hp[idx] > 0 && ((app.kibako_open_flg != true || app.kibako_idx != idx) && skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_8)) || (app.btl_chr_hp[idx] <= 0 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8) || skill_data_tbl[app.skillIdxSta][8] == 92 || (app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_26)))
		{
			// Column 11 values -6 and -7 shut out the acting battler btl_act_que_tbl[0]; -7 also
			// shuts out that actor's brave_target_idx.
			if (!((skill_data_tbl[app.skillIdxSta][11] == -6 && idx == app.btl_act_que_tbl[0])))
			{
				if ((app.btl_chr_flg[idx] & 16777216) == 0)
				{
					if (!((skill_data_tbl[app.skillIdxSta][11] == -7 && (idx == app.btl_act_que_tbl[0] || app.brave_target_idx[app.btl_act_que_tbl[0]] == idx))))
					{
						// Flag 524288 blocks only skills with column 2 equal to 10 or 11 or column
						// 3 equal to 14 or KEY_DIR_1.
						if (((app.btl_chr_flg[idx] & 524288) == 0) || (skill_data_tbl[app.skillIdxSta][2] != 11 && skill_data_tbl[app.skillIdxSta][2] != 10 && skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_1))
						{
							// Skills below index 80 with the listed target kinds exclude the actor
							// unless column 2 is 11. Skills from index 80 up skip this test.
							if (app.skillIdxSta < 80)
							{

								if ((skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_DN) || (skill_data_tbl[app.skillIdxSta][3] == 11) || (skill_data_tbl[app.skillIdxSta][3] == 8) || (skill_data_tbl[app.skillIdxSta][3] == 6) || (skill_data_tbl[app.skillIdxSta][2] == 2 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP) || (skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP))
								{
									if ((skill_data_tbl[app.skillIdxSta][2] == 11 || idx != app.btl_act_que_tbl[0]))
									{
										a = 1;
									}
								}
								else
								{
									a = 1;
								}

							}
							else
							{
								a = 1;
							}
						}
					}
				}
			}
		}
		return a;
	}
	/// <summary>
	/// Ticks status counter cnt_flg for idx and rolls whether the status ends. Returns 1 when it
	/// ends, else 0.
	/// </summary>
	int stat_counter_reset(GameLib app, int idx, int cnt_flg, int stat_flg, int mode)
	{
		int a, b; int d = 0;//a=パーセンテージ保存 b=パーセンテージ計算用
		
		a = -1;
		// A max of 99 freezes the counter so it never advances on its own.
		if (app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99)
		{
			app.btl_chr_stat_counter[idx][cnt_flg] += 1;//カウンターを回す
		}
		if (app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg])
		{//開始時間以上の時
			//100÷（終了ターン-開始ターン）
			b = 100 / (app.btl_stat_chk_max_cnt[idx][cnt_flg] - app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1);
			//※注　バグ対策の為開始ターンに発動はナシに
			a = 100 - ((app.btl_chr_stat_counter[idx][cnt_flg] + 1 - app.btl_stat_chk_start_cnt[idx][cnt_flg]) * b);
			// Before the start turn a stays -1 and nothing is rolled. For start 2 and max 5, b is
			// 25 and a, the percent chance to stay, is 75, 50, 25 and 0 for counters 2 to 5, so
			// the last one always ends the status. A value of 95 or more becomes 100, which no
			// roll of 1 to 100 can exceed.
			if (a >= 95)
			{
				a = 100;
			}
		}
		if (a != -1 && srnd(app) % 100 + 1 > a)
		{//解除
			// Mode 0 hands off to btl_statu_reset; modes 1 to 3 clear stat_flg bits in
			// btl_chr_flg, flg2 or flg3. Afterwards the counter and its limits are zeroed.
			if (mode == 0)
			{
				btl_statu_reset(app, idx, stat_flg);
			}
			else if (mode == 1)
			{
				app.btl_chr_flg[idx] &= ~stat_flg;
			}
			else if (mode == 2)
			{
				app.btl_chr_flg2[idx] &= ~stat_flg;
			}
			else if (mode == 3)
			{
				app.btl_chr_flg3[idx] &= ~stat_flg;
			}
			stat_counter_set(app, idx, cnt_flg, 0, 0);
			d = 1;
		}
		return d;
	}
	/// <summary>
	/// Returns 1 if any bit of USER_KEY_BUTTON_MAX is set in btl_chr_flg3 for idx, else 0.
	/// </summary>
	int fusegu_chk(GameLib app, int idx)
	{
		int a = 1;
		if ((app.btl_chr_flg3[idx] & USER_KEY_BUTTON_MAX) == 0) {
			a = 0;
		}
		return a;
	}
	/// <summary>
	/// Returns 1 while a living battler has a pending damage display, else 0. Dead battlers return
	/// 0 without scanning.
	/// </summary>
	int dam_draw_now_chk(GameLib app, int idx, int mode)
	{
		int a = 0;

		if (app.btl_chr_hp[idx] <= 0)
		{
			return 0;
		}
		// An entry counts when column 0 is idx, column 3 is not -1, column 4 is 0 and its
		// req_dam_tbl_num is negative.
		for (int i = 0; i < app.dam_req_idx_max; i++)
		{
			if (app.req_dam_tbl[i][0] == idx && app.req_dam_tbl[i][3] != -1 && app.req_dam_tbl[i][4] == 0 && app.req_dam_tbl_num[i] < 0) {
				a = 1;
				break;
			}
		}
		return a;
	}
	/// <summary>
	/// Zeroes counter cnt_idx and stores its start and end turns as sbyte, so values must fit -128
	/// to 127.
	/// </summary>
	void stat_counter_set(GameLib app, int idx, int cnt_idx, int chk_start_time, int chk_end_time)
	{
		// For enemy counters 0 to 6, nonzero times become 2 while btl_esc_flg is false, or 3 when
		// flg2 bit 4194304 is set; zero stays zero.
		if (idx >= app.btl_ply_max && cnt_idx <= 6)
		{//敵の時
			if (app.btl_esc_flg == false) {
				if (chk_start_time != 0) {chk_start_time = 2;}
				if (chk_end_time != 0) {chk_end_time = 2;}
			}
			else if ((app.btl_chr_flg2[idx] & 4194304) != 0) {
				if (chk_start_time != 0) {chk_start_time = 3;}
				if (chk_end_time != 0) {chk_end_time = 3;}
			}
		}
		app.btl_chr_stat_counter[idx][cnt_idx] = 0;
		app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte)chk_start_time;
		app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte)chk_end_time;
	}
	/// <summary>
	/// Modes 0 to 3 raise agl, str, def or mnd by chg_num, and modes 4 to 7 lower them. The change
	/// is clipped at max, which is a ceiling when raising and a floor when lowering. Their counters
	/// are 10, 8, 9 and 11, and the up/down flag pairs are 1/16, 2/32, 4/64 and 8/128.
	/// </summary>
	void para_chg_dat_set(GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg)
	{
		int a = 1; int b = 100;

		app.attack_hit_flg = false;
		// Lowering can be resisted. Equipment 253, 254 or 255 (first match wins) cuts the success
		// chance from 100 to 90, 75 or 50 percent.
		if (mode >= 4) {
			if (chr_soubi_chk(app, idx, 253) != 0) {//致死
				b -= b / 10;
			}
			else if (chr_soubi_chk(app, idx, 254) != 0) {
				b -= b / 4;
			}
			else if (chr_soubi_chk(app, idx, 255) != 0) {
				b -= b / 2;
			}
			if (srnd(app) % 100 >= b) {a = 0;}
		}
		// A btl_chr_def of -1 skips the change entirely, the same as a failed roll.
		if (app.btl_chr_def[idx] != -1 && a != 0)
		{
			switch (mode)
			{
				case 0:
				// Example: add_str 40, chg_num 20, max 50 gives chg_num 10, ending at 50. An
				// offset already above max leaves chg_num at zero or below, so nothing changes.
				if (app.btl_chr_add_agl[idx] + chg_num > max) {
					chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
				}
				if (chg_num > 0)
				{//攻撃(+)
					app.btl_chr_add_agl[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_agl[idx] > 0)
					{//アップ
						btl_stat_flg_set(app, idx, 1, 0);
						btl_stat_flg_set(app, idx, 16, 1);
					}
					else if (app.btl_chr_add_agl[idx] < 0)
					{//ダウン
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, 16, 0);
					}
					else
					{//変化なし
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, 16, 1);
					}
					stat_counter_set(app, idx, 10, s_tim, e_tim);
				}
				break;
				case 1:
				if (app.btl_chr_add_str[idx] + chg_num > max) {
					chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
				}
				if (chg_num > 0)
				{//攻撃(+)
					app.btl_chr_add_str[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_str[idx] > 0)
					{//アップ
						btl_stat_flg_set(app, idx, 2, 0);
						btl_stat_flg_set(app, idx, 32, 1);
					}
					else if (app.btl_chr_add_str[idx] < 0)
					{//ダウン
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, 32, 0);
					}
					else
					{//変化なし
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, 32, 1);
					}
					stat_counter_set(app, idx, 8, s_tim, e_tim);
				}
				break;
				case 2:
				if (app.btl_chr_add_def[idx] + chg_num > max) {
					chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
				}
				if (chg_num > 0)
				{//攻撃(+)
					app.btl_chr_add_def[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_def[idx] > 0)
					{//アップ
						btl_stat_flg_set(app, idx, 4, 0);
						btl_stat_flg_set(app, idx, 64, 1);
					}
					else if (app.btl_chr_add_def[idx] < 0)
					{//ダウン
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, 64, 0);
					}
					else
					{//変化なし
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, 64, 1);
					}
					stat_counter_set(app, idx, 9, s_tim, e_tim);
				}
				break;
				case 3:
				if (app.btl_chr_add_mnd[idx] + chg_num > max) {
					chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
				}
				if (chg_num > 0)
				{//攻撃(+)
					app.btl_chr_add_mnd[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_mnd[idx] > 0)
					{//アップ
						btl_stat_flg_set(app, idx, 8, 0);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					else if (app.btl_chr_add_mnd[idx] < 0)
					{//ダウン
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 0);
					}
					else
					{//変化なし
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					stat_counter_set(app, idx, 11, s_tim, e_tim);
				}
				// Magic defence always follows the mind offset, even when nothing was changed.
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
				break;
				case 4:
				// Example: add_def -40, chg_num -20, max -50 would reach -60, so chg_num becomes
				// -10 and the offset ends at -50.
				if (app.btl_chr_add_agl[idx] + chg_num < max) {
					chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
				}
				if (chg_num < 0)
				{//攻撃(+)
					app.btl_chr_add_agl[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_agl[idx] > 0)
					{//アップ
						btl_stat_flg_set(app, idx, 1, 0);
						btl_stat_flg_set(app, idx, 16, 1);
					}
					else if (app.btl_chr_add_agl[idx] < 0)
					{//ダウン
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, 16, 0);
					}
					else
					{//変化なし
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, 16, 1);
					}
					stat_counter_set(app, idx, 10, s_tim, e_tim);
					// While btl_esc_flg is false, both stored limits become value/3 + 1, so 6
					// becomes 3 and 2 becomes 1.
					if (app.btl_esc_flg == false) {//3倍持続
						app.btl_stat_chk_start_cnt[idx][10] = (sbyte)((app.btl_stat_chk_start_cnt[idx][10] / 3) + 1);
						app.btl_stat_chk_max_cnt[idx][10] = (sbyte)((app.btl_stat_chk_max_cnt[idx][10] / 3) + 1);
					}
				}
				break;
				case 5:
				if (app.btl_chr_add_str[idx] + chg_num < max) {
					chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
				}
				if (chg_num < 0)
				{//攻撃(+)
					app.btl_chr_add_str[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_str[idx] > 0)
					{//アップ
						btl_stat_flg_set(app, idx, 2, 0);
						btl_stat_flg_set(app, idx, 32, 1);
					}
					else if (app.btl_chr_add_str[idx] < 0)
					{//ダウン
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, 32, 0);
					}
					else
					{//変化なし
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, 32, 1);
					}
					stat_counter_set(app, idx, 8, s_tim, e_tim);
					if (app.btl_esc_flg == false)
					{//3倍持続
						app.btl_stat_chk_start_cnt[idx][8] = (sbyte)((app.btl_stat_chk_start_cnt[idx][8] / 3) + 1);
						app.btl_stat_chk_max_cnt[idx][8] = (sbyte)((app.btl_stat_chk_max_cnt[idx][8] / 3) + 1);
					}
				}
				break;
				case 6:
				if (app.btl_chr_add_def[idx] + chg_num< max) {
					 chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
				}
				if (chg_num < 0)
				{//攻撃(+)
					app.btl_chr_add_def[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_def[idx] > 0)
					{//アップ
						btl_stat_flg_set(app, idx, 4, 0);
						btl_stat_flg_set(app, idx, 64, 1);
					}
					else if (app.btl_chr_add_def[idx] < 0)
					{//ダウン
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, 64, 0);
					}
					else
					{//変化なし
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, 64, 1);
					}
					stat_counter_set(app, idx, 9, s_tim, e_tim);
					if (app.btl_esc_flg == false)
					{//3倍持続
						app.btl_stat_chk_start_cnt[idx][9] = (sbyte)((app.btl_stat_chk_start_cnt[idx][9] / 3) + 1);
						app.btl_stat_chk_max_cnt[idx][9] = (sbyte)((app.btl_stat_chk_max_cnt[idx][9] / 3) + 1);
					}
				}
				break;
				case 7:
				if (app.btl_chr_add_mnd[idx] + chg_num < max) {
					chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
				}
				if (chg_num < 0)
				{//攻撃(+)
					app.btl_chr_add_mnd[idx] += (short)chg_num;
					app.attack_hit_flg = true;
					if (app.btl_chr_add_mnd[idx] > 0)
					{//アップ
						btl_stat_flg_set(app, idx, 8, 0);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					else if (app.btl_chr_add_mnd[idx] < 0)
					{//ダウン
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 0);
					}
					else
					{//変化なし
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					stat_counter_set(app, idx, 11, s_tim, e_tim);
					if (app.btl_esc_flg == false)
					{//3倍持続
						app.btl_stat_chk_start_cnt[idx][11] = (sbyte)((app.btl_stat_chk_start_cnt[idx][11] / 3) + 1);
						app.btl_stat_chk_max_cnt[idx][11] = (sbyte)((app.btl_stat_chk_max_cnt[idx][11] / 3) + 1);
					}
				}
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
				break;
			}
			// A landed change requests a display with d_flg and keeps an enemy's status icons up
			// for 50 ticks.
			if (app.attack_hit_flg == true) {
				dam_draw_req(app, idx, 0, d_flg, 10, wait);
				if (idx >= app.btl_ply_max)
				{//敵の時
					app.stat_icon_draw_time[idx - app.btl_ply_max] = 50;
				}
			}
			else {
				// A miss is only shown for lowering modes with miss_flg set. That covers resisted
				// rolls, clipped-to-nothing changes and btl_chr_def of -1.
				if (miss_flg != 0 && mode >= 4) {
					dam_draw_req(app, idx, 0, 0, 10, wait);
				}
			}
		}
		else
		{
			if (miss_flg != 0 && mode >= 4) {
				dam_draw_req(app, idx, 0, 0, 10, wait);
			}
		}
	}
}
