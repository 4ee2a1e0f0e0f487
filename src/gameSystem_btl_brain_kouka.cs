public partial class gameSystem {
    /// <summary>
    /// Parallel to sup_skill_tbl. For each entry, picks which per-character word
    /// skill_all_up_kouka_tag_chk tests: 0 is btl_chr_flg, 1 is btl_chr_flg2, 2 is btl_chr_stat,
    /// and any other value is btl_chr_flg3.
    /// </summary>
    public int[] chk_flg_tbl;
    // Which of the three thinking rows of its tactics each of the eight characters takes.
    public int[] chr_brain_idx_tbl = { 0, 0, 0, 0, 0, 0, 0, 0 };
    /// <summary>
    /// Parallel to sup_skill_tbl. Holds the param_chr_sort_set mode used to order the party before
    /// that entry's target search.
    /// </summary>
    public int[] sort_mode_tbl;
    /// <summary>
    /// Bit masks chosen by a skill effect value of 4 to 7 (value minus 4), so only its first four
    /// entries are read; sta_dowm_tim_flg_tbl at the same index gives the stat counter slot, or -1
    /// for none.
    /// </summary>
    public int[] sta_dowm_flg_tbl;
    public int[] sta_dowm_tim_flg_tbl;
    /// <summary>
    /// Same role as sta_dowm_flg_tbl for effect values from 8 up to KEY_DIR_1, indexed by value
    /// minus 8, with sta_ijyou_tim_flg_tbl as the matching counter slot.
    /// </summary>
    public int[] sta_ijyou_flg_tbl;
    public int[] sta_ijyou_tim_flg_tbl;
    /// <summary>
    /// Parallel to sup_skill_tbl. A target qualifies only when all of these bits are clear in the
    /// word chk_flg_tbl selects.
    /// </summary>
    public int[] sup_chk_para_tbl;
    /// <summary>
    /// Ids looked up in the owned list, tried in array order, so earlier entries take priority.
    /// </summary>
    public int[] sup_skill_tbl;
    // The thinking rows of tactics 0 to 2 (the new game's 2), three each (chr_brain_idx_tbl): seven
    // pairs of chance and action (0 attack, 1 attack skill, 2 healing skill, 5 item) tried in order.
    public sbyte[,] job_brain_tbl_sub = {
	{ 20, 1, 20, 2, 10, 5, 100, 0, 0, 0, 0, 0, 0, 0 }, { 20, 1, 20, 2, 10, 5, 100, 0, 0, 0, 0, 0, 0, 0 }, { 20, 1, 20, 2, 10, 5, 100, 0, 0, 0, 0, 0, 0, 0 },
	{ 20, 1, 20, 2, 10, 5, 100, 0, 0, 0, 0, 0, 0, 0 }, { 20, 1, 20, 2, 10, 5, 100, 0, 0, 0, 0, 0, 0, 0 }, { 20, 1, 20, 2, 10, 5, 100, 0, 0, 0, 0, 0, 0, 0 },
	{ 20, 1, 20, 2, 10, 5, 100, 0, 0, 0, 0, 0, 0, 0 }, { 20, 1, 20, 2, 10, 5, 100, 0, 0, 0, 0, 0, 0, 0 }, { 20, 1, 20, 2, 10, 5, 100, 0, 0, 0, 0, 0, 0, 0 } };
    /// <summary>
    /// Returns the first living party member who still lacks the entry's bits, for the first owned
    /// entry that finds one, or -1. On success the owned-list index is left in app.itemIdx for the
    /// caller.
    /// </summary>
    int skill_all_up_kouka_tag_chk(gameSystem.GameLib app, int mode){
	int i;
	int j;
	int ret = -1;
	for (int s = 0, slen = sup_skill_tbl.Length; s < slen; s++) {
	    j = have_item_list_idx_get(app, sup_skill_tbl[s], 0);
	    if (j != -1) {
		// Reorders app.sort_chr_tbl, so the scan below walks party members in that sort order
		// rather than by index.
		param_chr_sort_set(app, sort_mode_tbl[s]);
		for (i = 0; i < app.btl_ply_max; i++) {
		    if (app.btl_chr_hp[app.sort_chr_tbl[i]] > 0) {
			if (chk_flg_tbl[s] == 0) {
			    if ((app.btl_chr_flg[app.sort_chr_tbl[i]] & sup_chk_para_tbl[s]) == 0) {
				ret = app.sort_chr_tbl[i];
				break;
			    }
			} else if (chk_flg_tbl[s] == 1) {
			    if ((app.btl_chr_flg2[app.sort_chr_tbl[i]] & sup_chk_para_tbl[s]) == 0) {
				ret = app.sort_chr_tbl[i];
				break;
			    }
			} else if (chk_flg_tbl[s] == 2) {
			    if ((app.btl_chr_stat[app.sort_chr_tbl[i]] & sup_chk_para_tbl[s]) == 0) {
				ret = app.sort_chr_tbl[i];
				break;
			    }
			} else {
			    if ((app.btl_chr_flg3[app.sort_chr_tbl[i]] & sup_chk_para_tbl[s]) == 0) {
				ret = app.sort_chr_tbl[i];
				break;
			    }
			}
		    }
		}
		// An owned entry whose bits every living member already has does not stop the search, and
		// the next entry is tried.
		if (ret != -1) {
		    app.itemIdx = j;
		    break;
		}
	    }
	}
	
	return ret;
    }
    /// <summary>
    /// Returns 1 when the skill's status effects would change nothing for their targets, and 0
    /// otherwise. When a better enemy exists, it retargets app.Attack_Target and returns 0.
    /// </summary>
    int skill_kouka_tag_chk(gameSystem.GameLib app, int skl_idx, int tag, int chr_idx){
	int ret = 0;
	int nTag = tag;
	// From this value of column 3 upward the skill hits all enemies, so the check covers the whole
	// enemy side instead of one target.
	if (skill_data_tbl[skl_idx][3] >= KEY_DIR_SC_UP) {
	    nTag = -1;
	}
	// Columns 8 and 9 hold the skill's two effect slots. The loop ends at the first slot that
	// leaves ret at 0, and a slot outside both ranges also leaves it at 0.
	for (int i = 0; i < 2; i++) {
	    int j = 8+i;
	    if (skill_data_tbl[skl_idx][j] >= 4 && skill_data_tbl[skl_idx][j] <= 7) {
		// A result of 0 means the target already carries this state, so the effect would be wasted
		// there.
		if (stat_ijyou_chr_num_chk(app, sta_dowm_flg_tbl[skill_data_tbl[skl_idx][j] - 4], 0, sta_dowm_tim_flg_tbl[skill_data_tbl[skl_idx][j] - 4], nTag, chr_idx) == 0) {
		    ret=1;
		    // For a single-target skill, tag -2 asks for the first living enemy that could still
		    // take the state, and that enemy becomes the new target.
		    if (nTag != -1) {
			int tmp = stat_ijyou_chr_num_chk(app, sta_dowm_flg_tbl[skill_data_tbl[skl_idx][j] - 4], 0, sta_dowm_tim_flg_tbl[skill_data_tbl[skl_idx][j] - 4], -2, chr_idx);
			if (tmp != -1) {
			    app.Attack_Target = (short)tmp;
			    ret = 0;
			}
		    }
		}
	    } else if (skill_data_tbl[skl_idx][j] >= 8 && skill_data_tbl[skl_idx][j] <= KEY_DIR_1) {
		if (stat_ijyou_chr_num_chk(app, sta_ijyou_flg_tbl[skill_data_tbl[skl_idx][j] - 8], 0, sta_ijyou_tim_flg_tbl[skill_data_tbl[skl_idx][j] - 8], nTag, chr_idx) == 0) {
		    ret=1;
		    if (nTag != -1) {
			int tmp = stat_ijyou_chr_num_chk(app, sta_ijyou_flg_tbl[skill_data_tbl[skl_idx][j] - 8], 0, sta_ijyou_tim_flg_tbl[skill_data_tbl[skl_idx][j] - 8], -2, chr_idx);
			if (tmp != -1) {
			    app.Attack_Target = (short)tmp;
			    ret = 0;
			}
		    }
		}
	    }
	    if (ret == 0) {
		break;
	    }
	}
	return ret;
    }
    /// <summary>
    /// With tag -1 it counts enemies (indices btl_ply_max to btl_chr_max) that can take the state
    /// and returns 1 or 0. With tag -2 it returns the first such enemy's index, or -1. With tag 0
    /// or more it tests only that character.
    /// </summary>
    int stat_ijyou_chr_num_chk(gameSystem.GameLib app, int stat, int mode, int con_flg, int tag, int chr_idx){
	int i;
	int nNum = 0;
	int nStat;
	// mode 0 tests btl_chr_stat, and any other mode tests btl_chr_flg2.
	if (tag <= -1) {
	    for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
		if (app.btl_chr_hp[i] > 0) {
		    nStat = app.btl_chr_flg2[i];
		    if (mode == 0) {
			nStat = app.btl_chr_stat[i];
		    }
		    if ((nStat & stat) == 0) {
			if (tag == -2) {
			    return i;
			}
			nNum++;
		    } else if (con_flg != -1) {
			if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6) {
			    if (app.btl_chr_stat_counter[i][con_flg] > 0) {
				if (tag == -2) {
				    return i;
				}
				nNum++;
			    }
			}
		    }
		}
	    }
	    // For those two values a single qualifying enemy is enough. Otherwise every one of the
	    // btl_mst_max enemies must qualify; for example, 2 of 3 gives 0.
	    if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6) {
		if (nNum > 0) {
		    return 1;
		}
	    } else if (nNum == app.btl_mst_max) {
		return 1;
	    }
	} else {
	    nStat = app.btl_chr_flg2[tag];
	    if (mode == 0) {
		nStat = app.btl_chr_stat[tag];
	    }
	    if ((nStat & stat) == 0) {
		return 1;
	    }
	    if (con_flg != -1) {
		if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6) {
		    if (app.btl_chr_stat_counter[tag][con_flg] > 0) {
			return 1;
		    }
		}
	    }
	}
	// Reached only when nothing qualified, so a -2 search reports no index instead of a count
	// result.
	if (tag == -2) {
	    return -1;
	}
	return 0;
    }
    int support_item_tag_set(gameSystem.GameLib app){
	int ret = -1;
	return ret;
    }
    /// <summary>
    /// Returns the first living party member the item can help, or -1. Bits 4096, 8192, 16384 and
    /// 32768 of the item's flag word match a clear btl_chr_stat bit 2, 4, 1 and 8 respectively.
    /// </summary>
    int item_kouka_chr_chk(gameSystem.GameLib app, int i_idx){
	int i;
	int ret = -1;
	// The sort mode comes from the first bit that is set, checked from 8192 upward, so an item
	// with only 4096 uses mode 0 (strength).
	int nFlg = item_effect_no_tbl[i_idx][2];
	int nMode = 0;
	if ((nFlg & 8192) != 0) {
	    nMode = 1;
	} else if ((nFlg & 16384) != 0) {
	    nMode = 2;
	} else if ((nFlg & 32768) != 0) {
	    nMode = 3;
	}
	param_chr_sort_set(app, nMode);
	for (i = 0; i < app.btl_ply_max; i++) {
	    if (app.btl_chr_hp[app.sort_chr_tbl[i]] > 0) {
		if ((nFlg & 4096) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[i]] & 2) == 0) {
		    ret = app.sort_chr_tbl[i];
		    break;
		} else if ((nFlg & 8192) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[i]] & 4) == 0) {
		    ret = app.sort_chr_tbl[i];
		    break;
		} else if ((nFlg & 16384) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[i]] & 1) == 0) {
		    ret = app.sort_chr_tbl[i];
		    break;
		} else if ((nFlg & 32768) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[i]] & 8) == 0) {
		    ret = app.sort_chr_tbl[i];
		    break;
		}
	    }
	}
	return ret;
    }
    /// <summary>
    /// Insertion-sorts party indices into app.sort_chr_tbl. Mode 0 sorts by btl_chr_str descending;
    /// modes 1, 2 and 3 sort by def, agl and mdef ascending. For any other mode only entry 0 is
    /// written.
    /// </summary>
    void param_chr_sort_set(gameSystem.GameLib app, int mode){
	app.sort_chr_tbl[0] = 0;
	if (mode == 0) {
	    for (int i = 1; i < app.btl_ply_max; i++) {
		int m;
		for (m = i - 1; m >= 0; m--) {
		    // The strict comparison stops on equal values, so ties keep the lower index first. For
		    // example, strengths 5, 9, 5 give the order 1, 0, 2.
		    if (app.btl_chr_str[app.sort_chr_tbl[m]] < app.btl_chr_str[i]) {
			app.sort_chr_tbl[m + 1] = app.sort_chr_tbl[m];
		    } else {
			break;
		    }
		}
		// Each pass inserts index i itself, reading its value straight from the stat array; the
		// sort builds a permutation and never moves stat values.
		app.sort_chr_tbl[m + 1] = (sbyte)i;
	    }
	} else if (mode == 1) {
	    for (int i2 = 1; i2 < app.btl_ply_max; i2++) {
		int m2;
		for (m2 = i2 - 1; m2 >= 0; m2--) {
		    if (app.btl_chr_def[app.sort_chr_tbl[m2]] > app.btl_chr_def[i2]) {
			app.sort_chr_tbl[m2 + 1] = app.sort_chr_tbl[m2];
		    } else {
			break;
		    }
		}
		app.sort_chr_tbl[m2 + 1] = (sbyte)i2;
	    }
	} else if (mode == 2) {
	    for (int i3 = 1; i3 < app.btl_ply_max; i3++) {
		int m3;
		for (m3 = i3 - 1; m3 >= 0; m3--) {
		    if (app.btl_chr_agl[app.sort_chr_tbl[m3]] > app.btl_chr_agl[i3]) {
			app.sort_chr_tbl[m3 + 1] = app.sort_chr_tbl[m3];
		    } else {
			break;
		    }
		}
		app.sort_chr_tbl[m3 + 1] = (sbyte)i3;
	    }
	} else if (mode == 3) {
	    for (int i4 = 1; i4 < app.btl_ply_max; i4++) {
		int m4;
		for (m4 = i4 - 1; m4 >= 0; m4--) {
		    if (app.btl_chr_mdef[app.sort_chr_tbl[m4]] > app.btl_chr_mdef[i4]) {
			app.sort_chr_tbl[m4 + 1] = app.sort_chr_tbl[m4];
		    } else {
			break;
		    }
		}
		app.sort_chr_tbl[m4 + 1] = (sbyte)i4;
	    }
	}
    }
    /// <summary>
    /// Fills app.job_brain_tbl for the six slots. Each slot's value picks the row, and the value
    /// that row maps to picks the tactics group. Slots holding a negative value keep their old row.
    /// </summary>
    void btl_brain_set(gameSystem.GameLib app){
	for (int i = 0; i < 6; i++) {
	    int job = app.scr_hensu[269 + i];
	    if (job >= 0) {
		int soldier = app.scr_hensu[1013 + job];
		// Slots 4 and 5 fall back to group 1 for these group values.
		if (i >= 4 && (soldier == 2 || soldier == 4 || soldier == 8 || soldier == 10 || soldier == 5)) {
		    soldier = 1;
		}
		// Three rows per group. For example, group 1 with a character index of 2 gives row 5.
		int job_soldier = (soldier * 3) + chr_brain_idx_tbl[job];
		for (int k = 0; k < 14; k++) {
		    app.job_brain_tbl[job,k] = job_brain_tbl_sub[job_soldier,k];
		}
	    }
	}
    }
    /// <summary>
    /// Same row formula as btl_brain_set, but with the group given directly. For example, no 1 with
    /// index 0 copies row 3 into character chr's row.
    /// </summary>
    void btl_brain_chg(gameSystem.GameLib app, int chr, int no){
	int i = (no * 3) + chr_brain_idx_tbl[chr];
	for (int j = 0; j < 14; j++) {
	    app.job_brain_tbl[chr,j] = job_brain_tbl_sub[i,j];
	}
    }
    int drain_heal_efe_get(int skl_idx){
	return 43;
    }
    /// <summary>
    /// Draws the drain or heal result of the skill in app.skillIdxSta over the actor's own side,
    /// spreading the effect and damage popups over time, then resets the animation timer and damage
    /// point. idx is used only as the target position for the actor-only effects.
    /// </summary>
    void stat_chg_draw(gameSystem.GameLib app, int idx, int damage, int dm_wait){
	int damage_tmp;
	int ref_cnt = 0;
	int living_num = 0;
	bool aud = false;
	// The sign is flipped here, so the split amounts below are computed from the negated input.
	int nDamage = damage * -1;
	int nActor = app.btl_act_que_tbl[0];
	app.btl_pha = 32;
	tag_req_wait_reset(app);
	// All drawing below happens only for skills whose column 8 equals KEY_DIR_10; otherwise only
	// the phase, wait reset and final resets take effect.
	if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10) {
	    app.Attack_Target = (short)nActor;
	    // From 4 upward, column 11 spreads the amount across the actor's side: the party when the
	    // actor index is below btl_ply_max, otherwise the enemies.
	    if (skill_data_tbl[app.skillIdxSta][11] >= 4) {
		int loopStart = 0;
		int loopEnd = app.btl_ply_max;
		living_num = living_chr_get(app, 0);
		if (nActor >= app.btl_ply_max) {
		    loopStart = app.btl_ply_max;
		    loopEnd = app.btl_chr_max;
		    living_num = living_chr_get(app, 1);
		}
		int dm_wait_tmp = dm_wait;
		for (int m = loopStart; m < loopEnd; m++) {
		    int idxTmp = m;
		    // A reflecting member in this command type sends its share back to the actor. Each
		    // reflection adds a growing extra delay (10, then 20 more, and so on), on top of the 5
		    // added per member.
		    if (reflect_chk(app, idxTmp) != 0 && m != nActor && app.btl_com_dat == 2) {
			app.btl_ref_draw_time[idxTmp] = 6;
			idxTmp = nActor;
			ref_cnt += 10;
			dm_wait_tmp += ref_cnt;
		    }
		    if (app.btl_chr_hp[idxTmp] > 0 && (app.btl_chr_flg[idxTmp] & 524288) == 0) {
			// Effects draw only outside auto battle and with the save option at KEY_DIR_8 set to
			// 1. The first effect starts with a zero request wait, and later ones store their
			// delay in btl_req_wait_time.
			if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
			    if (skill_data_tbl[app.skillIdxSta][11] != 8 || (skill_data_tbl[app.skillIdxSta][11] == 8 && (app.btl_act_que_tbl[0] == idxTmp || app.brave_target_idx[app.btl_act_que_tbl[0]] == idxTmp))) {
				efe_pos_set(app, idxTmp, 2);
				if (!aud) {
				    app.btl_req_wait_time[idxTmp] = 0;
				    app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idxTmp + 1, dm_wait_tmp + 23, btl_efe_size_get(app, idxTmp), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, idxTmp));
				    aud = true;
				} else {
				    app.btl_req_wait_time[idxTmp] = (sbyte)dm_wait_tmp;
				    app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idxTmp + 1, 23 + app.btl_req_wait_time[idxTmp], btl_efe_size_get(app, idxTmp), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, idxTmp));
				}
			    }
			}
			// Members failing this check still get a zero-amount popup, which keeps the timing of
			// the sequence.
			if (ace_shade_chk(app, idxTmp) == 0 && nDamage != 0 && (app.btl_chr_flg[idxTmp] & 16777216) == 0) {
			    // Mode 8 touches only the actor and the actor's brave target, each getting half
			    // the amount, at least 1.
			    if (skill_data_tbl[app.skillIdxSta][11] == 8) {
				if (app.btl_act_que_tbl[0] == idxTmp || app.brave_target_idx[app.btl_act_que_tbl[0]] == idxTmp) {
				    damage_tmp = nDamage / 2;
				    if (damage_tmp <= 0) {
					damage_tmp = 1;
				    }
				    dam_draw_req(app, idxTmp, damage_tmp, 0, KEY_DIR_6, dm_wait_tmp + 24);
				}
			    } else if (skill_data_tbl[app.skillIdxSta][11] == 7) {
				dam_draw_req(app, idxTmp, skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN], KEY_DIR_13, KEY_DIR_6, dm_wait_tmp + 24);
			    } else if (skill_data_tbl[app.skillIdxSta][11] == 9) {
				// The share divides by the living count. For example, 100 over 3 living gives 33;
				// mode 6 adds a second popup of 33 >> 2 = 8. Any share that comes out at zero or
				// below becomes 1.
				damage_tmp = nDamage / living_num;
				if (damage_tmp <= 0) {
				    damage_tmp = 1;
				}
				dam_draw_req(app, idxTmp, damage_tmp, 0, KEY_DIR_6, dm_wait_tmp + 24);
				damage_tmp = (nDamage / skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN]) / living_num;
				if (damage_tmp <= 0) {
				    damage_tmp = 1;
				}
				dam_draw_req(app, idxTmp, damage_tmp, 1, KEY_DIR_6, dm_wait_tmp + 24);
			    } else if (skill_data_tbl[app.skillIdxSta][11] == 5) {
				damage_tmp = (nDamage / skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN]) / living_num;
				if (damage_tmp <= 0) {
				    damage_tmp = 1;
				}
				dam_draw_req(app, idxTmp, damage_tmp, 1, KEY_DIR_6, dm_wait_tmp + 24);
			    } else {
				damage_tmp = nDamage / living_num;
				if (damage_tmp <= 0) {
				    damage_tmp = 1;
				}
				dam_draw_req(app, idxTmp, damage_tmp, 0, KEY_DIR_6, dm_wait_tmp + 24);
				if (skill_data_tbl[app.skillIdxSta][11] == 6) {
				    damage_tmp = (nDamage / living_num) >> 2;
				    if (damage_tmp <= 0) {
					damage_tmp = 1;
				    }
				    dam_draw_req(app, idxTmp, damage_tmp, 1, KEY_DIR_6, dm_wait_tmp + 34);
				}
			    }
			} else {
			    dam_draw_req(app, idxTmp, 0, 0, KEY_DIR_6, dm_wait_tmp + 24);
			}
		    }
		    dm_wait_tmp += 5;
		}
	    }
	    // living_num stays 0 unless column 11 is 4 or more, so for other modes only this
	    // actor-only effect can be drawn.
	    if (skill_data_tbl[app.skillIdxSta][11] == 3) {
		if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
		    efe_pos_set(app, nActor, 0);
		    app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], nActor + 1, 24, btl_efe_size_get(app, nActor), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, idx));
		}
		nDamage = 0;
	    } else if (nDamage > 0 && living_num == 0 && !app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
		efe_pos_set(app, nActor, 2);
		app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], nActor + 1, 24, btl_efe_size_get(app, nActor), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, idx));
	    }
	}
	// These resets run for every skill, including ones that drew nothing.
	app.btlaniTime = 0;
	app.btl_damage_point = 0;
    }
    /// <summary>
    /// Caps the combo count at 999; for example, 999 plus one stays 999.
    /// </summary>
    void skl_combo_num_add(gameSystem.GameLib app, int idx){
	app.skl_combo_num++;
	if (app.skl_combo_num > 999) {
	    app.skl_combo_num = 999;
	}
    }
    /// <summary>
    /// Builds the item name with a Japanese "effect activated" suffix, or with "!" in the English
    /// build.
    /// </summary>
    void item_kouka_msg_set(gameSystem.GameLib app, int item_no, int mode){
	string a;
	if (japan) {
	    a = item_nam_tbl[item_no] + "の効果発動！";
	} else {
	    a = e_item_nam_tbl[item_no] + "!";
	}
	// A nonzero mode logs through btl_msg_log_set2; mode 0 uses btl_msg_log_set with an empty
	// second string.
	if (mode != 0) {
	    btl_msg_log_set2(app, a, KEY_DIR_14);
	} else {
	    btl_msg_log_set(app, a, string.Empty, KEY_DIR_14);
	}
    }
    /// <summary>
    /// Scales a normal attack's damage by the attacker's bonuses in a long, then passes it through
    /// damage_counter_stop. For example, 10 with the ×4 flag and equipment 264 present gives 80.
    /// </summary>
    int nor_atk_dam_chk_chk(gameSystem.GameLib app, int idx, int tag, int damage){
	int j;
	long work_damage = j = damage;
	if ((app.btl_chr_flg2[idx] & 8192) != 0) {
	    work_damage *= 4;
	}
	// The ×2, ×5 and ×100 bonuses apply only while bit 8 of other_flg is set, and ×5 takes
	// precedence over ×100.
	if ((app.other_flg & 8) != 0) {
	    if (chr_soubi_chk(app, idx, 264) != 0) {
		work_damage *= 2;
	    }
	    if ((app.btl_chr_flg[idx] & 1048576) != 0) {
		work_damage *= 5;
	    } else if ((app.btl_chr_flg3[idx] & SYS_KEY_BUTTON_ON) != 0) {
		work_damage *= 100;
		// Clears bit 256 of btl_chr_flg3, so the bonus is spent by this one attack.
		app.btl_chr_flg3[idx] &= -257;
	    }
	}
	int iWorkDamage = (int)work_damage;
	iWorkDamage = damage_counter_stop(app, iWorkDamage, 0);
	// Nonzero input never ends below 1, but zero damage stays zero.
	if (j != 0 && iWorkDamage <= 0) {
	    iWorkDamage = 1;
	}
	return iWorkDamage;
    }
}
