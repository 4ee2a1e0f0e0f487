/*
 * Battle helpers for turn order, per-fighter state resets, hit and critical rolls, replacement
 * targets, damage amounts and queued damage pop-ups, all working on state held in the GameLib
 * passed in. btl_act_que_tbl lists character indices in acting order, and only its first
 * btl_chr_max - btl_chr_death entries count as living; btl_que_tbl_set builds it through
 * que_tbl_fset's agility sort, and the move and delete helpers edit it in place. atk_hit_chk or
 * skl_critical_chk must run before btl_damage_get, because they leave the miss, critical and
 * metal-miss flags on app that btl_damage_get reads. The resulting amount is then handed to
 * dam_draw_req, which stores it as a row of req_dam_tbl for display.
 */
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Passed to dam_draw_req as a flg value; that value, like 8, skips the capping and redirection
    /// applied to negative amounts.
    /// </summary>
    public const int KEY_DIR_12 = 26;
    /// <summary>
    /// Weapon parameter id read by atk_hit_chk from a player target's weapon; its value adds
    /// percentage points to the 2% evasion chance.
    /// </summary>
    public const int KEY_DIR_14 = 28;
    /// <summary>
    /// Weapon parameter id for the extra chance to land a blow on a target whose btl_chr_def is
    /// negative.
    /// </summary>
    public const int KEY_DIR_30 = 44;
    /// <summary>
    /// Used as a percent: in target_reset's random pick, each living candidate is taken with this
    /// chance.
    /// </summary>
    public const int KEY_DIR_ANA_ALL = 50;
    /// <summary>
    /// The bit of other_flg that atk_hit_chk sets for a critical normal attack; btl_damage_get
    /// reads it to add half again to the damage.
    /// </summary>
    public const int SYS_KEY_BUTTON_ON = 256;
    // Items by number: {kind bits (1 weapon, 2/4/256 armour/accessory, 16/32/128 held kinds: 16 used
    // as the heal of type [2]), effect (a weapon's type), type or amount, who may equip (a bit a
    // character)}. 0 a herb, 1 a potion, 2 magic water, 20 the escape wing (type 41: out of a dungeon), 21 the
    // town wing (type 43: to a town of the world map); 46-55 upgrade stones (kind 32, a weapon's
    // upgrade material: [2] the experience it gives, and the points dismantling pays it back for); 115
    // a sword, 116 a rod, 135 a spear, 155 an axe, 175 a staff
    // (the lottery's four kinds, 20 numbers each from 115); 195 the leather armour, 196 the chain mail; 310 the fairy egg.
    private int[][] item_dat_tbl = { new int[] { 16, 0, 1, 0 }, new int[] { 16, 0, 2, 0 }, new int[] { 16, 0, 9, 0 }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 16, 0, 41, 0 }, new int[] { 16, 0, 43, 0 }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, new int[] { 32, 0, 10, 0 }, new int[] { 32, 0, 20, 0 }, new int[] { 32, 0, 50, 0 }, new int[] { 32, 0, 100, 0 }, new int[] { 32, 0, 200, 0 }, new int[] { 32, 0, 500, 0 }, new int[] { 32, 0, 1000, 0 }, new int[] { 32, 0, 2000, 0 }, new int[] { 32, 0, 5000, 0 }, new int[] { 32, 0, 10000, 0 }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 1, 0, 0, 255 }, new int[] { 1, 1, 0, 255 }, null, null, null,
        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 1, 0, 0, 255 }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 1, 0, 0, 255 }, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 1, 1, 0, 255 }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 2, 0, 0, 255 }, new int[] { 2, 0, 0, 255 }, null, null, null,
        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 128, 0, 0, 0 } };

    /// <summary>
    /// Moves living character idx to queue slot set_idx. It does nothing when the character's hp is
    /// below 0 (hp 0 passes) or when idx is not in the living part of the queue. Trace with queue
    /// [3,1,4,2] and 4 living, moving 2 to slot 1: the delete leaves [3,1,4,2], then the loop gives
    /// [3,1,4,4], then [3,1,1,4], and finally writes 2 at slot 1 for [3,2,1,4].
    /// </summary>
    private void btl_que_chr_pos_set(GameLib app, int idx, int set_idx) {
        if (app.btl_chr_hp[idx] < 0) {
            return;
        }
        int a;
        int b = que_tbl_pos_get(app, idx);
        if (b >= KEY_DIR_SC_UP) {
            return;
        }
        // The delete parks idx in the last living slot, so the shifting loop below overwrites that
        // copy and idx ends up in the queue only once.
        btl_que_chr_del(app, idx);
        // Walks back from the last living slot, shifting each entry one place back until it
        // reaches set_idx. When set_idx is at or past the last living slot, idx is written
        // straight into that last slot.
        for (a = app.btl_chr_max - app.btl_chr_death - 1; a >= 0; a--) {
            if (a <= set_idx) {
                app.btl_act_que_tbl[a] = (short)idx;
                break;
            }
            if (a > 0) {
                app.btl_act_que_tbl[a] = app.btl_act_que_tbl[a - 1];
            }
        }
        // In a tutorial battle, the time counters of the first KEY_DIR_SC_UP slots are cleared
        // after each move.
        if (app.btl_tut_flg != 0) {
            for (a = 0; a < KEY_DIR_SC_UP; a++) {
                app.btl_act_que_time_cnt[a] = 0;
            }
        }
    }

    /// <summary>
    /// Position of idx among the living entries of the action queue (the first btl_chr_max -
    /// btl_chr_death), or KEY_DIR_SC_UP when it is not among them.
    /// </summary>
    private int que_tbl_pos_get(GameLib app, int idx) {
        int a;
        for (a = 0; a < app.btl_chr_max - app.btl_chr_death; a++) {
            if (app.btl_act_que_tbl[a] == idx) {
                return a;
            }
        }
        return KEY_DIR_SC_UP;
    }

    /// <summary>
    /// Takes idx out of the living part of the action queue: the entries behind it move up one
    /// and idx goes to the last living slot. The caller then either counts the death, which leaves
    /// that slot out, or writes idx back elsewhere as btl_que_chr_pos_set does.
    /// </summary>
    private void btl_que_chr_del(GameLib app, int idx) {
        int a;
        int b = que_tbl_pos_get(app, idx);
        if (b >= KEY_DIR_SC_UP) {
            return;
        }
        // Example with [3,1,4,2], all living, deleting 1 (b = 1): the shifts give [3,4,2,2], and
        // the write after the loop gives [3,4,2,1].
        for (a = b; a < app.btl_chr_max - app.btl_chr_death - 1; a++) {
            app.btl_act_que_tbl[a] = app.btl_act_que_tbl[a + 1];
        }
        // After the loop, a is the last living slot, or b itself when idx was already last.
        app.btl_act_que_tbl[a] = (short)idx;
    }

    /// <summary>
    /// Marks every requested starting slot as empty (-1) before any placement is recorded.
    /// </summary>
    private void btl_que_chr_pos_ini_init(GameLib app) {
        for (int a = 0; a < KEY_DIR_SC_UP; a++) {
            app.btl_que_chr_pos_ini[a] = -1;
        }
    }

    /// <summary>
    /// Applies the recorded placements in ascending slot order: the character stored for slot a is
    /// moved to slot a with btl_que_chr_pos_set.
    /// </summary>
    private void btl_que_chr_pos_ini_chk(GameLib app) {
        for (int a = 0; a < KEY_DIR_SC_UP; a++) {
            if (app.btl_que_chr_pos_ini[a] != -1) {
                btl_que_chr_pos_set(app, app.btl_que_chr_pos_ini[a], a);
            }
        }
    }

    /// <summary>
    /// Clears one fighter's battle-time changes. btl_chr_flg is zeroed, and btl_chr_flg2 and
    /// btl_chr_flg3 keep only the bits in their masks. All bonus fields are zeroed, full opacity is
    /// restored, and the current stats are copied back from their _keep values.
    /// </summary>
    private void btl_chr_clear(GameLib app, int idx) {
        app.btl_chr_flg[idx] = 0;
        app.btl_chr_flg2[idx] &= 0x1D400400;
        app.btl_chr_flg3[idx] &= 0x10000;
        app.btl_chr_stat[idx] = 0;
        app.btl_chr_add_str[idx] = 0;
        app.btl_chr_add_def[idx] = 0;
        app.btl_chr_add_agl[idx] = 0;
        app.btl_chr_add_mnd[idx] = 0;
        app.btl_chr_add_mdef[idx] = 0;
        app.btl_chr_add_str2[idx] = 0;
        app.btl_chr_add_def2[idx] = 0;
        app.btl_chr_add_agl2[idx] = 0;
        app.btl_chr_add_mnd2[idx] = 0;
        app.btl_chr_add_mdef2[idx] = 0;
        app.btl_chr_atk2[idx] = 0;
        app.btl_chr_mnd2[idx] = 0;
        app.btl_chr_mdef2[idx] = 0;
        app.btl_chr_alpha[idx] = 100;
        app.btl_chr_alpha_now[idx] = 1f;
        // The _keep arrays hold the values the current stats return to, so buffs and debuffs
        // applied to str/def/mnd/mdef/agl are undone here.
        app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
        app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
        app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
        app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
        app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];
        app.btl_up_damage[idx] = 0;
        // Zeroes every status counter from 0 up to KEY_DIR_19 - 1 through stat_counter_set.
        for (int a = 0; a < KEY_DIR_19; a++) {
            stat_counter_set(app, idx, a, 0, 0);
        }
    }

    /// <summary>
    /// Returns 1 as soon as any of bits 1 to 80 is set in character cha's bit block in scr_hensu,
    /// which starts at offset 602 + cha * KEY_DIR_1; otherwise it returns 0.
    /// </summary>
    private int cha_skill_master_chk(GameLib app, int cha, int skill_no) {
        int a;
        int b = 0;
        for (a = 0; a < 80; a++) {
            if (sint_bit_get(app, app.scr_hensu, 602 + cha * KEY_DIR_1, KEY_DIR_1, a + 1) != 0) {
                b = 1;
                break;
            }
        }
        return b;
    }

    /// <summary>
    /// Applies a monster's innate traits at battle setup. The monster's row in monster_dat_tbl is
    /// idx - btl_ply_max, and its column KEY_DIR_7 is read as bit flags.
    /// </summary>
    private void jskill_chk(GameLib app, int idx) {
        // Stays raised for the whole body, so the stat_counter_set calls below run while
        // jskl_set_flg is true; it is lowered again at the end.
        app.jskl_set_flg = true;
        if (idx < app.btl_ply_max) {
            int a = app.scr_hensu[0x10D + idx];
        }
        else {
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & KEY_DIR_2) != 0) {
                app.btl_chr_flg2[idx] |= 0x40000;
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x1000) != 0) {
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= 0x4000;
                stat_counter_set(app, idx, KEY_DIR_17, 99, 99);
                // This trait also sets cam_fuyuu_flg, but only when emy_heni_flg is already set.
                if (app.emy_heni_flg) {
                    app.cam_fuyuu_flg = true;
                }
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & KEY_DIR_18) != 0) {
                app.btl_chr_flg[idx] |= 0x2000;
                stat_counter_set(app, idx, 7, 5, 5);
            }
        }
        app.jskl_set_flg = false;
    }

    /// <summary>
    /// Returns the amount use_idx deals to target_idx. In mode 0 the base is (str + atk2)² / (def +
    /// def2); in any other mode it is (mnd + mnd2)² / (mdef + mdef2). Example: f = 40 against a =
    /// 20 gives 1600 / 20 = 80 before the stat correction. The result is then scaled by position,
    /// rolled for variance, reduced by vitality against players, halved by flag bit 1 and capped.
    /// </summary>
    private int btl_damage_get(GameLib app, int use_idx, int target_idx, int mode) {
        int a = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx];
        int b = app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx];
        int d = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx];
        int e = 0;
        int f, g;
        int h = app.btl_chr_vit[target_idx];
        int i = 0;
        int l;
        int m = 0;
        f = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx];
        // For a player, the equipped weapon selected by use_wep_idx matters. A weapon whose
        // item_dat_tbl effect is 1 makes mode 0 use mind against magic defence, and its attack
        // value is added to both f and b.
        if (use_idx < app.btl_ply_max) {
            m = get_chr_wep_item_no(app, app.scr_hensu[269 + use_idx], app.use_wep_idx);
            if (m != -1) {
                if (item_dat_tbl[m][1] == 1) {
                    f = b;
                    a = d;
                }
                f += get_equ_wep_atk(app, app.scr_hensu[269 + use_idx], 3, app.use_wep_idx);
                b += get_equ_wep_atk(app, app.scr_hensu[269 + use_idx], 3, app.use_wep_idx);
            }
        }
        // For command 9 or 2 with a skill index of 80 or more, the caller's mode is replaced. It
        // becomes 1 when skill column 8 or 9 is 118, when column KEY_DIR_SC_UP is -9, or when the
        // command is 2; otherwise it becomes 0.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2) {
            if (app.skillIdxSta >= 80) {
                mode = 0;
                if (skill_data_tbl[app.skillIdxSta][8] == 118 || skill_data_tbl[app.skillIdxSta][9] == 118 || skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == -9 || app.btl_com_dat == 2) {
                    mode = 1;
                }
            }
        }
        if (mode == 0) {
            // Physical hits on a target with negative defence get special handling before any
            // formula is applied.
            if (app.btl_chr_def[target_idx] <= -1) {
                // A skill whose column 8 is 79 returns its column 7 as a fixed amount against such
                // a target.
                if (skill_data_tbl[app.skillIdxSta][8] == 79) {
                    e = skill_data_tbl[app.skillIdxSta][7];
                    return e;
                }
                if (app.metal_atk_miss_flg) {
                    app.attack_hit_flg = false;
                    app.nor_atk_hit_flg[target_idx] = false;
                    return 0;
                }
                // On a non-critical hit the result is only 1 or 0. In 70% of cases the blow misses
                // (0), unless the attacker is a player and a roll from 1 to 100 falls below the
                // weapon's KEY_DIR_30 value.
                if ((app.other_flg & SYS_KEY_BUTTON_ON) == 0 && !app.renkei_atk_clr_flg[use_idx] && !app.nor_atk_cri_flg[target_idx] && !app.atk_critical_flg) {
                    g = 1;
                    if (srnd(app) % 100 < 70) {
                        if (use_idx >= app.btl_ply_max || srnd(app) % 100 + 1 >= get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + use_idx], app.btl_chr_now_wep_idx[use_idx]), KEY_DIR_30)) {
                            app.attack_hit_flg = false;
                            app.nor_atk_hit_flg[target_idx] = false;
                            g = 0;
                        }
                    }
                    return g;
                }
                // On a critical, a defence of 100 replaces the negative value and the normal
                // formula continues.
                a = 100;
            }
        }
        else if (app.btl_chr_def[target_idx] == -1 && !app.atk_critical_flg) {
            // Magic mode against a defence of exactly -1 without a critical: 70% of the time it
            // misses (0), otherwise it deals 1.
            g = 1;
            if (srnd(app) % 100 < 70) {
                app.attack_hit_flg = false;
                g = 0;
            }
            return g;
        }
        // Percentage skill, used when btl_esc_flg is set or the target is a player: column 11
        // percent of the target's btl_chr_hp_write. Example: hp 250 and 40% give 100; the amount
        // is capped first, then halved to 50 for a player target with flag bit 1.
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_24) {
            if (app.btl_esc_flg || target_idx < app.btl_ply_max) {
                g = skill_data_tbl[app.skillIdxSta][11];
                l = app.btl_chr_hp_write[target_idx];
                g = l * g / 100;
                g = damage_counter_stop(app, g, 0);
                if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max) {
                    g /= 2;
                }
                return g;
            }
        }
        // When a monster holds a captured character (hokaku_chr_idx not -1), this skill deals
        // exactly that character's btl_chr_hp_write.
        if (skill_data_tbl[app.skillIdxSta][8] == 254) {
            if (use_idx >= app.btl_ply_max && app.hokaku_chr_idx[use_idx - app.btl_ply_max] != -1) {
                return app.btl_chr_hp_write[app.hokaku_chr_idx[use_idx - app.btl_ply_max]];
            }
        }
        else if (skill_data_tbl[app.skillIdxSta][8] == 0x46) {
            // Deals the target's btl_chr_hp_write minus 1, which leaves it at 1, and raises both
            // dam_limit_flg and hinshi_hit_flg.
            if (app.btl_esc_flg || target_idx < app.btl_ply_max) {
                app.dam_limit_flg = true;
                app.hinshi_hit_flg = true;
                g = app.btl_chr_hp_write[target_idx] - 1;
                return g;
            }
        }
        // Every amount produced from here on passes through the formula with dam_limit_flg raised.
        app.dam_limit_flg = true;
        if (mode != 0) {
            e = b * b / d;
            e = add_para_hosei_dam_get(app, use_idx, target_idx, e, mode);
        }
        else {
            // add_para_hosei_dam_get adjusts the raw squared ratio before the position scaling
            // below.
            e = f * f / a;
            e = add_para_hosei_dam_get(app, use_idx, target_idx, e, mode);
            
            if (use_idx < app.btl_ply_max) {
                i = app.scr_hensu[269 + use_idx];
                // Row scaling applies when scr_hensu[514 + i] is negative, or when flg2 bit
                // 0x40000000 is clear and the weapon effect is neither 1 nor 2. Position 1 removes
                // a quarter and position 2 a third, for attacker and target alike. Example: 120
                // with the attacker in position 2 becomes 80, and with the target in position 1 it
                // becomes 60.
                if (app.scr_hensu[514 + i] < 0 || ((app.btl_chr_flg2[use_idx] & 1073741824) == 0 && item_dat_tbl[m][1] != 1 && item_dat_tbl[m][1] != 2)) {
                    if (app.btl_chr_pos[use_idx] == 1) {
                        e -= e / 4;
                    }
                    else if (app.btl_chr_pos[use_idx] == 2) {
                        e -= e / 3;
                    }
                    if (app.btl_chr_pos[target_idx] == 2) {
                        e -= e / 3;
                    }
                    else if (app.btl_chr_pos[target_idx] == 1) {
                        e -= e / 4;
                    }
                }
                // A player hitting another player deals a quarter of the result.
                if (target_idx < app.btl_ply_max) {
                    e /= 4;
                }
            }
            else {
                // For a monster attacker, brave_skill_flg skips the attacker's position cut, but
                // the target's position cut always applies.
                if (!app.brave_skill_flg) {
                    if (app.btl_chr_pos[use_idx] == 2) {
                        e -= e / 3;
                    }
                    else if (app.btl_chr_pos[use_idx] == 1) {
                        e -= e / 4;
                    }
                }
                if (app.btl_chr_pos[target_idx] == 2) {
                    e -= e / 3;
                }
                else if (app.btl_chr_pos[target_idx] == 1) {
                    e -= e / 4;
                }
            }
        }
        // Critical path, taken on the atk_hit_chk bit, renkei_atk_clr_flg or nor_atk_cri_flg;
        // atk_critical_flg alone does not lead here. It adds half again, plus the player weapon's
        // KEY_DIR_11 percent. Example: 100 becomes 150, then 180 with p = 20.
        if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[use_idx] || app.nor_atk_cri_flg[target_idx]) {
            e += e / 2;
            if (use_idx < app.btl_ply_max) {
                int p = get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + use_idx], app.btl_chr_now_wep_idx[use_idx]), KEY_DIR_11);
                if (p != 0) {
                    e += e * p / 100;
                }
            }
            // Variance within ±e/10. Example: e = 180 gives g in -18..18. When e is below 10 the
            // modulus is 1, so g is 0.
            g = srnd(app) % (e / 10 * 2 + 1) - e / 10;
            e += g;
            // A player target subtracts a quarter of its vitality on a critical, and a fifth on a
            // normal hit. Example: vitality 40 subtracts 10 or 8.
            if (target_idx < app.btl_ply_max) {
                e -= h / 4;
            }
            // Queues a flg 3, time 4 entry of 0 for the target along with the critical.
            dam_draw_req(app, target_idx, 0, 3, 4, 0);
        }
        else {
            g = srnd(app) % (e / 10 * 2 + 1) - e / 10;
            e += g;
            if (target_idx < app.btl_ply_max) {
                e -= h / 5;
            }
        }
        // A player target with flag bit 1 set takes half, using a right shift.
        if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max) {
            e >>= 1;
        }
        // A skill whose column 8 equals KEY_DIR_10 keeps its amount uncapped; all others go
        // through damage_counter_stop.
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10) {
        }
        else {
            e = damage_counter_stop(app, e, 0);
        }
        return e;
    }

    /// <summary>
    /// Critical roll for skills, made only when the target is a monster. Both flags are reset first
    /// so an earlier result never carries over. The chance is 3% plus the attacking player weapon's
    /// KEY_DIR_10 value; for example, a value of 5 makes it 8%.
    /// </summary>
    private void skl_critical_chk(GameLib app, int idx, int tag) {
        int a = 3;
        app.atk_critical_flg = false;
        app.metal_atk_miss_flg = false;
        if (tag >= app.btl_ply_max) {
            if (idx < app.btl_ply_max) {
                int b = get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + idx], app.btl_chr_now_wep_idx[idx]), KEY_DIR_10);
                if (b != 0) {
                    a += b;
                }
            }
            if (srnd(app) % 100 < a) {
                // A target with defence above -1 always takes the critical. A negative-defence
                // target takes it in 30% of cases, or through the player weapon's KEY_DIR_30 roll;
                // failing both, metal_atk_miss_flg is set instead.
                if (app.btl_chr_def[tag] > -1 || srnd(app) % 100 >= 70) {
                    app.atk_critical_flg = true;
                }
                else if (idx < app.btl_ply_max && srnd(app) % 100 + 1 < get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + idx], app.btl_chr_now_wep_idx[idx]), KEY_DIR_30)) {
                    app.atk_critical_flg = true;
                }
                else {
                    app.metal_atk_miss_flg = true;
                }
            }
        }
    }

    /// <summary>
    /// Hit roll for a normal attack. Evasion is 2% plus a player target's KEY_DIR_14 weapon value,
    /// and the critical chance is 3% plus the attacking player's KEY_DIR_10 weapon value.
    /// </summary>
    private void atk_hit_chk(GameLib app, int idx, int target, int mode) {
        int a = 3;
        int b = 2;
        int d;
        if (idx < app.btl_ply_max) {
            d = get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + idx], app.btl_chr_now_wep_idx[idx]), KEY_DIR_10);
            if (d != 0) {
                a += d;
            }
        }
        if (target < app.btl_ply_max) {
            d = get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + target], app.btl_chr_now_wep_idx[target]), KEY_DIR_14);
            if (d != 0) {
                b += d;
            }
        }
        // Resets the critical bit and the target's hit and critical flags, and assumes a hit,
        // before any roll is made.
        app.other_flg &= ~SYS_KEY_BUTTON_ON;
        app.nor_atk_hit_flg[target] = false;
        app.nor_atk_cri_flg[target] = false;
        app.attack_hit_flg = true;
        // Tutorial battles always hit and never roll for a critical.
        if (app.btl_tut_flg != 0) {
            return;
        }
        // The critical is rolled only when evasion fails, and it follows the same negative-defence
        // rules as skl_critical_chk, using the other_flg bit in place of atk_critical_flg.
        if (srnd(app) % 100 < b) {
            app.attack_hit_flg = false;
        }
        else if (srnd(app) % 100 < a) {
            if (app.btl_chr_def[target] > -1 || srnd(app) % 100 >= 70) {
                app.other_flg |= SYS_KEY_BUTTON_ON;
            }
            else if (idx < app.btl_ply_max && srnd(app) % 100 + 1 < get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + idx], app.btl_chr_now_wep_idx[idx]), KEY_DIR_30)) {
                app.other_flg |= SYS_KEY_BUTTON_ON;
            }
            else {
                app.metal_atk_miss_flg = true;
            }
        }
        // If the target's status has any of the 0xD00 bits, the attack hits even after a
        // successful evasion; no critical is set in that case.
        if ((app.btl_chr_stat[target] & 0xD00) != 0) {
            app.attack_hit_flg = true;
        }
    }

    /// <summary>
    /// Returns idx unchanged unless that fighter has hp 0 or less or flag 0x1000000 set. In that
    /// case a living replacement is chosen from the same side: players 0..btl_ply_max-1, monsters
    /// btl_ply_max..btl_chr_max-1.
    /// </summary>
    private short target_reset(GameLib app, int idx, int mode) {
        int a = 0;
        int b = 0;
        int d;
        int e = 0;
        int f = 4;
        int g = f + 6;
        if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 0x1000000) != 0) {
            a = app.btl_ply_max;
            b = app.btl_chr_max;
            if (idx < app.btl_ply_max) {
                a = 0;
                b = app.btl_ply_max;
            }
            d = a;
            // Mode 3 takes the first living member whose position is neither 1 nor 2. If there is
            // none, it falls through to the random pick, because mode 3 is not 0.
            if (mode == 3) {
                for (; a < b; a++) {
                    if (app.btl_chr_hp[a] > 0 && (app.btl_chr_flg[a] & 0x1000000) == 0 && app.btl_chr_pos[a] != 2 && app.btl_chr_pos[a] != 1) {
                        break;
                    }
                }
                if (a != b) {
                    return (short)a;
                }
                a = d;
            }
            // Mode 0 picks the first living member; if none is found, the result is 0 from the
            // reset of idx.
            if (mode == 0) {
                idx = 0;
                for (; a < b; a++) {
                    e = a;
                    // On the monster side the search goes by area: btl_chr_area values 4 through 9
                    // are tried in order, and the first living monster in the lowest matching area
                    // wins.
                    if (d == app.btl_ply_max) {
                        for (;;) {
                            for (e = d; e < b; e++) {
                                if (f == app.btl_chr_area[e] && app.btl_chr_hp[e] > 0 && (app.btl_chr_flg[e] & 0x1000000) == 0) {
                                    break;
                                }
                            }
                            if (e != b) {
                                break;
                            }
                            // When no living monster is in any area, f is reset and e falls back
                            // to the first monster slot, which is then checked like any other.
                            f++;
                            if (f >= g) {
                                if (d == app.btl_ply_max) {
                                    f = 4;
                                }
                                else {
                                    f = 0;
                                }
                                e = d;
                                break;
                            }
                        }
                    }
                    if (app.btl_chr_hp[e] > 0 && (app.btl_chr_flg[e] & 0x1000000) == 0) {
                        idx = e;
                        break;
                    }
                }
            }
            else {
                // Repeats passes over the side, picking each living member with 50% chance, until
                // one is picked. Earlier members are favoured: with two living, the first is
                // chosen two times in three. A pass that finds nobody alive returns the side's
                // first slot.
                for (;;) {
                    idx = -1;
                    a = d;
                    e = 0;
                    for (; a < b; a++) {
                        if (app.btl_chr_hp[a] > 0 && (app.btl_chr_flg[a] & 0x1000000) == 0) {
                            e++;
                            if (srnd(app) % 100 < KEY_DIR_ANA_ALL) {
                                idx = a;
                                break;
                            }
                        }
                    }
                    if (idx != -1) {
                        break;
                    }
                    if (e == 0) {
                        idx = d;
                        break;
                    }
                }
            }
        }
        return (short)idx;
    }

    /// <summary>
    /// Builds the acting order for a new battle. Mode 1 places players first and then monsters, and
    /// turns each monster model 180° about y. Mode 2 places monsters first and then players, moves
    /// players in position 0 to 1 and any other position to 0, and repositions them. Any other mode
    /// sorts all characters together.
    /// </summary>
    private void btl_que_tbl_set(GameLib app, int mode) {
        int a;
        app.moji_time = 6;
        // que_tbl_fset needs the first index of each group already written at its starting slot,
        // because its sort begins with the second element.
        if (mode == 1) {
            app.btl_moji_flg |= 4;
            app.btl_act_que_tbl[0] = 0;
            que_tbl_fset(app, 0, 0, app.btl_ply_max);
            app.btl_act_que_tbl[app.btl_ply_max] = app.btl_ply_max;
            que_tbl_fset(app, app.btl_ply_max, app.btl_ply_max, app.btl_emy_max);
            act_time_ini(app, 2);
            for (a = app.btl_ply_max; a < app.btl_chr_max; a++) {
                app.btl_chr_vector[a] = 1;
                M_postRotate2(8 + a - app.btl_ply_max, 0f, 180f, 0f);
            }
        }
        else if (mode == 2) {
            app.btl_moji_flg |= 8;
            app.btl_act_que_tbl[0] = app.btl_ply_max;
            que_tbl_fset(app, 0, app.btl_ply_max, app.btl_emy_max);
            app.btl_act_que_tbl[app.btl_emy_max] = 0;
            que_tbl_fset(app, app.btl_emy_max, 0, app.btl_ply_max);
            for (a = 0; a < app.btl_ply_max; a++) {
                app.btl_chr_vector[a] = 1;
                if (app.btl_chr_pos[a] == 0) {
                    app.btl_chr_pos[a] = 1;
                }
                else {
                    app.btl_chr_pos[a] = 0;
                }
                // The back offset is multiplied by the new position, so position 0 places the
                // player at no offset and position 1 places it at btl_chr_back_pos_ofs.
                btl_chr_pos_reset(app, a, 0, (float)(app.btl_chr_pos[a] * btl_chr_back_pos_ofs[a]), 0.7f, 0.7f, 0.7f);
            }
            act_time_ini(app, 3);
        }
        else {
            // This mode clears btlaniTime and moji_time, where modes 1 and 2 keep moji_time at 6.
            app.btlaniTime = 0;
            app.moji_time = 0;
            app.btl_act_que_tbl[0] = 0;
            que_tbl_fset(app, 0, 0, app.btl_chr_max);
            act_time_ini(app, 0);
            act_time_ini(app, 1);
        }
    }

    /// <summary>
    /// Insertion-sorts indices min_idx..min_idx+max-1 into btl_act_que_tbl[str_idx..] by falling
    /// agility. Ties keep the lower index first because only a strictly lower agility is shifted.
    /// Example with agilities 5, 9, 7: the steps give [0], then [1,0], then [1,2,0].
    /// </summary>
    private void que_tbl_fset(GameLib app, int str_idx, int min_idx, int max) {
        for (int a = 1; a < max; a++) {
            int b = a - 1;
            for (; b >= 0; b--) {
                int d = app.btl_chr_agl[app.btl_act_que_tbl[b + str_idx]];
                int e = app.btl_chr_agl[a + min_idx];
                if (d < e) {
                    // The slot index reduces to b + 1 + str_idx: the entry at b moves one place
                    // back.
                    app.btl_act_que_tbl[a - (a - (b + 1)) + str_idx] = app.btl_act_que_tbl[b + str_idx];
                }
                else {
                    break;
                }
            }
            app.btl_act_que_tbl[b + 1 + str_idx] = (short)(a + min_idx);
        }
    }

    /// <summary>
    /// Stores an amount for target idx in the first free row of req_dam_tbl (a row is free when
    /// column 0 is -1) among 900 rows, and returns the amount after any changes. When no row is
    /// free, nothing is stored.
    /// </summary>
    private int dam_draw_req(GameLib app, int idx, int damage, int flg, int time, int wait) {
        int a, b;
        int d = app.btl_act_que_tbl[0];
        // The source d is normally the head of the action queue; when other_flg bit 8 is set,
        // Attack_Target is used instead.
        if ((app.other_flg & 8) != 0) {
            d = app.Attack_Target;
        }
        if (damage < 0) {
            // Negative amounts, except with flg KEY_DIR_12 or 8, have their size capped by
            // damage_counter_stop in mode 0 and the sign restored, and the target's flags may
            // change them further.
            if (flg != KEY_DIR_12 && flg != 8) {
                damage = damage_counter_stop(app, damage * -1, 0) * -1;
                if (damage < 0) {
                    if ((app.btl_chr_flg[idx] & 1) != 0 && idx >= app.btl_ply_max) {
                        damage = -1;
                    }
                    // Depending on the command and on flg2 bits, the amount is either forced to -1
                    // or re-issued to the source d with flg KEY_DIR_10 and zeroed here. That flg
                    // value stops the re-issued call from redirecting again, and its row is stored
                    // before this one.
                    if (app.btl_com_dat == 1 || app.btl_com_dat == 9) {
                        if ((app.btl_chr_flg2[idx] & 65536) != 0 && flg != KEY_DIR_10) {
                            dam_draw_req(app, d, damage, KEY_DIR_10, time, wait);
                            damage = 0;
                        }
                        else if ((app.btl_chr_flg2[idx] & 128) != 0) {
                            damage = -1;
                        }
                    }
                    else if (app.btl_com_dat == 2) {
                        if ((app.btl_chr_flg2[idx] & 32768) != 0) {
                            damage = -1;
                        }
                        else if ((app.btl_chr_flg2[idx] & 16384) != 0 && flg != KEY_DIR_10 && !app.bcombo_ply_flg) {
                            dam_draw_req(app, d, damage, KEY_DIR_10, time, wait);
                            damage = 0;
                        }
                    }
                    // Either of the flag bits 0x40400000 zeroes the amount, after any redirect
                    // above has already been queued.
                    if ((app.btl_chr_flg[idx] & 0x40400000) != 0) {
                        damage = 0;
                    }
                    if (damage < 0) {
                        // With flg3 bit KEY_DIR_18, the source also gets a capped entry of twice
                        // the amount, while the target keeps its own.
                        if ((app.btl_chr_flg3[idx] & KEY_DIR_18) != 0 && flg != KEY_DIR_10) {
                            a = damage_counter_stop(app, damage * -2, 0) * -1;
                            dam_draw_req(app, d, a, KEY_DIR_10, time, wait);
                        }
                    }
                }
            }
        }
        else if (damage > 0) {
            // Positive amounts are capped with damage_counter_stop in mode 1.
            damage = damage_counter_stop(app, damage, 1);
        }
        // Row layout: column 0 is the target, 1 the source, 2 flg, 3 time, 4 wait plus the
        // target's btl_req_wait_time, 5 the draw position, 6 a copy of time, and 7 is 0.
        for (a = 0; a < 900; a++) {
            if (app.req_dam_tbl[a][0] == -1) {
                app.req_dam_tbl[a][0] = (short)idx;
                app.req_dam_tbl_num[a] = damage;
                app.req_dam_tbl[a][2] = (short)flg;
                app.req_dam_tbl[a][3] = (short)time;
                app.req_dam_tbl[a][6] = app.req_dam_tbl[a][3];
                app.req_dam_tbl[a][4] = (short)(wait + app.btl_req_wait_time[idx]);
                app.req_dam_tbl[a][5] = app.dam_draw_position;
                app.req_dam_tbl[a][1] = (short)d;
                app.req_dam_tbl[a][7] = 0;
                // In auto battle, a non-negative wait becomes 0 and a negative wait becomes half
                // its size (-6 becomes 3); time is cut by 2.
                if (app.btl_auto_flg) {
                    if (app.req_dam_tbl[a][4] >= 0) {
                        app.req_dam_tbl[a][4] = 0;
                    }
                    else {
                        app.req_dam_tbl[a][4] = (short)(app.req_dam_tbl[a][4] * -1 / 2);
                    }
                    app.req_dam_tbl[a][3] -= 2;
                    app.req_dam_tbl[a][6] = app.req_dam_tbl[a][3];
                }
                else {
                    // Otherwise a negative wait is made positive, and when damage_bunkai_set
                    // returns 4 or more, time grows by that value minus 2. Example: time 4 with b
                    // = 5 becomes 7.
                    if (app.req_dam_tbl[a][4] < 0) {
                        app.req_dam_tbl[a][4] = (short)(app.req_dam_tbl[a][4] * -1);
                    }
                    b = damage_bunkai_set(app, a, damage);
                    if (b >= 4) {
                        app.req_dam_tbl[a][3] += (short)(b - 2);
                        app.req_dam_tbl[a][6] = app.req_dam_tbl[a][3];
                    }
                }
                // dam_req_idx_max stays one past the highest row ever used.
                if (app.dam_req_idx_max < a + 1) {
                    app.dam_req_idx_max = (short)(a + 1);
                }
                break;
            }
        }
        return damage;
    }
}
