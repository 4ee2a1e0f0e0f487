/*
 * Settles the end of a battle action and manages the target list around it. btl_act_end walks the
 * 900-slot request table req_dam_tbl and applies each pending HP or SP change, with clamping and
 * death handling, then empties every slot. It may pick one fighter index and pass it to
 * btl_tuigeki_chk, which either starts a counter attack by that fighter or, when that fighter is
 * down, sends the acting fighter after a new target. skl_stan_chk_sub reads the same table from
 * stan_chk_dam_idx onward, so it only sees entries until btl_act_end resets them to -1.
 * btl_target_set and btl_target_reset fill and empty btl_tag_set_tbl, where party slots lie below
 * btl_ply_max and enemy slots run from there to btl_chr_max.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	// The chance in percent that a skill stuns its target (the burst), by the weapon's aura level.
	public int[] wep_aura_fever_rnd_tbl = { 20, 25, 30, 35, 40, 50, 60, 80, 100 };
	/// <summary>
	/// Runs the end of the current action. The request table is settled only when no combo is
	/// playing or the combo has reached bcombo_num_max. Any mode but 1 then clears per-action
	/// flags, but only while btl_pha is still 5; btl_tuigeki_chk sets it to 4 when it starts a
	/// counter, so that cleanup is skipped then.
	/// </summary>
	void btl_act_end (gameSystem.GameLib app, int mode)
	{
		int j;
		// counterIdx -1 means no fighter was picked. State 1 is a first pick that a later living
		// target passing the stat checks can still replace (state 2), and state 2 is never
		// replaced.
		int counterIdx = -1;
		sbyte counterState = 0;
		app.btl_pha = 5;
		if (app.bcombo_num_idx >= app.bcombo_num_max || !app.bcombo_ply_flg) {
			// In each entry, [0] is the fighter index or -1 for a free slot, [2] is the request
			// kind and req_dam_tbl_num holds the amount, where a negative amount is handled as
			// damage.
			for (j = 0; j < 900; j++) {
				if (app.req_dam_tbl [j] [0] == -1) {
					continue;
				}
				// Only living fighters without flag bit 131072 are changed here, and kinds
				// KEY_DIR_6 and KEY_DIR_14 are left out. KEY_DIR_6 is handled below even for
				// downed fighters.
				if (app.btl_chr_hp [ app.req_dam_tbl [j] [0]] > 0 && (app.btl_chr_flg [ app.req_dam_tbl [j] [0]] & 131072) == 0 && app.req_dam_tbl [j] [2] != KEY_DIR_6 && app.req_dam_tbl [j] [2] != KEY_DIR_14) {
					// Kinds 1 and KEY_DIR_13 change SP in the else branch; every other kind
					// changes HP.
					if (app.req_dam_tbl [j] [2] != 1 && app.req_dam_tbl [j] [2] != KEY_DIR_13) {
						// Example: HP 30 of 100 with amount -45 gives -15, which is clamped to 0
						// and then goes to the death check below.
						app.btl_chr_hp [ app.req_dam_tbl [j] [0]] += app.req_dam_tbl_num [j];
						if (app.btl_chr_hp [ app.req_dam_tbl [j] [0]] > app.btl_chr_hp_max [ app.req_dam_tbl [j] [0]]) {
							app.btl_chr_hp [ app.req_dam_tbl [j] [0]] = app.btl_chr_hp_max [ app.req_dam_tbl [j] [0]];
						}
						if (app.btl_chr_hp [ app.req_dam_tbl [j] [0]] < 0) {
							app.btl_chr_hp [ app.req_dam_tbl [j] [0]] = 0;
						}
						if (app.req_dam_tbl [j] [0] >= app.btl_ply_max) {
							// When scr_hensu[317] or this enemy's number is 999, the enemy is put
							// back to full HP, so damage on it is undone.
							if (app.scr_hensu [317] == 999 || app.btl_emy_no [app.req_dam_tbl [j] [0] - app.btl_ply_max] == 999 || app.btl_emy_no [app.req_dam_tbl [j] [0] - app.btl_ply_max] == 999 || app.btl_emy_no [app.req_dam_tbl [j] [0] - app.btl_ply_max] == 999 || app.btl_emy_no [app.req_dam_tbl [j] [0] - app.btl_ply_max] == 999) {
								app.btl_chr_hp [ app.req_dam_tbl [j] [0]] = app.btl_chr_hp_max [ app.req_dam_tbl [j] [0]];
							}
						}
						if (app.req_dam_tbl_num [j] < 0) {
							// 34816 is stat bits 2048 and 32768 together. On damage, each of those
							// statuses is reset unless the fighter's matching flag (262144 or
							// 65536) is set.
							if ((app.other_flg & USER_KEY_BUTTON_MAX) == 0 && (app.btl_chr_stat [ app.req_dam_tbl [j] [0]] & 34816) != 0) {
								if ((app.btl_chr_flg [ app.req_dam_tbl [j] [0]] & 262144) == 0) {
									btl_statu_reset (app, app.req_dam_tbl [j] [0], 2048);
								}
								if ((app.btl_chr_flg [ app.req_dam_tbl [j] [0]] & 65536) == 0) {
									btl_statu_reset (app, app.req_dam_tbl [j] [0], 32768);
								}
							}
							if (app.req_dam_tbl [j] [0] >= app.btl_ply_max) {
								// A damaged enemy has its emy_req_use_item entry set to -1.
								app.emy_req_use_item [app.req_dam_tbl [j] [0] - app.btl_ply_max] = -1;
							}
							// For any kind but 8, damage clears bit 512 of flg2 and bit 4 of flg.
							// For a party member it also destroys that member's effect object and
							// sets res_unload_req_flg.
							if (app.req_dam_tbl [j] [2] != 8 && (app.btl_chr_flg2 [ app.req_dam_tbl [j] [0]] & SYS_KEY_BUTTON_OFF) != 0) {
								app.btl_chr_flg2 [ app.req_dam_tbl [j] [0]] &= -513;
								app.btl_chr_flg [ app.req_dam_tbl [j] [0]] &= -5;
								// scr_hensu[269 + slot] gives the party member's number, which
								// indexes the effect, model and display tables used in this
								// method.
								if (app.req_dam_tbl [j] [0] < app.btl_ply_max && app.btl_efe_obj_id [ app.scr_hensu [269 + app.req_dam_tbl [j] [0]]] != null) {
									UnityEngine.Object.Destroy (app.btl_efe_obj_id [ app.scr_hensu [269 + app.req_dam_tbl [j] [0]]]);
									app.btl_efe_obj_id [ app.scr_hensu [269 + app.req_dam_tbl [j] [0]]] = null;
									GSYS.res_unload_req_flg = 1;
								}
							}
							if (app.req_dam_tbl [j] [0] < app.btl_ply_max) {
								app.non_dam_flg = false;
							}
						}
						// The written copy is taken after clamping, and the turn-back check and
						// pose loop below read it.
						app.btl_chr_hp_write [ app.req_dam_tbl [j] [0]] = app.btl_chr_hp [ app.req_dam_tbl [j] [0]];
					} else {
						app.btl_chr_sp [ app.req_dam_tbl [j] [0]] += app.req_dam_tbl_num [j];
						if (app.btl_chr_sp [ app.req_dam_tbl [j] [0]] > app.btl_chr_sp_max [ app.req_dam_tbl [j] [0]]) {
							app.btl_chr_sp [ app.req_dam_tbl [j] [0]] = app.btl_chr_sp_max [ app.req_dam_tbl [j] [0]];
						}
						if (app.btl_chr_sp [ app.req_dam_tbl [j] [0]] < 0) {
							app.btl_chr_sp [ app.req_dam_tbl [j] [0]] = 0;
						}
						app.btl_chr_sp_write [ app.req_dam_tbl [j] [0]] = app.btl_chr_sp [ app.req_dam_tbl [j] [0]];
					}
					// At 0 HP, kind 8 and a nonzero non_death_chk both leave the fighter at 1 HP;
					// only the remaining cases call btl_death_set.
					if (app.btl_chr_hp [ app.req_dam_tbl [j] [0]] <= 0) {
						if (app.req_dam_tbl [j] [2] == 8) {
							app.btl_chr_hp [ app.req_dam_tbl [j] [0]] = 1;
							app.btl_chr_hp_write [ app.req_dam_tbl [j] [0]] = 1;
						} else {
							if (non_death_chk (app, app.req_dam_tbl [j] [0]) != 0) {
								app.btl_chr_hp [ app.req_dam_tbl [j] [0]] = 1;
								app.btl_chr_hp_write [ app.req_dam_tbl [j] [0]] = 1;
							} else {
								btl_death_set (app, app.req_dam_tbl [j] [0], 0);
							}
						}
					}
					// A fighter who survives damage with btl_chr_vector nonzero and flag bit 32768
					// clear is reset to vector 0 and turned 180 degrees. Party models are numbered
					// by member number, and enemy models start at 8 plus the enemy slot.
					if (app.req_dam_tbl_num [j] < 0 && (app.other_flg & USER_KEY_BUTTON_MAX) == 0 && (app.btl_chr_flg [ app.req_dam_tbl [j] [0]] & 32768) == 0 && app.btl_chr_hp_write [ app.req_dam_tbl [j] [0]] > 0 && app.btl_chr_vector [ app.req_dam_tbl [j] [0]] != 0) {
						app.btl_chr_vector [ app.req_dam_tbl [j] [0]] = 0;
						if (app.req_dam_tbl [j] [0] < app.btl_ply_max) {
							M_postRotate2 (0 + app.scr_hensu [269 + app.req_dam_tbl [j] [0]], 0f, 180f, 0f);
						} else {
							M_postRotate2 (8 + app.req_dam_tbl [j] [0] - app.btl_ply_max, 0f, 180f, 0f);
						}
					}
					if (app.req_dam_tbl [j] [0] < app.btl_ply_max) {
						// The party member's clamped HP and SP are copied into scr_hensu at
						// offsets 394/1115 and 410 plus the member number.
						sint_set2 (app, app.scr_hensu, 394 + app.scr_hensu [269 + app.req_dam_tbl [j] [0]], 1115 + app.scr_hensu [269 + app.req_dam_tbl [j] [0]], app.btl_chr_hp [ app.req_dam_tbl [j] [0]]);
						app.scr_hensu [410 + app.scr_hensu [269 + app.req_dam_tbl [j] [0]]] = (short)app.btl_chr_sp [ app.req_dam_tbl [j] [0] ];
					}
				} else if (app.req_dam_tbl [j] [2] == KEY_DIR_6) {
					// KEY_DIR_6 changes SP with a floor of 0 but no cap at the maximum.
					app.btl_chr_sp [ app.req_dam_tbl [j] [0]] += app.req_dam_tbl_num [j];
					if (app.btl_chr_sp [ app.req_dam_tbl [j] [0]] < 0) {
						app.btl_chr_sp [ app.req_dam_tbl [j] [0]] = 0;
					}
					if (app.req_dam_tbl [j] [0] < app.btl_ply_max) {
						app.scr_hensu [410 + app.scr_hensu [269 + app.req_dam_tbl [j] [0]]] = (short)app.btl_chr_sp [ app.req_dam_tbl [j] [0] ];
					}
				}
				// With btl_com_dat 1, requests of kind 2 or 6 where actor and target are on
				// opposite sides, or atk_tuigeki_flg is set, can pick the fighter handed to
				// btl_tuigeki_chk.
				if (app.req_dam_tbl [j] [2] == 2 || app.req_dam_tbl [j] [2] == 6) {
					if (app.btl_com_dat == 1) {
						if (app.btl_act_que_tbl [0] < app.btl_ply_max && app.req_dam_tbl [j] [0] >= app.btl_ply_max || (app.btl_act_que_tbl [0] >= app.btl_ply_max && app.req_dam_tbl [j] [0] < app.btl_ply_max || app.atk_tuigeki_flg)) {
							// When the range check passes, a pending atk_tuigeki_flg takes
							// keep_tuigeki_idx first. A downed target is remembered in
							// keep_tuigeki_idx with atk_tuigeki_flg raised. A living target needs
							// stat bit 65536, none of 3328 and other_flg bit 8 clear.
							if (atk_hani_chg_soubi_chk (app, app.btl_act_que_tbl [0], -1) != 0) {
								if (counterState == 0 && app.atk_tuigeki_flg) {
									counterIdx = app.keep_tuigeki_idx;
									// Every pick clears other_flg bit 32.
									app.other_flg &= -33;
									counterState = 1;
									app.atk_tuigeki_flg = false;
								} else {
									if (app.btl_chr_hp [ app.req_dam_tbl [j] [0]] <= 0 || (app.btl_chr_flg [ app.req_dam_tbl [j] [0]] & 131072) != 0) {
										if (counterState == 0) {
											counterIdx = app.req_dam_tbl [j] [0];
											app.other_flg &= -33;
											counterState = 1;
										}
										app.keep_tuigeki_idx = (sbyte)app.req_dam_tbl [j] [0];
										app.atk_tuigeki_flg = true;
									} else {
										if (counterState != 2 && (app.other_flg & 8) == 0 && (app.btl_chr_stat [ app.req_dam_tbl [j] [0]] & 3328) == 0 && (app.btl_chr_stat [ app.req_dam_tbl [j] [0]] & 65536) != 0) {
											counterIdx = app.req_dam_tbl [j] [0];
											app.Attack_Target = (short)counterIdx;
											app.other_flg &= -33;
											counterState = 2;
										}
									}
								}
							} else {
								if (counterState == 0) {
									counterIdx = app.req_dam_tbl [j] [0];
									app.other_flg &= -33;
									counterState = 1;
								}
							}
						}
					}
				}
				// Each visited slot is emptied, so after the loop the whole table is free again.
				app.req_dam_tbl [j] [0] = -1;
				app.req_dam_tbl [j] [1] = 0;
				app.req_dam_tbl_num [j] = 0;
				app.req_dam_tbl [j] [2] = 0;
			}
			app.dam_req_idx_max = 0;
			app.stan_chk_dam_idx = -1;
			// btl_tuigeki_chk is called at most once per call, with the last surviving pick.
			if (counterIdx != -1) {
				btl_tuigeki_chk (app, counterIdx);
			}
			// Sets the party pose. A living member whose current animation is the motion_chg_chk
			// one switches to animations 5 and then 6 when it has stat bits 40704 or HP under a
			// fifth of max. A member in animation 6 with neither condition goes back via 7.
			// Example: with max 250 the limit is 50, so HP 49 switches and HP 50 does not.
			j = 0;
			while (j < app.btl_chr_max) {
				if (app.btl_chr_hp_write [j] > 0 && j < app.btl_ply_max && (app.btl_chr_flg [j] & 16777216) == 0) {
					if (cobj_ani_type [0 + app.scr_hensu [269 + j]] == motion_chg_chk (app, j, 0)) {
						if ((app.btl_chr_stat [j] & 40704) != 0 || app.btl_chr_hp [j] < app.btl_chr_hp_max [j] / 5) {
							btl_animation_req (app.scr_hensu [269 + j], 5, 0.05f, 1);
							btl_animation_req (app.scr_hensu [269 + j], 6, 0f, 2);
							obj_ani_end_set (app, motion_chg_chk (app, j, 0), 0 + app.scr_hensu [269 + j], 0);
						}
					}
					if (cobj_ani_type [0 + app.scr_hensu [269 + j]] == 6 && (app.btl_chr_stat [j] & 40704) == 0 && app.btl_chr_hp [j] >= app.btl_chr_hp_max [j] / 5) {
						btl_animation_req (app.scr_hensu [269 + j], 7, 0f, 1);
						btl_animation_req (app.scr_hensu [269 + j], motion_chg_chk (app, j, 0), 0f, 2);
						obj_ani_end_set (app, 6, 0 + app.scr_hensu [269 + j], 0);
					}
				}
				j++;
			}
		}
		if (mode != 1) {
			if (app.btl_pha == 5) {
				// While other_flg bit KEY_DIR_2 is clear, the actor loses flg bit 4 and flg2 bit
				// 512.
				if ((app.other_flg & KEY_DIR_2) == 0) {
					int actor = app.btl_act_que_tbl [0];
					app.btl_chr_flg [actor] &= -5;
					actor = app.btl_act_que_tbl [0];
					app.btl_chr_flg2 [actor] &= -513;
				}
				j = 0;
				while (j < app.btl_chr_max) {
					// -268435459 keeps every bit but 2 and 268435456, and -524289 clears flg2 bit
					// 524288, for every fighter.
					app.btl_chr_flg [j] &= -268435459;
					app.btl_chr_flg2 [j] &= -524289;
					j++;
				}
				app.other_flg &= -257;
				nor_atk_flg_reset (app);
				if (app.bcombo_num_idx >= app.bcombo_num_max || !app.bcombo_ply_flg) {
					app.dam_req_idx_max = 0;
				}
				app.boss_ring_roll_num2 = 1f;
			}
		}
		// Set on every call, whichever branches ran.
		app.ply_stat_draw_flg = 1;
	}
	/// <summary>
	/// Decides whether the burst fires for the current action and returns 1 if so. A finished combo
	/// can end on a bcombo_keizoku_rnd roll, and then skl_stan_chk succeeds without its own roll
	/// (mode 1). While a combo is still short of bcombo_num_max the result is 1 without any check.
	/// </summary>
	int skl_stan_chk_sub (gameSystem.GameLib app)
	{
		int i;
		int result = 0;
		int comboEndFlg = 0;
		// bcombo_keizoku_rnd is spent once the combo reaches its maximum with bcombo_atk_idx under
		// 3, whether the roll ends the combo or not.
		if (app.bcombo_ply_flg && app.bcombo_num_idx == app.bcombo_num_max && app.bcombo_atk_idx < 3) {
			if (srnd (app) % 100 < app.bcombo_keizoku_rnd) {
				app.bcombo_ply_flg = false;
				app.bcombo_num_max = 0;
				app.bcombo_num_idx = 0;
				comboEndFlg = 1;
			}
			app.bcombo_keizoku_rnd = 0;
		}
		if (!app.bcombo_ply_flg) {
			for (i = 0; i < KEY_DIR_SC_UP; i++) {
				app.stan_chk_flg [i] = 0;
			}
			// Skill column 8 values 70 and 167, ev_atk_flg, actor stat bits 3072, actor flg2 bits
			// 1073744128 and skl_death_set_flg all block the check.
			if (skill_data_tbl [app.skillIdxSta] [8] != 70 && skill_data_tbl [app.skillIdxSta] [8] != 167 && !app.ev_atk_flg && (app.btl_chr_stat [ app.btl_act_que_tbl [0]] & 3072) == 0 && (app.btl_chr_flg2 [ app.btl_act_que_tbl [0]] & 1073744128) == 0 && !app.skl_death_set_flg) {
				// The scan resumes after the last entry seen, because stan_chk_dam_idx is advanced
				// to each index visited.
				i = app.stan_chk_dam_idx + 1;
				while (i < app.dam_req_idx_max) {
					// Only living, damaged targets of kinds other than 1 and 10 are checked. Each
					// fighter is checked at most once per call, and checking stops after the first
					// success.
					if (app.req_dam_tbl [i] [0] != -1 && app.btl_chr_hp [ app.req_dam_tbl [i] [0]] > 0 && app.req_dam_tbl [i] [2] != 1 && app.req_dam_tbl [i] [2] != 10 && app.req_dam_tbl_num [i] < 0 && result == 0 && app.stan_chk_flg [ app.req_dam_tbl [i] [0]] == 0) {
						// The damage is passed as a positive number, so -120 becomes 120.
						result = skl_stan_chk (app, app.skillIdxSta, app.req_dam_tbl [i] [0], app.req_dam_tbl_num [i] * -1, comboEndFlg);
						if (result != 0) {
							app.btl_chr_skill_tag [ app.btl_act_que_tbl [0]] = (sbyte)app.req_dam_tbl [i] [0];
						}
						app.stan_chk_flg [ app.req_dam_tbl [i] [0]] = 1;
					}
					app.stan_chk_dam_idx = (short)i;
					i++;
				}
			}
		} else if (app.bcombo_num_idx != app.bcombo_num_max) {
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Rolls the burst and sets the next combo length in bcombo_num_max. This needs btl_com_dat 9
	/// or 2 or mode 1, a party actor facing a target on the other side, and a skill whose column 2
	/// is neither 10 nor 11. On any other input it returns 0 and changes nothing.
	/// </summary>
	int skl_stan_chk (gameSystem.GameLib app, int skl, int tag_idx, int dam, int mode)
	{
		int result = 0;
		if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode == 1) {
			if (chr_grp_chk (app, app.btl_act_que_tbl [0], tag_idx) == 0 && skill_data_tbl [app.skillIdxSta] [2] != 11 && skill_data_tbl [app.skillIdxSta] [2] != 10 && app.btl_act_que_tbl [0] < app.btl_ply_max) {
				if (app.btl_act_que_tbl [0] < app.btl_ply_max && tag_idx >= app.btl_ply_max || app.btl_act_que_tbl [0] >= app.btl_ply_max && tag_idx < app.btl_ply_max) {
					int[] bcombo_stop_rnd_tbl_ = new int[]{30,45,60,75,100};
					// Example: aura level 2 gives 30, and a skill with column 9 equal to 211 and
					// column 11 equal to 15 raises it to 45. A roll of srnd % 100 below 45
					// succeeds.
					int rnd = wep_aura_fever_rnd_tbl [ app.btl_keep_aura];
					if (skill_data_tbl [app.skillIdxSta] [9] == 211) {
						rnd += skill_data_tbl [app.skillIdxSta] [11];
					}
					if (app.btl_act_que_tbl [0] < app.btl_ply_max) {
						int wepRnd = get_wep_param_chk (app, get_chr_wep_param_no (app, app.scr_hensu [269 + app.btl_act_que_tbl [0]], app.btl_chr_now_wep_idx [ app.btl_act_que_tbl [0]]), KEY_DIR_ANA_ALL);
						if (wepRnd != 0) {
							rnd += wepRnd;
						}
					}
					// A total of 0 is raised to 1.
					if (rnd == 0) {
						rnd = 1;
					}
					// Against a party member with fewer than 4 members present the chance is 0, so
					// only mode 1 succeeds.
					if (tag_idx < app.btl_ply_max && player_num_get (app) < 4) {
						rnd = 0;
					}
					int stopRnd;
					int i;
					if (srnd (app) % 100 < rnd || mode == 1) {
						result = 1;
					}
					// This second roll is drawn whether or not the burst fired, so both outcomes
					// use srnd the same number of times. The combo length is set even when the
					// burst fails.
					stopRnd = srnd (app) % 100;
					// The thresholds are cumulative. A roll below 30 gives length 2, 30 to 44
					// gives 3, 45 to 59 gives 4, 60 to 74 gives 5 and 75 to 99 gives 6.
					for (i = 0; i < 5; i++) {
						if (stopRnd < bcombo_stop_rnd_tbl_ [i]) {
							break;
						}
					}
					app.bcombo_num_max = (sbyte)(i + 2);
					// Equipment 269 on the actor forces the longest combo, and a party target
					// forces a length of 1 over both.
					if (chr_soubi_chk (app, app.btl_act_que_tbl [0], 269) != 0) {
						app.bcombo_num_max = 6;
					}
					if (tag_idx < app.btl_ply_max) {
						app.bcombo_num_max = 1;
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Returns 1 when both indexes are on the same side (both below btl_ply_max or both at or above
	/// it), otherwise 0.
	/// </summary>
	int chr_grp_chk (gameSystem.GameLib app, int idx, int idx2)
	{
		int result = 0;
		if (idx < app.btl_ply_max && idx2 < app.btl_ply_max || idx >= app.btl_ply_max && idx2 >= app.btl_ply_max) {
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Clears the status bits in flg through btl_stat_flg_set. Each listed status bit also zeroes
	/// its own counter slot, and some bits zero one of the added agility, strength, defence or mind
	/// values.
	/// </summary>
	void btl_statu_reset (gameSystem.GameLib app, int idx, int flg)
	{
		btl_stat_flg_set (app, idx, flg, 1);
		if ((flg & SYS_KEY_BUTTON_OFF) != 0) {
			stat_counter_set (app, idx, 1, 0, 0);
		}
		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0) {
			stat_counter_set (app, idx, 2, 0, 0);
		}
		if ((flg & 2048) != 0) {
			stat_counter_set (app, idx, 4, 0, 0);
		}
		if ((flg & 4096) != 0) {
			stat_counter_set (app, idx, 6, 0, 0);
		}
		if ((flg & 8192) != 0) {
			stat_counter_set (app, idx, KEY_DIR_18, 0, 0);
		}
		if ((flg & 32768) != 0) {
			stat_counter_set (app, idx, 5, 0, 0);
		}
		if ((flg & KEY_DIR_3) != 0) {
			app.btl_chr_add_agl [idx] = 0;
		}
		if ((flg & KEY_DIR_20) != 0) {
			app.btl_chr_add_str [idx] = 0;
		}
		if ((flg & 68) != 0) {
			app.btl_chr_add_def [idx] = 0;
		}
		if ((flg & 136) != 0) {
			app.btl_chr_add_mnd [idx] = 0;
		}
	}
	/// <summary>
	/// Starts a counter attack by fighter idx if it qualifies and returns at once. Otherwise, when
	/// idx is down, the acting fighter may be sent at a new target after a roll against
	/// datk_rand_get.
	/// </summary>
	void btl_tuigeki_chk (gameSystem.GameLib app, int idx)
	{
		int i = 0;
		int num2;
		int wepRnd;
		bool counterFlg = false;
		if (idx < app.btl_ply_max) {
			// A party fighter's weapon parameter KEY_DIR_15 is a percent chance of allowing a
			// counter even without the status and flag bits checked below.
			wepRnd = get_wep_param_chk (app, get_chr_wep_param_no (app, app.scr_hensu [269 + idx], app.btl_chr_now_wep_idx [idx]), KEY_DIR_15);
			if (wepRnd != 0 && srnd (app) % 100 < wepRnd) {
				counterFlg = true;
			}
		}
		if (app.btl_chr_hp [idx] > 0 && (app.other_flg & KEY_DIR_2) == 0) {
			if ((app.btl_chr_flg [idx] & 2048) != 0 || counterFlg || (app.btl_chr_stat [idx] & 65536) != 0 || (app.btl_chr_flg [idx] & 1048576) != 0 || (app.btl_chr_flg3 [idx] & SYS_KEY_BUTTON_ON) != 0) {
				// Setting other_flg bit 8 below blocks any further counter, because this check and
				// the pick in btl_act_end both need that bit clear.
				if ((app.other_flg & 8) == 0 && app.btl_chr_vector [idx] == 0 && (app.btl_chr_stat [idx] & 3328) == 0) {
					string ply_msg;
					string emy_msg;
					app.skl_combo_num = 0;
					app.skl_combo_draw_num = 0;
					app.skl_combo_draw_num_sub = 0;
					app.btl_pha = 4;
					app.other_flg |= 8;
					app.keep_Target = app.Attack_Target;
					app.btl_act_chr_idx = app.Attack_Target;
					app.btl_com_dat = 1;
					app.moji_time = 6;
					// The range check picks the hit set: all enemies zen_tag_chk accepts, the
					// actor's column, the actor's btl_chr_pos, or only the current actor. Each hit
					// result is stored in nor_atk_hit_flg.
					if (atk_hani_chg_soubi_chk (app, idx, 1) != 0) {
						num2 = app.btl_ply_max;
						while (num2 < app.btl_chr_max) {
							app.nor_atk_hit_flg [num2] = false;
							if (zen_tag_chk (app, num2) != 0) {
								atk_hit_chk (app, idx, num2, 1);
								app.nor_atk_hit_flg [num2] = app.attack_hit_flg;
							}
							num2++;
						}
					} else if (atk_hani_chg_soubi_chk (app, idx, 0) != 0) {
						num2 = app.btl_ply_max;
						while (num2 < app.btl_chr_max) {
							app.nor_atk_hit_flg [num2] = false;
							// Areas are compared by (area - 4) % 3, so areas 4 and 7 share column
							// 0 while area 5 is in column 1.
							if ((app.btl_chr_area [ app.btl_act_que_tbl [0]] - 4) % 3 == (app.btl_chr_area [num2] - 4) % 3 && zen_tag_chk (app, num2) != 0) {
								atk_hit_chk (app, idx, num2, 1);
								app.nor_atk_hit_flg [num2] = app.attack_hit_flg;
							}
							num2++;
						}
					} else if (atk_hani_chg_soubi_chk (app, idx, 2) != 0) {
						num2 = app.btl_ply_max;
						while (num2 < app.btl_chr_max) {
							app.nor_atk_hit_flg [num2] = false;
							if (app.btl_chr_pos [num2] == app.btl_chr_pos [ app.btl_act_que_tbl [0]] && zen_tag_chk (app, num2) != 0) {
								atk_hit_chk (app, idx, num2, 1);
								app.nor_atk_hit_flg [num2] = app.attack_hit_flg;
							}
							num2++;
						}
					} else {
						int actor = app.btl_act_que_tbl [0];
						atk_hit_chk (app, idx, app.btl_act_que_tbl [0], 1);
						app.nor_atk_hit_flg [actor] = app.attack_hit_flg;
					}
					app.btlaniTime = 8;
					app.startbtlaniTime = 8;
					app.atk_btl_wait = 10;
					// Auto battle shortens the counter: animation time 4 instead of 8 and no
					// attack wait.
					if (app.btl_auto_flg) {
						app.startbtlaniTime = 8;
						app.btlaniTime = 4;
						app.atk_btl_wait = 0;
					}
					if (idx < app.btl_ply_max) {
						num2 = idx;
						app.btl_chr_flg [num2] |= 2;
						app.btl_effect = KEY_DIR_SC_DN;
						if (atk_hani_chg_soubi_chk (app, idx, -1) != 0) {
							num2 = app.btl_ply_max;
							while (num2 < app.btl_chr_max) {
								if (app.nor_atk_hit_flg [num2]) {
									app.battle_efe_idx = (short)btl_nor_atk_efe_set (app, idx, num2 + 1, 0);
								}
								num2++;
							}
						} else {
							app.battle_efe_idx = (short)btl_nor_atk_efe_set (app, idx, app.btl_act_que_tbl [0] + 1, 0);
						}
						app.btl_keep_sp = app.btl_chr_sp_write [idx];
						if (japan) {
							ply_msg = string.Format ("{0}の", get_chr_name (app, app.scr_hensu [269 + idx]));
							btl_msg_log_set (app, ply_msg, "カウンター！", KEY_DIR_6);
						} else {
							ply_msg = string.Format ("{0}: ", get_chr_name (app, app.scr_hensu [269 + idx]));
							btl_msg_log_set (app, ply_msg, "Counter!", KEY_DIR_6);
						}
						num2 = app.scr_hensu [269 + idx];
						// The voice is start + srnd % count, taken from the member's pair in
						// btl_voi_start_tbl row 1. For example start 10 and count 3 picks 10, 11
						// or 12 before KEY_DIR_MAX is added.
						voice_req (KEY_DIR_MAX + btl_voi_start_tbl [1, chr_voi_idx_get (app, num2) * 2] + srnd (app) % btl_voi_start_tbl [1, chr_voi_idx_get (app, num2) * 2 + 1]);
						app.act_chr_idx = (short)idx;
						app.non_pos_reset_flg = false;
					} else {
						app.btl_effect = KEY_DIR_6;
						int idx2 = app.btl_act_que_tbl [0];
						// -3 clears flg bit 2 on the fighter who acted and is now being countered.
						app.btl_chr_flg [idx2] &= -3;
						app.btlemyTime = 4;
						if (app.btl_auto_flg) {
							app.btlemyTime = 2;
						}
						num2 = app.btl_act_que_tbl [0] + 1;
						app.battle_efe_idx = (short)btl_nor_atk_efe_set (app, idx, num2, 0);
						if (japan) {
							emy_msg = string.Format ("{0}の", emy_name_get (app, idx));
							btl_msg_log_set (app, emy_msg, "カウンター！", KEY_DIR_6);
						} else {
							emy_msg = string.Format ("{0}: ", emy_name_get (app, idx));
							btl_msg_log_set (app, emy_msg, "Counter!", KEY_DIR_6);
						}
						num2 = app.btl_emy_no [idx - app.btl_ply_max];
						app.btl_voi_boss_idx = (sbyte)boss_voi_tbl_idx_get (num2);
						if (app.btl_voi_boss_idx != -1) {
							num2 = app.btl_voi_boss_idx;
							// A zero count is skipped because srnd % 0 would throw
							// DivideByZeroException.
							if (btl_voi_start_tbl [1, num2 * 2 + 1] != 0) {
								voice_req (KEY_DIR_MAX + btl_voi_start_tbl [1, num2 * 2] + srnd (app) % btl_voi_start_tbl [1, num2 * 2 + 1]);
							}
						}
						app.act_chr_idx = (short)idx;
					}
					nor_atk_act_set (app, idx, 0);
					// Returning here skips the follow-up branch, so one call never does both.
					app.btl_counter_use_idx = (short)idx;
					return;
				}
			}
		}
		if (app.btl_chr_hp [idx] <= 0 || (app.btl_chr_flg [idx] & 131072) != 0) {
			if ((app.other_flg & KEY_DIR_SHARP) == 0 && srnd (app) % 100 < datk_rand_get (app, app.btl_act_que_tbl [0])) {
				// There must be at least one other living fighter to go after (a living count
				// that, when kibako_open_flg is set, is one less).
				i = living_chr_get (app, 1);
				if (app.kibako_open_flg) {
					i--;
				}
				if (i != 0) {
					btl_chr_alpha_req_set (app, idx, 0, 10, 0);
					num2 = 0;
					while (num2 < app.btl_chr_max) {
						// Per-fighter damage, overkill and chain records are zeroed before
						// btl_attack_dat_set prepares the new attack.
						app.dam_keep_tbl [num2] = 0;
						app.over_kill_num [num2] = 0;
						app.renkei_atk_chr_idx [num2] = 0;
						app.btl_chr_flg2 [num2] &= -524289;
						num2++;
					}
					btl_attack_dat_set (app);
					app.other_flg |= KEY_DIR_18;
					app.other_flg &= -9;
					app.atk_tuigeki_flg = false;
					// keep_Target, when set, replaces idx as the fighter checked next and is then
					// consumed (set back to -1).
					if (app.keep_Target != -1) {
						idx = app.keep_Target;
					}
					app.damage_wait = 0;
					app.atk_btl_wait = 5;
					app.keep_Target = -1;
					// If that fighter is also down, fast_tag_set moves the target to the first
					// fighter zen_tag_chk accepts on its side. selUse is a slot within the side,
					// hence the btl_ply_max offset for enemies.
					if (app.btl_chr_hp [idx] <= 0 || (app.btl_chr_flg [idx] & 131072) != 0) {
						if (idx < app.btl_ply_max) {
							fast_tag_set (app, 0);
							app.Attack_Target = (short)app.selUse;
						} else {
							fast_tag_set (app, 1);
							app.Attack_Target = (short)(app.selUse + app.btl_ply_max);
						}
					}
					btl_obj_animation_req_clear (app, 0 + app.scr_hensu [269 + app.btl_act_que_tbl [0]]);
					chr_btl_animation_all_stop (app, app.scr_hensu [269 + app.btl_act_que_tbl [0]], -1);
					num2 = app.btl_act_que_tbl [0];
					app.btl_chr_flg [num2] |= 2;
					app.Attack_Target = (short)nor_atk_tag_set (app, app.btl_act_que_tbl [0], app.Attack_Target);
					nor_atk_act_set (app, app.btl_act_que_tbl [0], 0);
				}
			}
		}
	}
	/// <summary>
	/// Records idx in the first free slot of btl_tag_set_tbl and returns the fighter actually
	/// recorded. With all 900 slots taken nothing is recorded and idx comes back unchanged.
	/// </summary>
	short btl_target_set (gameSystem.GameLib app, int idx)
	{
		if (idx >= app.btl_ply_max && app.btl_act_que_tbl [0] < app.btl_ply_max) {
			app.emy_attack_flg = true;
		}
		int i = 0;
		while (i < 900) {
			if (app.btl_tag_set_tbl [i] != -1) {
				i++;
				continue;
			}
			if (app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_8) {
				// Outside phases 6, 7 and KEY_DIR_8, a reflecting target is replaced by the actor.
				// The original target gets btl_ref_draw_time 3 and reflect_cnt grows by 5.
				if (idx != app.btl_act_que_tbl [0] && reflect_chk (app, idx) != 0) {
					app.btl_ref_draw_time [idx] = 3;
					idx = app.btl_act_que_tbl [0];
					app.reflect_cnt += 5;
				}
			}
			app.btl_tag_set_tbl [i] = (short)idx;
			// tag_set_idx_max stays one past the highest slot used.
			if (app.tag_set_idx_max < i + 1) {
				app.tag_set_idx_max = (short)(i + 1);
			}
			// top_tag_idx keeps the target with the lowest (area - 4) % 3. On a tie the earlier
			// one stays, so areas 4 and 8 (columns 0 and 1) leave area 4 on top.
			if (app.top_tag_idx == -1 || (app.btl_chr_area [idx] - 4) % 3 < (app.btl_chr_area [ app.top_tag_idx] - 4) % 3) {
				app.top_tag_idx = (sbyte)idx;
			}
			break;
		}
		return (short)idx;
	}
	/// <summary>
	/// Empties all 900 target slots and the reflect counts. emy_attack_flg is kept only while
	/// btl_pha is 5.
	/// </summary>
	void btl_target_reset (gameSystem.GameLib app)
	{
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		if (app.btl_pha != 5) {
			app.emy_attack_flg = false;
		}
		int i = 0;
		while (i < 900) {
			app.btl_tag_set_tbl [i] = -1;
			i++;
		}
		app.tag_set_idx_max = 0;
		app.top_tag_idx = -1;
	}
	/// <summary>
	/// First target for the current skill: fast_tag_set_sub with the skill's range (column 3),
	/// searching from the side's first slot. side 0 is the party, 1 the enemies.
	/// </summary>
	void fast_tag_set (gameSystem.GameLib app, int side)
	{
		fast_tag_set_sub (app, side, 0, skill_data_tbl [app.skillIdxSta] [3]);
	}
	/// <summary>
	/// Puts the target cursor on the first fighter of the side (0 party, 1 enemies) that
	/// zen_tag_chk accepts, searching from slot srt of the side and wrapping round; if none is
	/// accepted the cursor stays on srt. selUse takes the slot within the side, and
	/// btl_tag_set_tbl is refilled by skl_target_set from that fighter with range tag, so every
	/// fighter the range covers is marked. Moving the cursor to slot n is the same call with n.
	/// </summary>
	void fast_tag_set_sub (gameSystem.GameLib app, int side, int srt, int tag)
	{
		int i;
		int top = 0;
		int side_cnt = app.btl_ply_max;
		int idx = srt;
		if (side != 0) {
			top = app.btl_ply_max;
			side_cnt = app.btl_chr_max - app.btl_ply_max;
		}
		// The search visits slots starting at srt and wraps round by side size. With 4 enemies and
		// srt 2 the order is 2, 3, 0, 1.
		for (i = 0; i < side_cnt; i++) {
			if (zen_tag_chk (app, top + (srt + i) % side_cnt) != 0) {
				idx = (srt + i) % side_cnt;
				break;
			}
		}
		app.selUse = idx;
		btl_target_reset (app);
		skl_target_set (app, top + idx, tag);
	}
}
