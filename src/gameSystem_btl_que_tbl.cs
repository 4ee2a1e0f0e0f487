/*
 * Manages turn order in battle. Each character has a time count, and que_tbl_move_chk lowers it
 * every tick by a speed derived from agility. que_tbl_reset then re-sorts btl_act_que_tbl so that
 * slot 0 holds the character who acts next. When a living character's count reaches zero,
 * act_que_time_cnt_zero_chk raises act_chr_flg, which stops the ticking until that action is
 * handled; act_time_ini staggers the starting counts. The *_dat_set methods stage the front
 * character's attack, skill or item by writing phase, timing and flag fields on the shared
 * GameLib. In drawing mode que_tbl_move_chk shows the queue as icons along a bar, while
 * btl_chr_img_init and btl_chr_img_set manage battle images, scene objects and the six-slot image
 * table.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Scene object held here: btl_chr_img_init destroys it and writes null back, so the next
    /// battle starts without it.
    /// </summary>
    public UnityEngine.Object gcam_w;
    // The mark (pattern) of each enemy place in the position map and the action queue.
    public int[] emy_ico_ptn_tbl = { 84, 85, 86, 87, 88, 89 };
    /// <summary>
    /// Tears down the battle visuals. It deletes fixed images, frees all six mst_img_tbl slots by
    /// writing -1 (which btl_chr_img_set treats as free), and removes object and texture records by
    /// index ranges. Every stored effect object is destroyed and its reference nulled, so the null
    /// checks here and in later passes skip it.
    /// </summary>
    private void btl_chr_img_init(GameLib app) {
        image_delete(app, KEY_DIR_3);
        image_delete(app, KEY_DIR_4);
        image_delete(app, KEY_DIR_18);
        image_delete(app, 7);
        image_delete(app, KEY_DIR_23);
        for (int w = 0; w < 6; w++) {
            image_delete(app, KEY_DIR_9 + w);
        }
        for (int w = 0; w < 6; w++) {
            app.mst_img_tbl[w] = -1;
        }
        for (int w = 0; w < 6; w++) {
            // Records 0+w (and 61+w unless shadows are in use) are removed only for w at or above
            // sys_save[KEY_DIR_29]; lower ones stay. With a value of 4, for example, only w = 4
            // and 5 are deleted.
            if (w >= app.sys_save[KEY_DIR_29]) {
                deleteGameObjectRec(0 + w);
                if (!app.shadow_use_flg) {
                    deleteGameObjectRec(61 + w);
                }
            }
            deleteGameObjectRec(14 + w);
            deleteGameObjectRec(KEY_DIR_8 + w);
            deleteGameObjectRec(KEY_DIR_16 + w);
            deleteGameObjectRec(KEY_DIR_24 + w);
            deleteGameObjectRec(114 + w);
            deleteGameObjectRec(122 + w);
            deleteGameObjectRec(130 + w);
            deleteGameObjectRec(138 + w);
        }
        deleteTexRec(169);
        deleteGameObjectRec(KEY_DIR_ANA_ALL2);
        // Records 8..13, records 69..74 (when shadows are off) and textures 108..113 are removed
        // only while btl_short_cut_num is below KEY_DIR_2.
        if (app.btl_short_cut_num < KEY_DIR_2) {
            for (int k = 0; k < 6; k++) {
                deleteGameObjectRec(8 + k);
                if (!app.shadow_use_flg) {
                    deleteGameObjectRec(69 + k);
                }
                deleteTexRec(108 + k);
            }
        }
        deleteGameObjectRec(KEY_DIR_ANA_ALL3);
        // Each Destroy is followed by a null write, so a second call does not destroy the same
        // object again.
        if (gcam_w != null) {
            UnityEngine.Object.Destroy(gcam_w);
            gcam_w = null;
        }
        for (int w = 0; w < KEY_DIR_20; w++) {
            app.btl_obj_ani_req[w] = null;
        }
        if (app.lboss_gokou_id != null) {
            UnityEngine.Object.Destroy(app.lboss_gokou_id);
            app.lboss_gokou_id = null;
        }
        // The weapon aura objects form a 4 by 4 grid; each cell is checked on its own.
        for (int e = 0; e < 4; e++) {
            for (int r = 0; r < 4; r++) {
                if (app.btl_efe_obj_wep_aura[e, r] != null) {
                    UnityEngine.Object.Destroy(app.btl_efe_obj_wep_aura[e, r]);
                    app.btl_efe_obj_wep_aura[e, r] = null;
                }
            }
        }
        for (int t = 0; t < 10; t++) {
            if (app.btl_efe_obj_id_tag[t] != null) {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_tag[t]);
                app.btl_efe_obj_id_tag[t] = null;
            }
        }
        for (int y = 0; y < 8; y++) {
            if (app.btl_efe_obj_id[y] != null) {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id[y]);
                app.btl_efe_obj_id[y] = null;
            }
            if (app.btl_efe_obj_id_ijou[y] != null) {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[y]);
                app.btl_efe_obj_id_ijou[y] = null;
            }
        }
        for (int w = 0; w < 6; w++) {
            if (app.btl_efe_obj_id_emy[w] != null) {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[w]);
                app.btl_efe_obj_id_emy[w] = null;
            }
        }
        keep_read_tex_name_reset();
    }

    /// <summary>
    /// Returns the image key for a battle image number. A negative number gives KEY_DIR_3.
    /// Otherwise a slot of mst_img_tbl that already holds the number is reused, or the first free
    /// (-1) slot is claimed, and the key is KEY_DIR_9 plus the slot. If all six slots hold other
    /// numbers, the result stays -1.
    /// </summary>
    private short btl_chr_img_set(GameLib app, int img_no, int pal_flg, int idx) {
        int j;
        int nidx;
        short fl;

        fl = -1;
        if (img_no < 0) {
            fl = KEY_DIR_3;
        } else {
            j = 0;
            // With pal_flg 0 the table is searched for the number. Any other pal_flg sets j to 6,
            // which skips the search, so a fresh slot is always claimed.
            if (pal_flg == 0) {
                for (j = 0; j < 6; j++) {
                    if (app.mst_img_tbl[j] == img_no) {
                        break;
                    }
                }
            } else {
                j = 6;
            }
            nidx = 6;
            if (j < nidx) {
                // This is reached only on the pal_flg 0 path, so the pal_flg * 6 term adds nothing
                // here; a match in slot 2 gives KEY_DIR_9 + 2.
                fl = (short) (KEY_DIR_9 + j + pal_flg * 6);
            } else {
                for (j = 0; j < 6; j++) {
                    if (app.mst_img_tbl[j] < 0) {
                        break;
                    }
                }
                if (j < 6) {
                    // Claiming a slot records the number and zeroes the four all_ptn entries of
                    // pattern 412 + slot; for slot 2 those are indices 1656 to 1659.
                    app.mst_img_tbl[j] = (short) img_no;
                    app.all_ptn[(412 + j * 1) * 4] = 0;
                    app.all_ptn[(412 + j * 1) * 4 + 1] = 0;
                    app.all_ptn[(412 + j * 1) * 4 + 2] = 0;
                    app.all_ptn[(412 + j * 1) * 4 + 3] = 0;
                    fl = (short) (KEY_DIR_9 + j);
                }
            }
        }
        return fl;
    }

    /// <summary>
    /// Stages a normal attack by the character at the front of the queue (btl_act_que_tbl[0]). It
    /// sets command 1, phase 4 and the animation timing, marks the actor with flag value 2, and
    /// plays a random start voice.
    /// </summary>
    private void btl_attack_dat_set(GameLib app) {
        int wep_no = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
        app.skillIdxSta = 0;
        app.btlaniTime = app.startbtlaniTime = (KEY_DIR_1);
        app.atk_btl_wait = 5;
        // Auto battle uses shorter fixed timings (start 4, total 9) and no attack wait, and
        // records atk_auto_flg for later code.
        if (app.btl_auto_flg) {
            app.startbtlaniTime = (4);
            app.btlaniTime = (9);
            app.atk_btl_wait = 0;
            app.atk_auto_flg = true;
        } else {
            app.atk_auto_flg = false;
        }
        app.selBtl = 0;
        app.btl_com_dat = 1;
        app.btl_effect = (KEY_DIR_SC_DN);
        app.btl_pha = 4;
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 2;
        // Row 1 of btl_voi_start_tbl holds a pair per voice index: a base, then a count. The voice
        // is the base plus a random value from 0 to count-1, after the KEY_DIR_MAX offset; base 20
        // with count 3 picks 20, 21 or 22.
        voice_req(KEY_DIR_MAX + btl_voi_start_tbl[1,
        chr_voi_idx_get(app, wep_no) * 2] + srnd(app) % btl_voi_start_tbl[1,
                chr_voi_idx_get(app, wep_no) * 2 + 1]);
        // The aura damage bonus for this actor and the current use_wep_idx is copied into
        // btl_keep_aura when the attack is staged.
        app.btl_keep_aura = app.aura_dam_up_num[app.btl_act_que_tbl[0],
                app.use_wep_idx];
    }

    /// <summary>
    /// Stages the skill found in have_item_list[s_idx] on target tag: command 2, phase 4, and flag
    /// value 4 on the actor. que_tbl_move_chk tests that same bit to draw the charge overlay and
    /// the wait marker.
    /// </summary>
    private void btl_skill_use_dat_set(GameLib app, int s_idx, int tag) {
        app.btl_com_dat = 2;
        app.k_skl_idx = app.have_item_list[s_idx];
        app.skillIdxSta = app.have_item_list[s_idx];
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= (1 << 2);
        app.btl_chr_skill[app.btl_act_que_tbl[0]] = app.k_skl_idx;
        app.btl_moji_flg |= (1 << 11);
        app.btlaniTime = (KEY_DIR_SC_UP);
        app.moji_time = (KEY_DIR_1 - 4);
        app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte) tag;
        app.btl_effect = (KEY_DIR_10);
        app.btl_pha = 4;
        int wep;
        wep = app.scr_hensu[269 +
        app.btl_act_que_tbl[0]];
        // For a negative skill index or a skill of type 10 or 11, the actor's current animation
        // ends in motion 6 when any status bit in the 40704 mask is set or HP is below a fifth of
        // its maximum (159 of 800, say). Otherwise it ends in the motion that motion_chg_chk
        // picks.
        if (app.skillIdxSta < 0 || skill_data_tbl[app.skillIdxSta][2] == 11 || skill_data_tbl[app.skillIdxSta][2] == 10) {
            if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 40704) != 0 ||
                    app.btl_chr_hp[app.btl_act_que_tbl[0]] <
                            app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 5) {
                obj_ani_end_set(app, 6,
                        wep, 5);
            } else {
                obj_ani_end_set(app, motion_chg_chk(app,
                        app.btl_act_que_tbl[0], 0), wep, 5);
            }

        }
        // Column 4 minus 10 is the charge wait that que_tbl_move_chk uses, so a value of 10 means
        // no wait: no waiting particle is spawned and non_pos_reset_flg is set instead.
        if (skill_data_tbl[app.skillIdxSta][4] != 10) {
            string game_object_name;
            // The particle is named from the per-character value so that GameObject.Find can fetch
            // it back. The found object is stored in btl_efe_obj_id, which btl_chr_img_init
            // destroys later. The efe_pos values are scaled down by 100 for the particle position.
            game_object_name = string.Format("efe_wait{0}",
                    wep);
            efe_pos_set(app, app.btl_act_que_tbl[0], 1);
            efe_particle_set(0, app.efe_pos[0] / 100f,
                    0f, app.efe_pos[2] / 100f,
                    0f, 1f, 1f,
                    0f,
                    new Vector3(0f, 0f, 0f),
                    new Vector3(0f, 0f, 0f),
                    game_object_name);
            app.btl_efe_obj_id[wep] = GameObject.Find(
                    game_object_name);
        } else {

            app.non_pos_reset_flg = true;
        }
    }

    /// <summary>
    /// Appends to have_item_list each held entry whose id is below no_max and whose item_dat_tbl
    /// column 2 lies in efe_min..efe_max inclusive; the count comes from scr_hensu[1157] and the
    /// ids from scr_hensu[1158] on. have_item_list_max is not reset here, so the caller must clear
    /// it for a fresh list. For example, ids 3, 7 and 12 with no_max 10 and column-2 values 5, 9
    /// and 6 in range 4..6 append only 3.
    /// </summary>
    private void btl_item_list_set(GameLib app, int no_max, int efe_min, int efe_max) {
        for (int s_idx = 0; s_idx < app.scr_hensu[1157]; s_idx++) {
            if (app.scr_hensu[1158 + s_idx] < no_max &&
                    item_dat_tbl[app.scr_hensu[1158 + s_idx]][2] >= efe_min &&
                    item_dat_tbl[app.scr_hensu[1158 + s_idx]][2] <= efe_max) {
                app.have_item_list[app.have_item_list_max] =
                        app.scr_hensu[1158 + s_idx];
                app.have_item_list_max++;
            }
        }
    }

    /// <summary>
    /// With mode 0 this advances the turn clock; with any other mode it draws the queue bar and its
    /// markers. The bar's usable length is 514 + screen_ofx - 83 pixels (431 when screen_ofx is 0).
    /// Each icon's x offset is that length times the character's count, divided by the full count
    /// btl_act_stn_time * KEY_DIR_6.
    /// </summary>
    private void que_tbl_move_chk(GameLib app, int mode) {
        int j;
        int tag1;
        int k;
        int cnt;
        int l;
        int ax;
        int ay;
        int bx;
        int by;
        int mess_wait;
        int mess_time;
        bool ima_action_chr_flg;
        ima_action_chr_flg = false;
        // The bar rectangle follows the screen offset: it spans the visible width (514 plus both
        // side offsets) and is 86 pixels high.
        ax = -screen_ofx;
        ay = 554 + screen_ofy;
        bx = 514 + screen_ofx * 2;
        by = 86;
        // The two-tone background, its border patterns and the window frame are drawn only in
        // drawing mode; req_col2 is saved and restored around the fills.
        if (mode != 0) {
            Color s_col;
            s_col = req_col2;
            setColor(0x582273);
            fillRect_half(ax + 58, ay, bx - 58, by, KEY_DIR_ANA_ALL);
            setColor(0x3C0063);
            fillRect_half(ax, ay, 58, by, KEY_DIR_ANA_ALL);
            req_col2 = s_col;
            draw_ptn_sub(app, 78,
                    ax, ay + KEY_DIR_27, bx * 100 / 4, 100, 0);
            draw_ptn_sub(app, 77, ax + KEY_DIR_MAX, ay,
                    100,
                    by * 100 / 4, 0);
            window_draw(app, ax, ay, bx, by, 1, 11,
                    100);
        }

        // Ticking runs only while nobody is acting and kakure_end_flg is clear. Each pass first
        // checks whether someone is already ready. If not, every living character without flag bit
        // 24 loses its speed from its count, clamped at 0.
        if (!app.act_chr_flg && !app.kakure_end_flg && mode == 0) {
            cnt = 0;
            while (true) {
                ima_action_chr_flg = act_que_time_cnt_zero_chk(app);
                if (ima_action_chr_flg == false) {
                    for (j = 0; j < app.btl_chr_max; j++) {
                        if (app.btl_chr_hp[j] > 0 &&
                                (app.btl_chr_flg[j] & (1 << 24)) == 0) {
                            // Speed = agility + agl2 + agility × total add percent / 100; for
                            // example 50 + 10 + 50×20/100 = 70. Flag bit 29 or 27 doubles it
                            // (140). A rev bonus then adds a tenth, 1/KEY_DIR_6 or a fifth
                            // depending on the rev type; type 3 gives 140 + 28 = 168.
                            k = app.btl_chr_agl[j] + app.btl_chr_agl2[j] +
                                    app.btl_chr_agl[j] *
                                            (app.btl_chr_add_agl[j] + app.btl_chr_add_agl2[j])
                                            / 100;
                            if ((app.btl_chr_flg[j] & (1 << 29)) != 0) {
                                k += k;
                            } else if ((app.btl_chr_flg[j] & (1 << 27)) != 0) {
                                k += k;
                            }
                            if ((app.btl_chr_flg3[j] & 1 << 16) != 0) {
                                int rev_idx;
                                rev_idx = get_rev_type_no(app, app.scr_hensu[269 + j],
                                        app.now_rev_idx[j]);
                                if (rev_idx == 0) {
                                    k += k / 10;
                                } else if (rev_idx == 2 || rev_idx == 1) {
                                    k += k / KEY_DIR_6;
                                } else if (rev_idx == 3) {
                                    k += k / 5;
                                }
                            }
                            app.btl_act_que_time_cnt[j] -= k;
                            if (app.btl_act_que_time_cnt[j] <= 0) {
                                app.btl_act_que_time_cnt[j] = 0;
                            }
                        }
                    }
                    if (app.btl_pha_wait > 0) {
                        app.btl_pha_wait--;
                    }
                    // The return value is ignored, but a count that reached zero in this pass
                    // still sets act_chr_flg, which ends the loop below.
                    act_que_time_cnt_zero_chk(app);
                }

                que_tbl_reset(app);
                // Outside auto battle, one tick runs per call. In auto battle the loop keeps
                // ticking until someone is ready, and after 201 passes act_chr_flg is forced,
                // which bounds the work done in one call.
                if (app.act_chr_flg || ima_action_chr_flg || !app.btl_auto_flg) {
                    break;
                }

                cnt++;
                if (cnt > 200) {
                    app.act_chr_flg = true;
                    break;
                }
            }
        }

        if (mode != 0) {
            // Full count that fills the bar; every count is scaled against it.
            mess_time = app.btl_act_stn_time * KEY_DIR_6;
            // Icons are drawn from the back of the queue to the front, so the next actor's icon is
            // drawn last and ends up on top.
            for (j = app.btl_chr_max - 1; j >= 0; j--) {
                if (app.btl_chr_hp[app.btl_act_que_tbl[j]] > 0) {
                    // Example: length 431, full count 600 and count 300 give an x offset of 215.
                    // Counts above the full count are clamped to the bar end.
                    l = (514 + screen_ofx - 7 - 76) *
                            app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] / mess_time;
                    if (l > 514 + screen_ofx - 7 - 76) {
                        l = 514 + screen_ofx - 7 - 76;
                    }
                    // Indices below btl_ply_max are players, drawn with pattern 70 plus their
                    // per-character value. The rest are enemies, drawn as frame 74 with an emblem
                    // chosen through emy_ico_ptn_idx_tbl by their area minus 4.
                    if (app.btl_act_que_tbl[j] < app.btl_ply_max) {
                        draw_ptn(app, 70 +
                                app.scr_hensu[269 + app.btl_act_que_tbl[j]],
                                ax + l + (KEY_DIR_1 - 2), ay + 2);
                        // Pattern 76 overlays any icon whose flag value 4 is set (a staged skill),
                        // except the front entry.
                        if ((app.btl_chr_flg[app.btl_act_que_tbl[j]] & 4) != 0 &&
                                j != 0) {
                            draw_ptn(app, 76, ax + l + (KEY_DIR_1 - 2), ay + 2);
                        }
                    } else {
                        draw_ptn(app, 74,
                                ax + l + (KEY_DIR_1 - 2), ay + KEY_DIR_28);
                        draw_ptn_sub(app, emy_ico_ptn_tbl[emy_ico_ptn_idx_tbl[
                                app.btl_chr_area[app.btl_act_que_tbl[j]] -
                                4]], ax + l + (KEY_DIR_1 - 2) + 7,
                                ay + KEY_DIR_28 + 7, 100, 100, 0);
                        if ((app.btl_chr_flg[app.btl_act_que_tbl[j]] & 4) != 0 &&
                                j != 0) {
                            draw_ptn(app, 76, ax + l + (KEY_DIR_1 - 2), ay + KEY_DIR_28);
                        }
                    }
                }
            }

            // In phases 4, 6 and 7, when a target is chosen, every queued character found among
            // the 900 btl_tag_set_tbl entries gets a blinking marker. Pattern 75 shows while
            // sysTim modulo KEY_DIR_SC_UP is below 6.
            if (app.btl_pha == 7 || app.btl_pha == 6 ||
                    app.btl_pha == 4) {
                if (app.Attack_Target != -1) {
                    // Queue positions from btl_chr_max - btl_chr_death - 1 down to 0 are searched.
                    // The linear search stops at the first match, and tag1 reaching 900 means the
                    // character is not targeted.
                    for (j = app.btl_chr_max - app.btl_chr_death - 1; j >= 0; j--) {
                        for (tag1 = 0; tag1 < 900; tag1++) {
                            if (app.btl_act_que_tbl[j] == app.btl_tag_set_tbl[tag1]) {
                                break;
                            }
                        }
                        if (tag1 < 900) {
                            k = (514 + screen_ofx - 7 - 76) *
                                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] / mess_time;
                            if (k > 514 + screen_ofx - 7 - 76) {
                                k = 514 + screen_ofx - 7 - 76;
                            }
                            if (app.btl_act_que_tbl[j] < app.btl_ply_max) {
                                draw_ptn(app, 70 + app.
                                        scr_hensu[269 + app.btl_act_que_tbl[j]], ax + k +
                                        (KEY_DIR_1 - 2), ay + 4);
                                if (app.sysTim % KEY_DIR_SC_UP < 6) {
                                    draw_ptn(app, 75, ax + k + (KEY_DIR_1 - 2), ay + 2);
                                }
                            } else {
                                draw_ptn(app, 74,
                                        ax + k + (KEY_DIR_1 - 2), ay + KEY_DIR_28);
                                draw_ptn_sub(app, emy_ico_ptn_tbl[
                                emy_ico_ptn_idx_tbl[app.btl_chr_area[
                                app.btl_act_que_tbl[j]] - 4]], ax + k +
                                        (KEY_DIR_1 - 2) + 7, ay + KEY_DIR_28 + 7, 100, 100, 0);
                                if (app.sysTim % KEY_DIR_SC_UP < 6) {
                                    draw_ptn(app, 75, ax + k + (KEY_DIR_1 - 2),
                                            ay + KEY_DIR_28);
                                }
                            }
                        }
                    }
                }
                // When the front character is a player with a staged skill and the phase is not 4,
                // a blinking pattern 105 marks how far along the bar the skill's charge wait
                // reaches.
                if (app.btl_act_que_tbl[0] < app.btl_ply_max &&
                        (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) != 0 &&
                        app.btl_pha != 4) {
                    // Uses the same speed formula as the tick above, except that flag bit 29 adds
                    // 60% here instead of doubling.
                    k = app.btl_chr_agl[app.btl_act_que_tbl[0]] +
                            app.btl_chr_agl2[app.btl_act_que_tbl[0]] +
                            app.btl_chr_agl[app.btl_act_que_tbl[0]] *
                                    (app.btl_chr_add_agl[app.btl_act_que_tbl[0]] +
                                            app.btl_chr_add_agl2[
                                            app.btl_act_que_tbl[0]]) / 100;
                    if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & (1 << 29)) != 0) {
                        k += k * 6 / 10;
                    } else if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & (1 << 27)) !=
                            0) {
                        k += k;
                    }

                    if ((app.btl_chr_flg3[app.btl_act_que_tbl[0]] & 1 << 16) != 0) {
                        int rev_idx;
                        rev_idx = get_rev_type_no(app,
                                app.scr_hensu[269 + app.btl_act_que_tbl[0]],
                                app.now_rev_idx[app.btl_act_que_tbl[0]]);
                        if (rev_idx == 0) {
                            k += k / 10;
                        } else if (rev_idx == 2 || rev_idx == 1) {
                            k += k / KEY_DIR_6;
                        } else if (rev_idx == 3) {
                            k += k / 5;
                        }
                    }
                    // Skill indices from 201 up have no charge wait. Otherwise column 4 minus 10
                    // is the wait in tenths of the full count. A non-zero weapon KEY_DIR_17
                    // parameter cuts it by that percentage, and the result is clamped at 0.
                    if (app.skillIdxSta >= 201) {
                        mess_wait = 0;
                    } else {
                        mess_wait = skill_data_tbl[app.skillIdxSta][4] -
                                10;
                        if (app.btl_act_que_tbl[0] < app.btl_ply_max && mess_wait > 0) {
                            int bola_wep_param;
                            bola_wep_param = get_wep_param_chk(app, get_chr_wep_param_no(app,
                                    app.scr_hensu[269 + app.btl_act_que_tbl[0]],
                                    app.btl_chr_now_wep_idx[app.btl_act_que_tbl[0]]),
                                    KEY_DIR_17);
                            if (bola_wep_param != 0) {
                                mess_wait -= mess_wait * bola_wep_param / 100;
                                if (mess_wait < 0) {
                                    mess_wait = 0;
                                }
                            }
                        }

                        // Example: column 4 = 15 gives 5, a parameter of 20 cuts it to 4, and with
                        // a full count of 600 that becomes 240 count units.
                        mess_wait = mess_wait * (app.btl_act_stn_time * KEY_DIR_6) / 10;
                    }

                    // One tick of the actor's speed is subtracted (240 - 70 = 170). The count is
                    // then converted to pixels like the icons (431×170/600 = 122) and kept at
                    // least KEY_DIR_SC_UP pixels short of the bar end.
                    mess_wait -= k;
                    if (mess_wait < 0) {
                        mess_wait = 0;
                    }

                    mess_wait = (514 + screen_ofx - 7 - 76) * mess_wait / mess_time;
                    if (mess_wait > 514 + screen_ofx - 7 - 76 - KEY_DIR_SC_UP) {
                        mess_wait = 514 + screen_ofx - 7 - 76 - KEY_DIR_SC_UP;
                    }

                    if (app.sysTim % KEY_DIR_SC_UP < 6) {
                        draw_ptn(app, 105, ax + mess_wait, ay - 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first player index whose brave_target_idx equals idx. With no match it returns
    /// 0, which looks the same as a match on player 0.
    /// </summary>
    private int brave_hatudou_chr_get(GameLib app, int idx) {
        int i;
        int result = 0;
        for (i = 0; i < app.btl_ply_max; i++) {
            if (app.brave_target_idx[i] == idx) {
                result = i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Finds the lowest-indexed living character whose count is at or below zero, clamps it to 0,
    /// rebuilds the queue and sets act_chr_flg. Only the first such character is handled per call;
    /// the return value tells whether one was found.
    /// </summary>
    private bool act_que_time_cnt_zero_chk(GameLib app) {
        int i;
        bool result = false;
        for (i = 0; i < app.btl_chr_max; i++) {
            if (app.btl_chr_hp[i] > 0 && app.btl_act_que_time_cnt[i] <= 0) {
                app.btl_act_que_time_cnt[i] = 0;
                que_tbl_reset(app);
                app.act_chr_flg = true;
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Rebuilds btl_act_que_tbl as an insertion sort of living characters by ascending time count,
    /// so slot 0 is the next to act. Equal counts keep index order because the shift stops at an
    /// equal entry; counts 300, 100, 300 for characters 0..2 give 1, 0, 2.
    /// </summary>
    private void que_tbl_reset(GameLib app) {
        int i, j;
        int g_cnt = 1;
        // While a tutorial wait is active, the queue is left untouched.
        if (app.scr_btl_wait_idx != -1 && app.btl_tut_flg != 0) {
            return;
        }
        // If no character is alive, slot 0 stays -1. Only as many slots as there are living
        // characters are written; later slots keep their old contents.
        app.btl_act_que_tbl[0] = -1;
        for (i = 0; i < app.btl_chr_max; i++) {
            if (app.btl_chr_hp[i] > 0) {
                if (app.btl_act_que_tbl[0] == -1) {
                    app.btl_act_que_tbl[0] = (short) i;
                } else {
                    for (j = g_cnt - 1; j >= 0; j--) {
                        if (app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] ==
                                app.btl_act_que_time_cnt[i]) {
                            break;
                        } else if (app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] >
                                app.btl_act_que_time_cnt[i]) {
                            app.btl_act_que_tbl[j + 1] = app.btl_act_que_tbl[j];
                        } else {
                            break;
                        }
                    }
                    // j is -1 when the loop shifted every entry, which places the character at
                    // slot 0.
                    app.btl_act_que_tbl[j + 1] = (short) i;
                    g_cnt++;
                }
            }
        }
    }

    /// <summary>
    /// Staggers the time counts in current queue order so that icons start spread along the bar. A
    /// scaled count keeps (L - KEY_DIR_SC_DN×j)×100/L percent of its value, where L is the bar
    /// length; the whole percent is computed first and then applied to the count.
    /// </summary>
    private void act_time_ini(GameLib app, int mode) {
        int i;
        // j starts at the size of the larger side minus 1. The first queued player (mode 0) or
        // enemy (mode 1) is therefore pulled furthest toward zero, and each later one less.
        int j = app.btl_ply_max;
        if (app.btl_ply_max < app.btl_emy_max) {
            j = app.btl_emy_max;
        }
        j--;
        if (mode == 0) {
            for (i = 0; i < app.btl_chr_max; i++) {
                if (app.btl_act_que_tbl[i] < app.btl_ply_max) {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = 
                        app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((514 +
                            screen_ofx - 7 - 76 - (KEY_DIR_SC_DN * j)) * 100 / (514 +
                            screen_ofx - 7 - 76)) / 100;
                    j--;
                }
            }
        } else if (mode == 1) {
            for (i = 0; i < app.btl_chr_max; i++) {
                if (app.btl_act_que_tbl[i] >= app.btl_ply_max) {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = 
                        app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((514 +
                            screen_ofx - 7 - 76 - (KEY_DIR_SC_DN * j)) * 100 / (514 +
                            screen_ofx - 7 - 76)) / 100;
                    j--;
                }
            }
        } else if (mode == 2) {
            // Mode 2 sets player counts outright: the first queued player gets 0, and each next
            // one gets KEY_DIR_SC_DN more pixels' worth of the full count. Enemies are then scaled
            // as in mode 1, with j starting at btl_emy_max - 1.
            j = 0;
            for (i = 0; i < app.btl_chr_max; i++) {
                if (app.btl_act_que_tbl[i] < app.btl_ply_max) {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = 
                        app.btl_act_stn_time * KEY_DIR_6 * (KEY_DIR_SC_DN * j) / (514 + screen_ofx -
                            7 - 76);
                    j++;
                }
            }
            j = app.btl_emy_max - 1;
            for (i = 0; i < app.btl_chr_max; i++) {
                if (app.btl_act_que_tbl[i] >= app.btl_ply_max) {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = 
                        app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((514 +
                            screen_ofx - 7 - 76 - (KEY_DIR_SC_DN * j)) * 100 / (514 +
                            screen_ofx - 7 - 76)) / 100;
                    j--;
                }
            }
        } else if (mode == 3) {
            // Mode 3 mirrors mode 2: enemies get absolute counts from 0 upward, and players are
            // scaled with j starting at btl_ply_max - 1.
            j = 0;
            for (i = 0; i < app.btl_chr_max; i++) {
                if (app.btl_act_que_tbl[i] >= app.btl_ply_max) {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = 
                        app.btl_act_stn_time * KEY_DIR_6 * (KEY_DIR_SC_DN * j) / (514 + screen_ofx -
                            7 - 76);
                    j++;
                }
            }
            j = app.btl_ply_max - 1;
            for (i = 0; i < app.btl_chr_max; i++) {
                if (app.btl_act_que_tbl[i] < app.btl_ply_max) {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = 
                        app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((514 +
                            screen_ofx - 7 - 76 - (KEY_DIR_SC_DN * j)) * 100 / (514 +
                            screen_ofx - 7 - 76)) / 100;
                    j--;
                }
            }
        }
    }

    /// <summary>
    /// Counts living enemies whose status has none of the bits in the 265216 mask, plus bit 15 when
    /// mode is non-zero. A negative chr_idx scans every enemy index from btl_ply_max to
    /// btl_chr_max. Otherwise only chr_idx is checked, giving 0 or 1, and always 0 for a player
    /// index.
    /// </summary>
    private int now_action_chr_chk(GameLib app, int chr_idx, int mode) {
        int i;
        int sta;
        int st2;
        int count;
        sta = 265216;
        if (mode != 0) {
            sta |= (1 << 15);
        }

        count = 0;
        if (chr_idx < 0) {
            st2 = app.btl_ply_max;
            chr_idx = app.btl_chr_max;
        } else {
            st2 = chr_idx;
            chr_idx = st2 + 1;
        }
        for (i = st2; i < chr_idx; i++) {
            if (app.btl_chr_hp[i] > 0 && (app.btl_chr_stat[i] & sta) == 0 &&
                    i >= app.btl_ply_max) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Stages the use of have_item_list[i_idx] on target tag: command 3, phase 4 and flag bit 28 on
    /// the actor. One unit of stock is taken from scr_flg[660 + item], and btl_item_use_cnt rises
    /// but is capped at 4.
    /// </summary>
    private void btl_item_use_dat_set(GameLib app, int i_idx, int mode, int tag) {
        int i;
        app.btl_com_dat = 3;
        app.btl_effect = 14;
        app.btl_pha = 4;
        app.btl_item_use_cnt++;
        if (app.btl_item_use_cnt > 4) {
            app.btl_item_use_cnt = 4;
        }
        app.scr_flg[660 + app.have_item_list[i_idx]]--;
        // When the stock reaches 0 for an item below 115, the list is rebuilt by
        // have_item_list_reset.
        if (app.scr_flg[660 + app.have_item_list[i_idx]] == 0 &&
                app.have_item_list[i_idx] < 115) {
            have_item_list_reset(app);
        }

        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 1 << 28;
        app.moji_time = KEY_DIR_6;
        // Mode 0 restores the actor's full alpha and base colour and takes the skill from column 4
        // of the item's effect row. Other modes leave skillIdxSta as it was, and the type check
        // below reads it.
        if (mode == 0) {
            app.btl_chr_alpha[app.btl_act_que_tbl[0]] = 100;
            g3d_col_set_chr(app, app.btl_act_que_tbl[0],
                    app.btl_chr_col[app.btl_act_que_tbl[0], 0],
                    app.btl_chr_col[app.btl_act_que_tbl[0], 1],
                    app.btl_chr_col[app.btl_act_que_tbl[0], 2], 1f, 0);
            app.skillIdxSta = item_effect_no_tbl[app.have_item_list[i_idx]][4];
        } else {
            // btl_damage_point stays -1 unless an effect bit in column 2 matches. They are checked
            // in this order: bit 0 with bit 1, bit 0, bit 1, bit 29 (fixed column 3), bit 23, then
            // bit 20 and bit 18 (column 3 as a percent of the target's max HP or SP).
            app.btl_damage_point = -1;
            if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 1) != 0) {
                if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 2) != 0) {
                    // Each table is indexed by the item's column-2 value minus an offset. Value 14
                    // reads the first entry here, 1 the first HP entry, 9 the first MP entry and 6
                    // the first entry of item_heal_hp_all_add_tbl.
                    app.btl_damage_point =
                            item_heal_hmp_add_tbl[1][item_dat_tbl[app.have_item_list[i_idx]][2] - 14];
                } else {
                    app.btl_damage_point =
                            item_heal_hp_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2] - 1];
                }
            } else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 2) != 0) {
                app.btl_damage_point =
                        item_heal_mp_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2] - 9];
            } else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 1 << 29) !=
                    0) {
                app.btl_damage_point = item_effect_no_tbl[app.have_item_list[i_idx]][3];
            } else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 1 << 23) !=
                    0) {
                app.btl_damage_point =
                        item_heal_hp_all_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2] - 6];
            } else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 1 << 20) !=
                    0) {
                // Example: max HP 800 with a column 3 of 30 gives 240.
                app.btl_damage_point = app.btl_chr_hp_max[tag] *
                        item_effect_no_tbl[app.have_item_list[i_idx]][3] / 100;
            } else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 1 << 18) !=
                    0) {
                app.btl_damage_point = app.btl_chr_sp_max[tag] *
                        item_effect_no_tbl[app.have_item_list[i_idx]][3] / 100;
            }
        }

        // Targets are rebuilt from tag using the item's range in column 1, and Attack_Target
        // becomes the first entry of btl_tag_set_tbl.
        btl_target_reset(app);
        skl_target_set(app, tag, item_effect_no_tbl[app.have_item_list[i_idx]][1]);
        tag_req_wait_set(app, tag);
        app.Attack_Target = (sbyte) app.btl_tag_set_tbl[0];
        // Effects are requested only outside auto battle with sys_save[KEY_DIR_8] at 1; the damage
        // bookkeeping below runs either way.
        if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
            app.btl_acm_mov_wait = KEY_DIR_18;
        }
        // Skills of type 1 or 2 run one pass per hit for atk_length hits, each delayed five frames
        // more than the last.
        if (skill_data_tbl[app.skillIdxSta][2] == 2 ||
                skill_data_tbl[app.skillIdxSta][2] == 1) {
            int atk_length;
            atk_length = skl_atk_num_get(app, app.skillIdxSta,
                    app.btl_chr_hp_write[app.btl_act_que_tbl[0]],
                    app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 0);
            efe_pos_set(app, app.Attack_Target, 0);
            for (i = 0; i < atk_length; i++) {
                if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
                    app.battle_efe_idx = (short) effect_request(
                            item_effect_no_tbl[app.have_item_list[i_idx]][0]
                            , app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                            app.btl_tag_set_tbl[i] + 1,
                            KEY_DIR_20 + i * 5, btl_efe_size_get(app,
                                    app.btl_tag_set_tbl[i]),
                            tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app,
                                    app.Attack_Target));
                }

                app.btl_damage_point = 1;
                // The result of dam_draw_req_sub becomes the hit's value, and its negation
                // accumulates in dam_keep_tbl. After each hit, over_kill_num grows by one whenever
                // that total is at least the target's HP.
                app.btl_damage_point = dam_draw_req_sub(app, app.Attack_Target,
                        app.btl_damage_point, KEY_DIR_21 + i * 5, KEY_DIR_12);
                app.dam_keep_tbl[app.Attack_Target] += app.btl_damage_point *
                        -1;
                if (app.btl_chr_hp[app.Attack_Target] <=
                        app.dam_keep_tbl[app.Attack_Target]) {
                    app.over_kill_num[app.Attack_Target]++;
                }
                if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }
                // The damage number position cycles through 0..6.
                app.dam_draw_position++;
                if (app.dam_draw_position >= 7) {
                    app.dam_draw_position = 0;
                }
            }
        } else if (app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg) {
            // Other types play one effect per target slot that is not -1, at that target's
            // position and delayed by its btl_req_wait_time. battle_efe_idx keeps the last handle
            // that is not -1.
            for (i = 0; i < app.tag_set_idx_max; i++) {
                if ((app.btl_tag_set_tbl[i]) != -1) {
                    app.efe_pos[0] = 0;
                    app.efe_pos[1] = 0;
                    app.efe_pos[2] = 0;
                    efe_pos_set(app, app.btl_tag_set_tbl[i], 0);
                    int hensuu = effect_request(item_effect_no_tbl[app.have_item_list[i_idx]][0]
                    , app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                            app.btl_tag_set_tbl[i] + 1,
                            KEY_DIR_20 + app.btl_req_wait_time[app.btl_tag_set_tbl[i]],
                            btl_efe_size_get(app, app.btl_tag_set_tbl[i]),
                            tag_pos_vec_get(app, app.btl_act_que_tbl[0]),
                            tag_pos_vec_get(app, app.btl_tag_set_tbl[i]));
                    if (hensuu != -1) {
                        app.battle_efe_idx = (short) hensuu;
                    }
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }
            }
            app.not_flip_cnt = 3;
        }
        // The item name written to the log is chosen by the japan flag.
        if (japan) {
            btl_msg_log_set(app, item_nam_tbl[app.have_item_list[i_idx]], string.Empty, -1);
        } else {
            btl_msg_log_set(app, e_item_nam_tbl[app.have_item_list[i_idx]], string.Empty, -1);
        }
    }

    /// <summary>
    /// Returns 122 plus the per-character value for players (a value of 3 gives 125) and -1 for
    /// enemies.
    /// </summary>
    private int get_eishou_efe(GameLib app, int chr_idx) {
        int result = -1;
        if (chr_idx < app.btl_ply_max) {
            result = 122 + app.scr_hensu[269 + chr_idx];
        }
        return result;
    }
}
