/*
 * Sets up a battle in two steps that share state through the GameLib instance. pha_btl_ini2 builds
 * each party fighter from summed script values. It places every monster group in a field area and
 * may turn the first monster into a giant or tiny variant, or mark a separate variant. It scales
 * monster stats by the difficulty tables, picks the turn order, and can skip straight to the
 * result phase when btl_short_cut_num reaches KEY_DIR_2. pha_btl_ini3 reads the flags left by ini2
 * to choose the opening camera path, creates target markers and picks the battle music. When
 * btl_retry_flg is nonzero, the areas and variant flags saved in mon_set_area_tbl and the kp_*
 * arrays on the first try are reused.
 */
using System;
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Used as a scr_hensu index, both in the party status rule and in the per-stat bonus for
    /// monsters, and also as the monster_dat_tbl column read into btl_mst_thk.
    /// </summary>
    public const int KEY_DIR_5 = 19;
    // The music of the groups that have their own: {group, music}; none has.
    public int[,] btl_bgm_bos_tbl = new int[0, 2];
    // The first battle pattern of each of the eight characters.
    public int[] btl_ptn_start = { 0, 0, 0, 0, 0, 0, 0, 0 };
    // The monsters' strength and defence, HP and SP, and speed in percent, and the percent of their
    // highest level the party is measured against, by difficulty (easy, normal, hard, hell).
    public int[] game_lv_def_late = { 80, 100, 125, 150 };
    public int[] game_lv_late = { 60, 100, 150, 200 };
    public int[] game_lv_spd_late = { 90, 100, 110, 120 };
    public int[] slv_late = { 100, 100, 100, 100 };
    // The targeting row of each monster thinking, and each row's pairs of chance and targeting.
    public int[][] btl_mon_thk_tbl = { new int[] { 0 } };
    public sbyte[][] btl_mon_tag_thk_tbl = { new sbyte[] { 100, 0 } };
    /// <summary>
    /// Read as triples {monster number, mode, level}: the level replaces the computed one, and mode
    /// 2 also adds scr_hensu[89].
    /// </summary>
    public short[] est_boss_data;
    /// <summary>
    /// Builds the party and the monsters for one battle, sets the turn queue and either starts
    /// normal play or resolves the battle at once, then draws the loading screen.
    /// </summary>
    void pha_btl_ini2(GameLib app) {
        // Set once a giant or tiny variant has been rolled, so the roll is not repeated.
        bool heni_done = false;
        narabi_chk(app);
        app.nor_atk_num = 1;
        // Stays false while the party is built and becomes true only after btl_brain_set has run.
        app.battle_flg = false;

        int chrno;
        // At most four party slots are built, stopping early at player_max.
        for (chrno = 0; chrno < 4; chrno++) {
            if (chrno == app.player_max) {
                break;
            }

            // o_chrno is the character number held in party slot chrno; stat entries in scr_hensu
            // are indexed by it, while battle arrays use the slot chrno.
            int o_chrno = app.scr_hensu[269 + chrno];
            // hp is the uncapped sum of four entries; msp starts as the same value and is the one
            // capped below, so btl_chr_make receives both.
            int hp = app.scr_hensu[(474 + o_chrno)] + app.scr_hensu[(562 + o_chrno)] + app.scr_hensu[(936 + o_chrno)] + app.scr_hensu[(968 + o_chrno)];
            int msp = hp;
            int mep = app.scr_hensu[(498 + o_chrno)] + app.scr_hensu[(586 + o_chrno)] + app.scr_hensu[(960 + o_chrno)];
            int str = app.scr_hensu[(490 + o_chrno)] + app.scr_hensu[(570 + o_chrno)] + app.scr_hensu[(944 + o_chrno)] + app.scr_hensu[(976 + o_chrno)];
            int agl = app.scr_hensu[(506 + o_chrno)] + app.scr_hensu[(578 + o_chrno)] + app.scr_hensu[(952 + o_chrno)];
            int mstr = str;
            int magi = mep;
            int mspd = agl;
            // Only the mstr, msp and magi copies are capped at 9999; str, hp and mep are passed
            // uncapped.
            if (mstr > 9999) {
                mstr = 9999;
            }
            if (msp > 9999) {
                msp = 9999;
            }
            if (magi > 9999) {
                magi = 9999;
            }
            // Halves str and adds the halved value to msp after the cap. For example, str 3000
            // with msp 9999 gives str and mstr 1500 and msp 11499.
            if (chr_soubi_chk(app, chrno, 270) != 0) { //狂戦士
                mstr = str /= 2;
                msp += str;
            }
            // If both checks pass, str is halved twice: 3000 becomes 1500, then 750, and 750 is
            // added to mep, which magi then copies uncapped.
            if (chr_soubi_chk(app, chrno, 271) != 0) {  //隠者
                mstr = str /= 2;
                mep += str;
                magi = mep;
            }
            // Values of 195 and above index amr_def_tbl from 0, so 195 reads entry 0. The entry is
            // added to mstr only.
            if (app.scr_hensu[(522 + o_chrno)] >= 195) {
                mstr += amr_def_tbl[(app.scr_hensu[(522 + o_chrno)] - 195)];
            }
            int kind = chr_para_get(app, o_chrno, 8);
            int model = chr_para_get(app, o_chrno, 6);
            int lv = app.scr_hensu[(418 + o_chrno)] + app.scr_hensu[(554 + o_chrno)] + app.scr_hensu[(730 + o_chrno)];
            int limlv = app.scr_hensu[(410 + o_chrno)];
            // Side 0 is the party; the id -1 - o_chrno maps character 0 to -1 and character 3 to
            // -4.
            btl_chr_make(app, 0, kind, model, lv, limlv, msp, hp, mstr, str, magi, mep, mspd, -1 - o_chrno, btl_ptn_start[o_chrno], app.scr_hensu[(864 + o_chrno)], 1, chrno, app.scr_hensu[(738 + o_chrno)], 0);
            jskill_chk(app, chrno);
            if (chr_soubi_chk(app, chrno, 274) != 0) { //小人
                kyoutuu_stat_set(app, chrno, KEY_DIR_2, 0, 100, 0, 0);
            }
            if (chr_soubi_chk(app, chrno, 263) != 0) { //巨大
                // ORs the KEY_DIR_2 bits into btl_chr_flg3 for this slot.
                int[] arraykp = app.btl_chr_flg3;int indexkp = chrno; arraykp[indexkp] = (arraykp[indexkp] | KEY_DIR_2);
            }
            // Every party member uses scale 0.7 on all three axes, and the same value is copied to
            // the kept scale.
            app.btl_chr_scale_kp[chrno, 0] = app.btl_chr_scale[chrno, 0] = 0.7f;
            app.btl_chr_scale_kp[chrno, 1] = app.btl_chr_scale[chrno, 1] = 0.7f;
            app.btl_chr_scale_kp[chrno, 2] = app.btl_chr_scale[chrno, 2] = 0.7f;

            if (app.scr_flg[142] != 0) {
                // The value KEY_DIR_4*3 + KEY_DIR_5 selects one status for every party member. For
                // example, 1 and 1 give 4, which applies status 8. The sums 0, 3, 6 and 7 apply
                // nothing.
                if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 1) {
                    kyoutuu_stat_set(app, chrno, 11, 0, 100, 0, 0);
                }
                else if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 2) {
                    para_all_down_set(app, chrno, KEY_DIR_11, 100, 0, 0);
                }
                else if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 4) {
                    kyoutuu_stat_set(app, chrno, 8, 0, 100, 0, 0);
                }
                else if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 5) {
                    kyoutuu_stat_set(app, chrno, KEY_DIR_1, 0, 100, 0, 0);
                }
                else if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 8) {
                    kyoutuu_stat_set(app, chrno, KEY_DIR_SC_DN, 0, 100, 0, 0);
                }
            }
        }

        // Runs after all party fighters exist; battle_flg is raised only afterwards.
        btl_brain_set(app);
        app.battle_flg = true;
        // midx is the encounter number; it also drives fixed placement (60 and above), the special
        // stats for 60, voices, cameras and music.
        int midx = app.scr_hensu[317];
        int areano = 0;
        // On a retry the current monster group is kept rather than chosen again.
        if (app.btl_retry_flg == 0) {
            now_monster_set(app, midx);
        }

        monster_set(app, midx);

        btl_mon_name_get(app, midx);
        area_data_del(app, -1);

        int i = 0;
        int j = 0;
        app.wlong_emy_num = 0;
        // j advances only for present groups, so it indexes monster_dat_tbl as a packed list.
        // wlong_emy_num counts those whose type column 1 is 4 or 6.
        for (int k = 0; k < 6; k++) {
            if (app.now_monster_group_tbl[k] != -1) {
                if (app.monster_dat_tbl[j][1] == 4 || app.monster_dat_tbl[j][1] == 6) {
                    app.wlong_emy_num++;
                }
                j++;
            }
        }

        int maxlv = 0;
        int monster_max = 0;
        app.leader_kouka = -1;
        app.middle_emy_flg = false;
        app.big_emy_flg = app.emy_heni_flg = app.emy_taru_iwa_flg = app.leader_emy_flg = false;

        // i counts monsters actually placed and serves as their packed index num.
        for (chrno = 0; chrno < 6; chrno++) {
            if (app.now_monster_group_tbl[chrno] < 0) {
                continue;
            }
            int num = i;
            // Encounters 60 and above put slot chrno at area 4+chrno with no random choice.
            if (app.scr_hensu[317] >= 60) {
                areano = 4 + chrno;
            }
            else if (app.btl_retry_flg == 0) {
                int rt = 0;
                // When area_free_chk gives 0 the group is skipped; i does not advance, so the next
                // group reuses the same num.
                if (area_free_chk(app, app.monster_dat_tbl[num][1], j) == 0) {
                    continue;
                }
                // Types 4, 6 and 2 need area 4 or 6 (srnd%2*2 is 0 or 2) with the area three
                // higher also empty. After 200 tries the group is dropped at the rt check below.
                if (app.monster_dat_tbl[num][1] == 4 ||
                    app.monster_dat_tbl[num][1] == 6 || app.monster_dat_tbl[num][1] == 2) {
                    while (true) {
                        areano = 4 + srnd(app) % 2 * 2;
                        if (++rt >= 200) {
                            break;
                        }
                        if (area_chr_chk(app, areano, 1) == 0 && area_chr_chk(app, areano + 3, 1) == 0) {
                            break;
                        }
                    }
                } else if (app.monster_dat_tbl[num][1] == 1) {
                    // Type 1 only needs the chosen area 4 or 6 itself to be empty.
                    for (; ; ) {
                        areano = 4 + srnd(app) % 2 * 2;
                        if (++rt >= 200) {
                            break;
                        }
                        if (area_chr_chk(app, areano, 1) == 0) {
                            break;
                        }
                    }
                } else if (i == 0) {
                    // The first monster of any other type takes area 4 or 6 without checking
                    // occupancy.
                    areano = 4 + srnd(app) % 2 * 2;
                } else {
                    // Later monsters pick from areas 4 to 9 but reject those where (areano-4)%3 is
                    // 1, so only 4, 6, 7 and 9 can be chosen.
                    for (; ; ) {
                        areano = 4 + srnd(app) % 6;
                        if (++rt >= 200) {
                            break;
                        }
                        if ((areano - 4) % 3 != 1 && area_chr_chk(app, areano, 1) == 0) {
                            break;
                        }
                    }
                }
                // With at most one group, the first slot goes to area 10; this overrides the
                // random area but not a failed search.
                if (j <= 1 && chrno == 0) {
                    areano = 10;
                }
                if (rt >= 200) {
                    continue;
                }
            }
            else {
                // On a retry the area saved on the first try is reused; a negative value means the
                // monster was not placed then.
                if (app.mon_set_area_tbl[num] < 0) {
                    continue;
                }
                areano = app.mon_set_area_tbl[num];
            }
            // Any monster in an area below 7 that is type 1 or above, or has bit 4096 in column
            // KEY_DIR_7, makes the battle count as middle-sized.
            if (areano < 7 &&
                (app.monster_dat_tbl[num][1] >= 1 || (app.monster_dat_tbl[num][KEY_DIR_7] & 4096) != 0)
                ) {
                app.middle_emy_flg = true;
            }
            monster_max++;
            // Cleared for every placed monster, so only a giant rolled on this monster leaves
            // big_emy_flg set, since the other groups are then removed.
            app.big_emy_flg = app.big_emy_flg2 = false;
            // Saved so a retry reproduces the same placement.
            app.mon_set_area_tbl[num] = (short)areano;
            // Column 2 is a size percent scaled by 0.8, so 100 gives 0.8 and 150 gives 1.2.
            app.btl_chr_scale[num + app.btl_ply_max, 0] = (float)app.monster_dat_tbl[num][2] * 0.8f / 100f;
            app.btl_chr_scale[num + app.btl_ply_max, 1] = (float)app.monster_dat_tbl[num][2] * 0.8f / 100f;
            app.btl_chr_scale[num + app.btl_ply_max, 2] = (float)app.monster_dat_tbl[num][2] * 0.8f / 100f;

            // Monsters follow the party in the battle arrays, so monster num sits at index num +
            // btl_ply_max.
            area_emy_idx_set(app, areano, num + app.btl_ply_max, app.monster_dat_tbl[num][1]);
            // The variant flags are cleared only on a first try; a retry keeps them so the same
            // variants reappear.
            if (app.btl_retry_flg == 0) {
                app.kp_small_emy_flg[num] = false;
                app.kp_big_emy_flg[num] = false;
                app.kp_leader_emy_flg[num] = false;
                app.kp_kachin_emy_flg[num] = false;
            }
            // The giant/tiny roll applies only to the first slot, only when btl_esc_flg is set,
            // and only with at least four players.
            if (!heni_done && chrno == 0 && app.btl_esc_flg &&
                player_num_get(app) >= 4) {
                int kazin_per = 0;
                bool saisyo_flg = false;
                bool saisyo_flg2 = false;
                if (kazin_per != -1) {
                    if (app.btl_retry_flg == 0 && !saisyo_flg &&
                        !saisyo_flg2) {
                        // The current weapon of each party member can force a giant (KEY_DIR_ALL
                        // chance) or a tiny (KEY_DIR_MAX chance) in percent. The first success
                        // ends the search.
                        for (int kld = 0; kld < app.btl_ply_max; kld++) {
                            int wep_param = get_wep_param_chk(app,
                                get_chr_wep_param_no(app, app.scr_hensu[269 + kld],
                                    app.btl_chr_now_wep_idx[kld]), KEY_DIR_ALL);
                            if (wep_param != 0 && srnd(app) % 100 < wep_param) {
                                saisyo_flg = true;
                                break;
                            }
                            wep_param = get_wep_param_chk(app, get_chr_wep_param_no(
                                app, app.scr_hensu[269 + kld], app.btl_chr_now_wep_idx[kld]),
                                KEY_DIR_MAX);
                            if (wep_param != 0 && srnd(app) % 100 < wep_param) {
                                saisyo_flg2 = true;
                                break;
                            }
                        }
                    }
                    // && binds tighter than ||. A variant appears on a first try when the
                    // KEY_DIR_16 roll passes, on a retry when the monster was a giant or tiny
                    // before, or whenever a weapon forced one.
                    if (srnd(app) % KEY_DIR_16 <= kazin_per &&
                        app.btl_retry_flg == 0 || app.btl_retry_flg != 0 &&
                        (app.kp_big_emy_flg[num] || app.kp_small_emy_flg[num]) ||
                        saisyo_flg || saisyo_flg2) {
                        heni_done = true;
                        // A giant is chosen on a 70 percent roll unless the monster was tiny
                        // before or a tiny was forced; an earlier giant or a forced giant always
                        // wins. For example, saisyo_flg2 alone yields a tiny.
                        if (srnd(app) % 100 < 70 &&
                            !app.kp_small_emy_flg[num] &&
                            !saisyo_flg2 || app.kp_big_emy_flg[num] ||
                            saisyo_flg) {
                            // Lowering btl_short_cut_num by 10 keeps the battle from being
                            // skipped, since skipping needs at least KEY_DIR_2.
                            app.btl_short_cut_num -= 10;
                            // Bit 4194304 in btl_chr_flg2 marks the giant; the stat pass below
                            // reads it.
                            int[] arraykp = app.btl_chr_flg2;int indexkp = num +
                                app.btl_ply_max; arraykp[indexkp] = (arraykp[indexkp] |
                                4194304);
                            // The growth depends on type: 1 doubles, 4 doubles width and height
                            // but only stretches depth by 1.25, 2 grows by 1.43, and any other
                            // type triples. A base of 0.8 therefore becomes 2.4.
                            if (app.monster_dat_tbl[num][1] == 1) {
                                app.btl_chr_scale[num + app.btl_ply_max, 0] *= 2;
                                app.btl_chr_scale[num + app.btl_ply_max, 1] *= 2;
                                app.btl_chr_scale[num + app.btl_ply_max, 2] *= 2;
                            }else if (app.monster_dat_tbl[num][1] == 4) {
                                app.btl_chr_scale[num + app.btl_ply_max, 0] *= 2f;
                                app.btl_chr_scale[num + app.btl_ply_max, 1] *= 2f;
                                app.btl_chr_scale[num + app.btl_ply_max, 2] *= 1.25f;
                            }else if (app.monster_dat_tbl[num][1] == 2) {
                                app.btl_chr_scale[num + app.btl_ply_max, 0] *= 1.43f;
                                app.btl_chr_scale[num + app.btl_ply_max, 1] *= 1.43f;
                                app.btl_chr_scale[num + app.btl_ply_max, 2] *= 1.43f;
                            }else {
                                app.btl_chr_scale[num + app.btl_ply_max, 0] *= 3f;
                                app.btl_chr_scale[num + app.btl_ply_max, 1] *= 3f;
                                app.btl_chr_scale[num + app.btl_ply_max, 2] *= 3f;
                            }
                            // The giant fights alone: groups 1 to 5 are removed and j is set to 1.
                            for (int n = 1; n < 6; n++) {
                                app.now_monster_group_tbl[n] = -1;
                            }
                            j = 1;
                            app.big_emy_flg = true;
                            app.emy_heni_flg = true;
                            app.middle_emy_flg = false;
                            app.kp_big_emy_flg[num] = true;
                        }else {
                            // Bit 16777216 marks the tiny variant, which is shrunk to half size.
                            int[] arraykp = app.btl_chr_flg2;int indexkp = num +
                                app.btl_ply_max; arraykp[indexkp] = (arraykp[indexkp] |
                                16777216);
                            app.btl_chr_scale[num + app.btl_ply_max, 0] *= 0.5f;
                            app.btl_chr_scale[num + app.btl_ply_max, 1] *= 0.5f;
                            app.btl_chr_scale[num + app.btl_ply_max, 2] *= 0.5f;
                            app.kp_small_emy_flg[num] = true;
                            app.emy_heni_flg = true;
                        }
                    }
                }
                // Monsters whose column 9 is not -1 can get the variant bit 134217728. On a first
                // try this needs a zero remainder from srnd % KEY_DIR_11; on a retry it repeats if
                // it happened before.
                if (app.monster_dat_tbl[num][9] != -1) {
                    bool saisyo_flg3 = false;
                    if ((srnd(app) % KEY_DIR_11 <= 0 ||
                        saisyo_flg3) && app.btl_retry_flg == 0 || app.btl_retry_flg != 0 &&
                        app.kp_kachin_emy_flg[num])
                    {
                        app.btl_short_cut_num -= 10;
                        int[] arraykp = app.btl_chr_flg2;int indexkp = num + app.btl_ply_max; arraykp[indexkp] = (arraykp[indexkp] | 134217728);
                        app.kp_kachin_emy_flg[num] = true;
                        app.emy_heni_flg = true;
                    }
                }
            }
            // The kept scale is copied after any variant scaling, so it holds the final size.
            app.btl_chr_scale_kp[num + app.btl_ply_max, 0] = app.btl_chr_scale[num + app.btl_ply_max, 0];
            app.btl_chr_scale_kp[num + app.btl_ply_max, 1] = app.btl_chr_scale[num + app.btl_ply_max, 1];
            app.btl_chr_scale_kp[num + app.btl_ply_max, 2] = app.btl_chr_scale[num + app.btl_ply_max, 2];
            if (maxlv < app.btl_emy_lv[i]) {
                maxlv = app.btl_emy_lv[i];
            }
            i++;
        }
        app.takara_num = 0;
        app.cam_fuyuu_flg = false;
        // Each party slot beyond the placed monster count adds one to btl_short_cut_num; for
        // example, 4 players and 2 monsters add 2.
        app.btl_short_cut_num += (short)(app.btl_ply_max - i);
        i = 0;
        // Sums the same per-character level that is passed to btl_chr_make as the party's level.
        for (chrno = 0; chrno < app.btl_ply_max; chrno++) {
            i += app.scr_hensu[738 + app.scr_hensu[269 + chrno]];
        }

        // Integer division, so levels 30, 31, 32 and 33 sum to 126 and average 31.
        app.btl_chr_lv_ave = (sbyte)(i / app.btl_ply_max);
        app.btl_emy_max_lv = (sbyte)(maxlv * slv_late[app.scr_flg[140]] / 100);
        // Only with btl_esc_flg and bit 1 of sys_save[KEY_DIR_31] does the level gap count: an
        // average of 40 against a scaled maximum of 25 adds 15. Otherwise the count is reset to 0,
        // which also discards the earlier adjustments.
        if (app.btl_esc_flg && (app.sys_save[KEY_DIR_31] & 1) != 0) {
            app.btl_short_cut_num += (short)(i / app.btl_ply_max - maxlv * slv_late[app.scr_flg[140]] / 100);
        }else {
            app.btl_short_cut_num = 0;
        }
        app.fast_emy_num = 0;
        app.gr_item_drop_flg = false;
        // Second pass over the groups. num is the next monster index, computed as btl_chr_max
        // minus the party size, and after btl_chr_make the value btl_chr_max - 1 is used as the
        // new monster's index.
        for (chrno = 0; chrno < 6; chrno++) {
            if (app.now_monster_group_tbl[chrno] < 0 || app.mon_set_area_tbl[app.btl_chr_max - app.btl_ply_max] < 0) {
                continue;
            }
            int num = app.btl_chr_max - app.btl_ply_max;
            int para_base_mhp = app.monster_dat_tbl[num][6];
            int para_base_msp = app.monster_dat_tbl[num][7];
            int para_base_spd = app.monster_dat_tbl[num][12];
            areano = app.mon_set_area_tbl[num];
            // A lone monster is centred in area 10, or 17 for types 7, 4 and 6. Type 2 goes to
            // KEY_DIR_10 and counts as big unless it is the tiny variant.
            if (monster_max <= 1) {
                areano = 10;
                if (app.monster_dat_tbl[num][1] == 7 || app.monster_dat_tbl[num][1] == 4 || app.monster_dat_tbl[num][1] == 6) {
                    areano = 17;
                }else if (app.monster_dat_tbl[num][1] == 2) {
                    areano = KEY_DIR_10;
                    if ((app.btl_chr_flg2[num + app.btl_ply_max] & 16777216) == 0) {
                        app.big_emy_flg = app.big_emy_flg2 = true;
                        app.middle_emy_flg = false;
                    }
                }
            }
            // Groups numbered below KEY_DIR_16 have their base HP and SP multiplied by 100; bit 1
            // of column KEY_DIR_7 multiplies both by 10 more.
            if (app.now_monster_group_tbl[chrno] < KEY_DIR_16) {
                para_base_mhp *= 100;
                para_base_msp *= 100;
            }
            if ((app.monster_dat_tbl[num][KEY_DIR_7] & 1) != 0) {
                para_base_mhp *= 10;
                para_base_msp *= 10;
            }
            // All stat percents start at 100 and are scaled by difficulty; for index 2 this gives
            // magi and mep 150, mspd 110, and agl and mstr 125.
            int lv = 100;
            int agl = lv;
            int mep = lv;
            int mstr = lv;
            int magi = lv;
            int mspd = lv;
            i = app.monster_dat_tbl[num][1];
            magi = magi * game_lv_late[app.scr_flg[140]] / 100;
            mspd = mspd * game_lv_spd_late[app.scr_flg[140]] / 100;
            mep = mep * game_lv_late[app.scr_flg[140]] / 100;
            agl = agl * game_lv_def_late[app.scr_flg[140]] / 100;
            mstr = mstr * game_lv_def_late[app.scr_flg[140]] / 100;
            mstr = mstr * 100 / 100;
            agl = agl * 100 / 100;
            // 20971520 is 4194304 plus 16777216, so this matches either giant or tiny. The giant
            // gets fixed percents and type 7, while the tiny gets agl 75 and mspd 200, replacing
            // the difficulty values.
            if ((app.btl_chr_flg2[num + app.btl_ply_max] & 20971520) != 0) {
                if ((app.btl_chr_flg2[num + app.btl_ply_max] & 4194304) != 0) {
                    magi = 200;
                    mspd = 75;
                    mep = 300;
                    agl = 135;
                    mstr = 200;
                    i = 7;
                }
                else {
                    agl = 75;
                    mspd = 200;
                }
            }
            // Bit 67108864 raises every percent by a quarter and mep by half, so mep 100 becomes
            // 150.
            if ((app.btl_chr_flg2[num + app.btl_ply_max] & 67108864) != 0) {
                magi = magi * 125 / 100;
                mspd = mspd * 125 / 100;
                mep = mep * 150 / 100;
                agl = agl * 125 / 100;
                mstr = mstr * 125 / 100;
            }
            // Each percent gains 8 per point of scr_hensu[KEY_DIR_5]; a value of 2 adds 16.
            if (app.scr_flg[142] != 0) {
                magi += app.scr_hensu[KEY_DIR_5] * 8;
                mspd += app.scr_hensu[KEY_DIR_5] * 8;
                mep += app.scr_hensu[KEY_DIR_5] * 8;
                agl += app.scr_hensu[KEY_DIR_5] * 8;
                mstr += app.scr_hensu[KEY_DIR_5] * 8;
            }
            // The 134217728 variant clears column 9 to -1 and cuts HP to 10 percent when the base
            // is at least 10; a base of 5000 gives 500. Column 9 being -1 then forces agl to 100
            // below.
            if ((app.btl_chr_flg2[num + app.btl_ply_max] & 134217728) != 0) {
                app.monster_dat_tbl[num][9] = -1;
                if (para_base_mhp >= 10) {
                    mep = 10;
                }
            }
            if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 ||
                app.scr_hensu[317] == 999) {
                agl = mep = mspd = magi = mep = 100;
                if (para_base_mhp == 0) {
                    para_base_mhp = 9999999;
                }
            }
            if (app.scr_flg[29] != 0 && app.scr_hensu[317] == 60) {
                magi = 1000000;
                mspd = 1000000;
                mep = 2000000;
                agl = 10000;
                mstr = 100000;
            }
            if (app.monster_dat_tbl[num][9] == -1) {
                agl = 100;
            }
            mon_zukan_set(app, app.now_monster_group_tbl[chrno], 1);
            app.btl_chr_scale_kp[num + app.btl_ply_max, 0] = app.btl_chr_scale[num + app.btl_ply_max, 0];
            app.btl_chr_scale_kp[num + app.btl_ply_max, 1] = app.btl_chr_scale[num + app.btl_ply_max, 1];
            app.btl_chr_scale_kp[num + app.btl_ply_max, 2] = app.btl_chr_scale[num + app.btl_ply_max, 2];
            // Side 1 is the enemy side. HP is base times mep percent: a base of 300 multiplied by
            // 100 is 30000, and at 150 percent that gives 45000. i carries the type, which becomes
            // 7 for a giant.
            btl_chr_make(app, 1, para_base_mhp * mep / 100, para_base_mhp * mep / 100,
                para_base_msp * magi / 100, para_base_msp * magi / 100,
                app.monster_dat_tbl[num][8] * mstr / 100, app.monster_dat_tbl[num][8] * mstr / 100,
                app.monster_dat_tbl[num][9] * agl / 100, 0, app.monster_dat_tbl[num][10] * magi / 100,
                app.monster_dat_tbl[num][11] * magi / 100 * 100 / 100, para_base_spd * mspd / 100,
                app.monster_dat_tbl[num][0], 0, 0, i, areano, 0, app.monster_dat_tbl[num][21]);
            area_emy_idx_set(app, areano, app.btl_chr_max - 1, app.monster_dat_tbl[num][1]);
            app.btl_emy_no[num] = app.now_monster_group_tbl[chrno];
            // A nonzero column KEY_DIR_6 selects skill table entry value minus 1.
            i = app.monster_dat_tbl[num][KEY_DIR_6] - 1;
            if (app.monster_dat_tbl[num][KEY_DIR_6] != 0) {
                monster_skill_tbl_set(app, num, i, 5);
            }
            // When scr_hensu[299] reaches KEY_DIR_20, the level comes from est_fast_lv_tbl plus
            // scr_hensu[89]. Every matching est_boss_data triple then overrides it, and the last
            // match wins.
            if (app.scr_hensu[299] >= KEY_DIR_20) {
                app.btl_emy_lv[num] = (short)(est_fast_lv_tbl[app.scr_hensu[97]] + app.scr_hensu[89]);
                int k = 0;
                while (k < est_boss_data.Length / 3) {
                    if (est_boss_data[(k * 3)] == app.btl_emy_no[num]) {
                        app.btl_emy_lv[num] = est_boss_data[k * 3 + 2];
                        if (est_boss_data[k * 3 + 1] == 2) {
                            app.btl_emy_lv[num] += app.scr_hensu[89];
                        }
                    }
                    k++;
                }
            }
            app.btl_mst_thk[num] = (short)app.monster_dat_tbl[num][KEY_DIR_5];
            // Walks the chance/target pairs of the monster's targeting row and stops at the first
            // pair whose percent roll succeeds; the loop has no other exit.
            for(i = 0; ;i += 2){
                int rnd = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[num]][0]][i];
                if (srnd(app) % 100 < rnd) {
                    break;
                }
            }
            app.btl_mst_tag_thk[num] = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[num]][0]][i + 1];
            app.btl_mst_zoku[num] = (sbyte)app.monster_dat_tbl[num][KEY_DIR_SC_DN];
            jskill_chk(app, num + app.btl_ply_max);
            app.btl_mst_max++;
            app.fast_emy_num++;
        }

        // Positions, sizes and camera state must be set before the turn queue is built from
        // btl_chr_max characters.
        btl_chr_pos_set(app);
        obj_size_set(app);
        btl_cam_alpha_tra_reset(app, 0);
        que_tbl_fset(app, 0, 0, app.btl_chr_max);
        // The base turn time is the mean agility of the first and last characters in the queue.
        app.btl_act_stn_time = (short)((app.btl_chr_agl[app.btl_act_que_tbl[0]] + app.btl_chr_agl[app.btl_act_que_tbl[app.btl_chr_max - 1]]) / 2);
        for (chrno = 0; chrno < app.btl_chr_max; chrno++) {
            // Every character's time counter starts at the base time times KEY_DIR_6. The extra
            // srnd call advances the random sequence once per character.
            app.btl_act_que_time_cnt[chrno] = app.btl_act_stn_time * KEY_DIR_6;
            srnd(app);
            if (chrno < app.btl_ply_max && app.scr_hensu[269 + chrno] != -1) {
                int oofs = 0;
                // oofs is reset for each weapon, so a weapon with no match gets aura level 0.
                int arr_max = aura_dam_up_tbl.Length;
                int weps = get_wep_soubi_max(app);
                // For each weapon, parameter 58 selects the first aura level whose aura_dam_up_tbl
                // entry is at least that value; a value of 0 leaves level 0.
                for (int wepno = 0; wepno < weps; wepno++) {
                    oofs = 0;
                    int wep_atr = get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + chrno], wepno), 58);
                    if (wep_atr != 0) {
                        for (int lvl = 0; lvl < arr_max; lvl++) {
                            if (wep_atr <= aura_dam_up_tbl[lvl]) {
                                oofs = lvl;
                                break;
                            }
                        }
                    }
                    btl_aura_set(app, chrno, wepno, oofs);
                    app.btl_chr_use_wep_flg[chrno, wepno] = false;
                    app.btl_efe_obj_wep_aura[chrno, wepno] = null;
                }
            }
        }
        // staningTime is srnd % 100 and is compared with emyft to pick the opening.
        int staningTime = srnd(app) % 100;
        int emyft = 0;
        // emyft is normally 10. A weapon's KEY_DIR_18 chance sets it to staningTime+1, which
        // guarantees a preemptive attack. Without btl_esc_flg, on a retry, or when the battle will
        // be skipped, -200 rules out both openings.
        if (app.btl_esc_flg && app.btl_retry_flg == 0 &&
            app.btl_short_cut_num < KEY_DIR_2) {
            emyft = 10;
            for (int ml = 0; ml < app.btl_ply_max; ml++) {
                int wep_param = get_wep_param_chk(app,
                    get_chr_wep_param_no(app, app.scr_hensu[269 + ml], app.btl_chr_now_wep_idx[ml]), KEY_DIR_18);
                if (wep_param != 0 && srnd(app) % 100 < wep_param) {
                    emyft = staningTime + 1;
                    break;
                }
            }
        }else {
            emyft = -200;
        }
        // A retry repeats the earlier opening by placing staningTime just below or just above
        // emyft.
        if (app.btl_retry_flg != 0) {
            if (app.sensei_flg) {
                staningTime = emyft - 1;
            }else if (app.fuiuchi_flg) {
                staningTime = emyft + 1;
            }
        }
        // With emyft 10, rolls 0 to 9 give a preemptive attack and 10 or 11 give a surprise attack
        // unless a giant is present; other rolls start normally.
        if (staningTime < emyft) {
            btl_que_tbl_set(app, 1);
            if (japan) {
                btl_msg_log_set(app, string.Empty, "先制攻撃！", KEY_DIR_6);
            }else {
                btl_msg_log_set(app, string.Empty,  "Preemptive attack!", KEY_DIR_6);
            }
            app.sensei_flg = true;
        }else if (staningTime < emyft + 2 && !app.big_emy_flg) {
            btl_que_tbl_set(app, 2);
            if (japan) {
                btl_msg_log_set(app, string.Empty, "不意をつかれた！", KEY_DIR_6);
            }else {
                btl_msg_log_set(app, string.Empty, "Surprise attack!", KEY_DIR_6);
            }
            app.fuiuchi_flg = true;
        }else {
            btl_que_tbl_set(app, 0);
        }

        act_tbl_copy(app);
        // After any variant, the party's equipment check 260 raises strength by KEY_DIR_2 percent
        // against a giant, and check 261 raises agility otherwise. The kept copies are updated to
        // match.
        if (app.emy_heni_flg) {
            if (app.big_emy_flg) {
                int eq;
                for (eq = 0; eq < app.btl_ply_max; eq++) {
                    if (chr_soubi_chk(app, eq, 260) != 0) {
                        app.btl_chr_str[eq] += (short)(app.btl_chr_str[eq] * KEY_DIR_2 / 100);
                        app.btl_chr_str_keep[eq] = app.btl_chr_str[eq];
                    }
                }

            }else {
                for (int eq = 0; eq < app.btl_ply_max; eq++) {
                    if (chr_soubi_chk(app, eq, 261) != 0) {
                        app.btl_chr_agl[eq] += (short)(app.btl_chr_agl[eq] * KEY_DIR_2 / 100);
                        app.btl_chr_agl_keep[eq] = app.btl_chr_agl[eq];
                    }
                }
            }
        }
        app.result_start_flg = false;
        app.btl_menu_move_time = 0;
        app.btl_com_roll_time = 0;
        app.btl_com_roll_idx = 0;
        app.btl_pha = 0;
        // Resolves the battle at once: every enemy is killed with bit 32 cleared from btl_chr_flg
        // (since -33 masks it out), the phase jumps to 5 and gold and experience rates are set to
        // 1.
        if (app.btl_short_cut_num >= KEY_DIR_2) {
            btl_data_ini(app);
            for (chrno = app.btl_ply_max; chrno < app.btl_chr_max; chrno++) {
                btl_death_set(app, chrno, 1);
                app.btl_chr_flg[chrno] &= -33;
            }
            app.btldeathTime = 0;
            shared_data.btl_scr_ofs_x = 0;
            shared_data.btl_scr_ofs_spd = 0;
            app.btl_pha = 5;
            btl_msg_log_clear(app);
            app.kibako_set_flg = false;
            app.kibako_open_flg = false;
            app.takara_num = 0;
            app.sftKeyChg2 = 0;
            app.get_gold_late2 = app.get_gold_late = app.get_exp_late = app.get_exp_late2 = 1;
        }
        app.sync_time = 80;
        app.command_ini_wait_time = 4;
        GSYS.res_unload_req_flg = 1;
        app.gamPha = 77;
        // Clears the 960 by 640 screen to colour 0 before drawing the loading screen.
        __setColor(app, 0);_fillRect(0, 0, 960, 640);
        draw_now_loading(app, app.sysTim, icade_col_par_get());
    }
    /// <summary>
    /// Chooses the opening camera path and music from the flags pha_btl_ini2 left, resets camera
    /// and motion state, and creates the per-character target markers.
    /// </summary>
    void pha_btl_ini3(GameLib app) {
        app.gamPha = KEY_DIR_20;
        app.btl_start_mov_wait = 0;
        if (app.btl_retry_flg == 0) {
            btl_voi_data_set(app, app.scr_hensu[317]);
        }
        app.btl_in_voi_req_flg = false;
        // The voice request is raised only after a surprise attack.
        if (app.fuiuchi_flg) {
            app.btl_in_voi_req_flg = true;
        }
        app.btl_gcam_type = -1;
        app._up = new Vector3(0f, 1f, 0f);

        // A skipped battle gets a single camera shot, and other cases get a two-step path; the
        // five listed encounter numbers use their own fixed pair.
        if (app.btl_short_cut_num >= KEY_DIR_2) {
            if (!app.big_emy_flg) {
                set_3d_camera(app, 0, 0, 0, 0);
            }else {
                set_3d_camera(app, KEY_DIR_SC_UP, 0, 0, 0);
            }
        }else if (app.scr_hensu[317] == 76 || app.scr_hensu[317] == 78 || app.scr_hensu[317] == 79 || app.scr_hensu[317] == 80 || app.scr_hensu[317] == 81) {
            set_3d_camera(app, KEY_DIR_11, 0, 0, 0);
            set_3d_camera(app, KEY_DIR_12, 1, KEY_DIR_26, 1);
        }else if (!app.big_emy_flg) {
            if (!app.middle_emy_flg) {
                set_3d_camera(app, 5, 0, 0, 0);
                set_3d_camera(app, 4, 1, 70, 5);
            }else {
                set_3d_camera(app, KEY_DIR_10, 0, 0, 0);
                set_3d_camera(app, KEY_DIR_9, 1, 70, 5);
            }
            // The last shot depends on back_cnt being 0 and emy_wlong_chk returning 0.
            if (app.back_cnt == 0 && emy_wlong_chk(app) == 0) {
                set_3d_camera(app, KEY_DIR_13, 1, KEY_DIR_16, 70);
            }else {
                set_3d_camera(app, 0, 1, KEY_DIR_16, 70);
            }
            app.btl_start_mov_time = 75;
        }else {
            set_3d_camera(app, KEY_DIR_SC_DN, 0, 0, 0);
            set_3d_camera(app, KEY_DIR_SC_UP, 1, KEY_DIR_26, 5);
        }
        btl_default_cam_type_get(app, 0);
        app.btl_start_mov = true;
        app.gcam_angle = 4f;
        app.gcam_angle_add = -0.01f;
        app.chr_move_flg = false;
        app.kp_ye_cam = new Vector3(0, 0, 0);
        player_move_flg = 0;
        GSYS.btl_release_tex_flg2 = false;
        btl_chr_icade_reset(app);
        // Party members with any status bit in 40704, or with HP below a fifth of the maximum,
        // start in motion 6; a maximum of 500 means below 100.
        for (int i = 0; i < app.btl_ply_max; i++) {
            if ((app.btl_chr_stat[i] & 40704) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5) {
                btl_animation_req(app.scr_hensu[269 + i], 6, 0f, 2);
                obj_ani_end_set(app, motion_chg_chk(app, i, 0), 0 + app.scr_hensu[269 + i], 0);
            }
        }
        // Markers are created only on a first try, named efe_tag plus the character index, found
        // by that name and hidden. A retry keeps the existing entries.
        if (app.btl_retry_flg == 0) {
            for (int i = 0; i < app.btl_chr_max; i++) {
                string s = string.Format("efe_tag{0}", i);
                efe_particle_set(177, 0f, 0f, 0f, 0f, 1f, 1f, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), s);
                app.btl_efe_obj_id_tag[i] = GameObject.Find(s);
                app.btl_efe_obj_id_tag[i].active = false;
            }
        }

        // Collecting, waiting for finalizers and collecting again also frees objects released by
        // those finalizers.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        draw_now_loading(app, app.sysTim, icade_col_par_get());
        GSYS.res_unload_req_flg = 1;
        // The previous music number is saved before the battle music is requested.
        app.bk_bgm2 = (sbyte)shared_data.bgm_no;
        int tbl_max = btl_bgm_bos_tbl.GetLength(0);
        int num;
        // Linear search for the encounter in btl_bgm_bos_tbl; with an empty table tbl_max is 0 and
        // music 1 is used.
        for (num = 0; num < tbl_max; num++) {
            if (btl_bgm_bos_tbl[num, 0] == app.scr_hensu[317]) {
                break;
            }
        }
        if (num < tbl_max) {
            bgm_req(app, btl_bgm_bos_tbl[num, 1]);
            app.keep_bgm_no = (sbyte)btl_bgm_bos_tbl[num, 1];
        }else {
            bgm_req(app, 1);
            app.keep_bgm_no = 1;
        }
        app.now_loading_type = 0;
    }
}
