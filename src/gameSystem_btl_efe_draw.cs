/*
 * Carries out a battle action against one target for two effect kinds: item use (btl_effect 14)
 * and normal attacks (13 and 20). For items, the effect bits in item_effect_no_tbl are looked up
 * by the used item's type. These bits pick one outcome: a drawn number, a status change, a revival
 * or an inspection hand-off. Most paths end by setting btl_pha to 32. For attacks, a loop runs
 * nor_atk_num hits, drawing each hit's damage, adding it to dam_keep_tbl and applying weapon,
 * equipment and break-combo side effects. Indices below btl_ply_max are party members, the rest
 * are monsters offset by btl_ply_max, and btl_act_que_tbl[0] is the acting character, which
 * btl_skl_act_cha_get also returns.
 */
using UnityEngine;

public partial class gameSystem
{
    // What each item does in battle: {0, range (skl_target_set), effect bits, amount, skill}. The herb
    // and the potion heal one member's HP (bit 1, item_heal_hp_add_tbl by their item type), the water
    // one member's SP (bit 2, item_heal_mp_add_tbl).
    public int[][] item_effect_no_tbl = {
        new int[] { 0, 0, 1, 0, 0 }, new int[] { 0, 0, 1, 0, 0 }, new int[] { 0, 0, 2, 0, 0 } };
    /// <summary>
    /// Handles one target idx and does nothing unless the gate below passes and btl_effect is 14,
    /// 13 or 20. It reads and writes many GameLib battle fields, and the phase it leaves in btl_pha
    /// decides what runs next.
    /// </summary>
    private void btl_efe_draw(GameLib app, int idx)
    {
        int prv;
        int fore;
        int Damage_Point;
        int WAZA_drawX;
        int WAZA_drawY;
        int ATari_cnt;
        // Delay handed to each drawn number. It starts at keep_atk_wait, grows by 5 per drawn hit
        // and by 8 more on chained or critical hits, so successive numbers get later start times.
        int er_cnt = app.keep_atk_wait;
        
        // Percentage applied to item amounts. At 100 it leaves them unchanged, and a party-member
        // user's weapon parameter 36 is added on top.
        int DRAW_SPD = 100;
        int Item_Status;
        // The block is skipped only when all six hold at once: btlemyTime is nonzero, the actor is
        // a monster, the target has no HP left, the target is a monster, auto battle is off and
        // sys_save[22] is nonzero. Any one failing condition lets the effect run.
        if (app.btlemyTime == 0 || app.btl_act_que_tbl[0] < app.btl_ply_max || app.btl_chr_hp[idx] > 0 || idx < app.btl_ply_max || app.btl_auto_flg == true || app.sys_save[22] == 0)
        {
            WAZA_drawX = app.btl_chr_down_x[idx];
            WAZA_drawY = app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1);
            switch (app.btl_effect)
            {
                case 14:
                    // Item effects apply only on animation frame 0, and only when no buffered
                    // effect is pending (battle_efe_idx is -1 or that slot's efe number is -1).
                    if (app.btlaniTime == 0)
                    {
                        if (app.battle_efe_idx == -1 || this.shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1)
                        {
                            // When a monster receives the item its emy_req_use_item entry asks
                            // for, bit 16384 of its btl_chr_flg3 is set. Subtracting btl_ply_max
                            // turns idx into the monster's slot.
                            if (idx >= app.btl_ply_max && app.emy_req_use_item[idx - app.btl_ply_max] == app.have_item_list[app.itemIdx])
                            {
                                app.btl_chr_flg3[idx] |= 16384;
                            }
                            app.attack_hit_flg = true;
                            // A target whose btl_chr_def is -1 gets no item effect. A 0 is drawn
                            // unless the current skill's column 2 is 1 or 2.
                            if (app.btl_chr_def[idx] == -1)
                            {
                                if (this.skill_data_tbl[app.skillIdxSta][2] != 2 && this.skill_data_tbl[app.skillIdxSta][2] != 1)
                                {
                                    this.dam_draw_req(app, idx, 0, 0, 10, 0);
                                }
                                app.btl_pha = 32;
                            }
                            else if (app.btl_chr_hp[idx] > 0)
                            {
                                // Living target: the number position starts from slot 0.
                                app.dam_draw_position = 0;
                                // A btl_damage_point of -1 means no number for this item, unless
                                // bit 4194304 forces the drawing branch. In this branch the first
                                // matching effect bit, in the order below, picks the only effect
                                // applied, so an item carrying several bits gets just the first.
                                if (app.btl_damage_point == -1 && (this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 4194304) == 0)
                                {
                                    app.btl_pha = 32;
                                    // Bit 512 does nothing on a living target; it is handled in
                                    // the HP-0 branch further down.
                                    if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 512) != 0)
                                    {
                                    }
                                    else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 524288) != 0)
                                    {
                                        // Bit 524288 sets flag 16 through btl_chr_flg_set2 and
                                        // starts status counter 26 with 3 and 5.
                                        this.btl_chr_flg_set2(app, idx, 16);
                                        this.stat_counter_set(app, idx, 26, 3, 5);
                                        app.btl_pha = 32;
                                    }
                                    else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 2097152) != 0)
                                    {
                                        // Bit 2097152 toggles a state. The first use sets flg2 bit
                                        // 4 and stat bit 16384 and starts counter 31. A later use
                                        // clears both when fly_down_chk returns nonzero; otherwise
                                        // only a 0 is drawn.
                                        if ((app.btl_chr_flg2[idx] & 4) == 0)
                                        {
                                            app.btl_chr_flg2[idx] |= 4;
                                            app.btl_chr_stat[idx] |= 16384;
                                            this.stat_counter_set(app, idx, 31, 5, 5);
                                        }
                                        else if (this.fly_down_chk(app, idx) != 0)
                                        {
                                            // -5 is the complement of 4, so only that bit is
                                            // cleared.
                                            app.btl_chr_flg2[idx] &= (-5);
                                            app.btl_chr_stat[idx] &= (~16384);
                                        }
                                        else
                                        {
                                            this.dam_draw_req(app, idx, 0, 0, 10, 0);
                                        }
                                        app.btl_pha = 32;
                                    }
                                    else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 65536) != 0)
                                    {
                                        // Bit 65536 raises rare_percentage_up by 25 and clamps it
                                        // at 100. For example, 80 becomes 105 and is clamped to
                                        // 100.
                                        app.rare_percentage_up += 25;
                                        if (app.rare_percentage_up > 100)
                                        {
                                            app.rare_percentage_up = 100;
                                        }
                                        // btl_target_reset runs while btl_pha stays at the 32 set
                                        // above.
                                        this.btl_target_reset(app);
                                    }
                                    else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 128) != 0)
                                    {
                                        // Bits 128 and 256 both go through kyoutuu_stat_set, with
                                        // kind 16 and 8 respectively and the table's amount
                                        // column.
                                        this.kyoutuu_stat_set(app, idx, 16, 0, this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 0,1);
                                    }
                                    else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 256) != 0)
                                    {
                                        this.kyoutuu_stat_set(app, idx, 8, 0, this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 0,1);
                                    }
                                    else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 64) != 0)
                                    {
                                        // Bit 64 acts only when flg2 bit 33554432 is set. It
                                        // clears that bit (-33554433 is its complement) and
                                        // requests a scale back to btl_chr_scale_kp as a
                                        // percentage, so 1.0 becomes 100.
                                        if ((app.btl_chr_flg2[idx] & 33554432) != 0)
                                        {
                                            app.btl_chr_flg2[idx] &= (-33554433);
                                            this.btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100f), 30, 10);
                                        }
                                    }
                                    else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 32) != 0)
                                    {
                                        // Bit 32 resets status 8192.
                                        this.btl_statu_reset(app, idx, 8192);
                                    }
                                    else
                                    {
                                        // Default: the amount column goes to btl_statu_reset. If
                                        // bit 16 is also set, the same scale restore as bit 64
                                        // follows.
                                        this.btl_statu_reset(app, idx, this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
                                        if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 16) != 0 && (app.btl_chr_flg2[idx] & 33554432) != 0)
                                        {
                                            app.btl_chr_flg2[idx] &= (-33554433);
                                            this.btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100f), 30, 10);
                                        }
                                    }
                                    // Whatever effect ran, the actor's btl_chr_flg bit 268435456
                                    // is cleared (-268435457 is its complement).
                                    app.btl_chr_flg[app.btl_act_que_tbl[0]] = app.btl_chr_flg[app.btl_act_que_tbl[0]] & -268435457;
                                }
                                else
                                {
                                    // Numeric path. A party-member user adds weapon parameter 36
                                    // to DRAW_SPD: parameter 20 gives 120, and a btl_damage_point
                                    // of 50 is drawn as 50 * 120 / 100 = 60. A monster user keeps
                                    // 100.
                                    if (app.btl_act_que_tbl[0] < app.btl_ply_max)
                                    {
                                        DRAW_SPD += this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]], app.btl_chr_now_wep_idx[app.btl_act_que_tbl[0]]), 36);
                                    }
                                    // 262146 tests bit 2 and bit 262144 together, and either one
                                    // selects a type-1 number. With bit 1 also set, a type-0
                                    // number from item_heal_hmp_add_tbl is drawn first and the
                                    // type-1 number follows with extra delay 8. In that case
                                    // item_dat_tbl column 2 must be at least 14 to index the
                                    // table. With the three rows above, the water takes the type-1
                                    // path alone, while the herb and potion reach the type-0
                                    // default further down.
                                    if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 262146) != 0)
                                    {
                                        if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1) != 0)
                                        {
                                            this.dam_draw_req(app, idx, gameSystem.item_heal_hmp_add_tbl[0][this.item_dat_tbl[app.have_item_list[app.itemIdx]][2] - 14] * DRAW_SPD / 100, 0, 10, 0);
                                            // Reset so the second number starts from slot 0 again.
                                            app.dam_draw_position = 0;
                                            this.dam_draw_req(app, idx, app.btl_damage_point * DRAW_SPD / 100, 1, 20, 8);
                                        }
                                        else
                                        {
                                            this.dam_draw_req(app, idx, app.btl_damage_point * DRAW_SPD / 100, 1, 20, 0);
                                        }
                                    }
                                    else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 536870912) != 0)
                                    {
                                        // Bit 536870912 adds aura with the amount column, but only
                                        // when scr_hensu[269 + idx] is below btl_ply_max.
                                        if (app.scr_hensu[269 + idx] < app.btl_ply_max)
                                        {
                                            this.btl_aura_add(app, idx, -1, this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
                                        }
                                    }
                                    else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 131072) != 0)
                                    {
                                        // Bit 131072 works only on monsters. It resets the
                                        // animation timer, records the monster in livera_chr_idx
                                        // and switches to phase 36. It then posts the item named
                                        // in the monster's column 16, or a no-item text when that
                                        // column is -1.
                                        if (idx >= app.btl_ply_max)
                                        {
                                            app.btlaniTime = 0;
                                            app.livera_chr_idx = (sbyte)idx;
                                            app.livera_draw_idx = 0;
                                            app.btl_pha = 36;
                                            this.btl_msg_log_clear(app);
                                            // The text and the item name table follow the japan
                                            // flag.
                                            if (gameSystem.japan)
                                            {
                                                if (app.monster_dat_tbl[app.livera_chr_idx - app.btl_ply_max][16] != -1)
                                                {
                                                    this.btl_msg_log_set2(app, "ノーマル：" + gameSystem.item_nam_tbl[app.monster_dat_tbl[app.livera_chr_idx - app.btl_ply_max][16]], 60);
                                                }
                                                else
                                                {
                                                    this.btl_msg_log_set2(app, "ノーマル：なし", 60);
                                                }
                                            }
                                            else if (app.monster_dat_tbl[app.livera_chr_idx - app.btl_ply_max][16] != -1)
                                            {
                                                this.btl_msg_log_set2(app, "Normal: " + gameSystem.e_item_nam_tbl[app.monster_dat_tbl[app.livera_chr_idx - app.btl_ply_max][16]], 60);
                                            }
                                            else
                                            {
                                                this.btl_msg_log_set2(app, "Normal: none", 60);
                                            }
                                        }
                                    }
                                    else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 268435456) != 0)
                                    {
                                        // Bit 268435456 passes the amount column to
                                        // para_all_down_set with 100.
                                        this.para_all_down_set(app, idx, this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 100, 0, 0);
                                    }
                                    else
                                    {
                                        // Default numeric item: btl_damage_point scaled by
                                        // DRAW_SPD, drawn as type 0.
                                        this.dam_draw_req(app, idx, app.btl_damage_point * DRAW_SPD / 100, 0, 20, 0);
                                    }
                                    // Keeps the phase 36 set by bit 131072; every other numeric
                                    // path moves to 32.
                                    if (app.btl_pha != 36)
                                    {
                                        app.btl_pha = 32;
                                    }
                                }
                            }
                            else if ((this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 512) != 0)
                            {
                                // Dead target with bit 512: revival. For a party-member user the
                                // amount rises by weapon parameter 36 percent, so amount 30 with
                                // parameter 50 gives 30 + 30 * 50 / 100 = 45.
                                Item_Status = this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                if (app.btl_act_que_tbl[0] < app.btl_ply_max)
                                {
                                    Item_Status += Item_Status * this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]], app.btl_chr_now_wep_idx[app.btl_act_que_tbl[0]]), 36) / 100;
                                }
                                // revival_set gets the final amount. The log is then cleared and
                                // the actor's bit 268435456 dropped, as in the living-target path.
                                this.revival_set(app, idx, Item_Status);
                                app.btl_pha = 32;
                                this.btl_msg_log_clear(app);
                                app.btl_chr_flg[app.btl_act_que_tbl[0]] = app.btl_chr_flg[app.btl_act_que_tbl[0]] & -268435457;
                            }
                            else
                            {
                                // Dead target with any other item: only the phase moves on.
                                app.btl_pha = 32;
                            }
                        }
                    }
                    break;
                case 13:
                case 20:
                    //  DIR:アタック、ファイア対象カウンタ
                    prv = app.btl_act_que_tbl[0];
                    // From here on, prv is the attacker and fore receives the damage.
                    fore = idx;
                    
                    //  幻覚時、対象が変なのを補正
                    if ((app.other_flg & 8) != 0)
                    {
                        // Under other_flg bit 8 the roles swap: the stored Attack_Target attacks
                        // and the actor receives. The case stops unless that attacker is
                        // btl_counter_use_idx.
                        prv = app.Attack_Target;
                        fore = app.btl_act_que_tbl[0];
                        if (prv != app.btl_counter_use_idx)
                        {
                            break;
                        }
                    }
                    // Bit 512 is worked out again below for this draw; -513 is its complement.
                    app.other_flg = (app.other_flg & -513);
                    // Once a hit is being drawn, or at frame 6 of a monster's attack, a chained
                    // (bit 256) or critical hit sets bit 512 and shakes the screen for 3. It also
                    // clears a party member's atk_critical_flg so the critical is used up.
                    if (app.atk_hit_draw_flg || app.atk_hit_draw_flg2 || (prv >= app.btl_ply_max && app.btlaniTime == 6))
                    {
                        if ((app.other_flg & 256) != 0 || app.nor_atk_cri_flg[fore] == true)
                        {
                            app.other_flg |= 512;
                            this.vib_time_set(app, 3);
                            if (prv < app.btl_ply_max)
                            {
                                if (app.atk_critical_flg == true)
                                {
                                    app.atk_critical_flg = false;
                                }
                            }
                        }
                    }
                    // Damage runs on frame 0 or when atk_hit_draw_flg2 asks for it.
                    if (app.btlaniTime == 0 || app.atk_hit_draw_flg2 == true)
                    {
                        // One pass per hit; a nor_atk_num of 0 or less runs no pass.
                        int dam_max = app.nor_atk_num;
                        int dam;
                        int bunsan_wep_param = 0;
                        bool magic_on = false;
                        for (dam = 0; dam < dam_max; dam++)
                        {
                            int Damage_Mag;
                            app.btl_damage_point = this.btl_damage_get(app, prv, fore, 0);
                            // atk_dam_late is set to 1 on every pass.
                            app.atk_dam_late = 1;
                            //  攻撃に当たってない
                            if (!app.nor_atk_hit_flg[fore] || (app.btl_chr_flg[fore] & 0x1080000) != 0)
                            {
                                // A miss, or a target whose flags carry any bit of 0x1080000
                                // (jyogai_set sets 0x80000), takes 0 damage. A hit takes at least
                                // 1 and sets magic_on.
                                app.btl_damage_point = 0;
                            }
                            else
                            {
                                magic_on = true;
                                if (app.btl_damage_point <= 0)
                                {
                                    app.btl_damage_point = 1;
                                }
                            }
                            // Only damage above 1 goes through the multiplier and equipment
                            // correction.
                            if (app.btl_damage_point > 1)
                            {
                                //  特定倍率、特定装備ダメージ補正
                                app.btl_damage_point = this.nor_atk_dam_chk_chk(app, prv, fore, app.btl_damage_point);
                                if (!app.nor_atk_hit_flg[fore] || (app.btl_chr_flg[fore] & 0x1080000) != 0)
                                {
                                    app.btl_damage_point = this.damage_counter_stop(app, app.btl_damage_point, 0);
                                }
                            }
                            // Display magnitude is 2 normally and 6 for chained, chain-cleared or
                            // critical hits. Those hits also add 8 to the delay.
                            Damage_Mag = 2;
                            // 攻撃が連撃継続中の場合
                            if ((app.other_flg & 256) != 0 || app.renkei_atk_clr_flg[prv] == true || app.nor_atk_cri_flg[fore] == true)
                            {
                                Damage_Mag = 6;
                                er_cnt += 8;
                            }
                            // Only a party member's first hit that dealt damage reads weapon
                            // parameter 22 as a percent chance. bunsan_wep_param is otherwise
                            // still 0 on the first pass, so the roll below fails. With parameter
                            // 5, it succeeds when srnd % 100 is 0 to 4.
                            if (prv < app.btl_ply_max && dam == 0 && app.btl_damage_point >= 1)
                            {
                                bunsan_wep_param = this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, app.scr_hensu[269 + prv], app.btl_chr_now_wep_idx[prv]), 22);
                            }
                            if (this.srnd(app) % 100 < bunsan_wep_param && dam == 0)
                            {
                                // Instant death applies only when btl_esc_flg is set or the target
                                // is a party member, and not to a def -1 target. It calls
                                // btl_death_set, logs a message and jumps to L0, skipping this
                                // pass's damage draw, dam_keep_tbl update and extra hit.
                                if (app.btl_esc_flg || fore < app.btl_ply_max)
                                {
                                    if (app.btl_chr_def[fore] != -1)
                                    {
                                        this.btl_death_set(app, fore, 0);
                                        if (gameSystem.japan)
                                        {
                                            this.btl_msg_log_set(app, "武器の即死効果が発動した！", string.Empty, 28);
                                        }
                                        else
                                        {
                                            this.btl_msg_log_set(app, "Weapon instant death effect launched!", string.Empty, 28);
                                        }
                                        goto L0;
                                    }
                                }
                            }
                            // Attacker with equipment 266: odd damage is halved and negated by
                            // integer division, so 7 becomes -3. Even damage is quadrupled, so 8
                            // becomes 32, before damage_counter_stop gets it.
                            if (this.chr_soubi_chk(app, prv, 266) != 0)
                            {
                                if (app.btl_damage_point % 2 == 1)
                                {
                                    app.btl_damage_point = app.btl_damage_point / 2 * -1;
                                    // A monster attacker's numbers are delayed 15 more than a
                                    // party member's.
                                    if (prv < app.btl_ply_max)
                                    {
                                        app.btl_damage_point = this.dam_draw_req_sub(app, fore, app.btl_damage_point, er_cnt, Damage_Mag);
                                    }
                                    else
                                    {
                                        app.btl_damage_point = this.dam_draw_req_sub(app, fore, app.btl_damage_point, er_cnt + 15, Damage_Mag);
                                    }
                                }
                                else
                                {
                                    app.btl_damage_point = this.damage_counter_stop(app, app.btl_damage_point * 4, 0);
                                    if (prv < app.btl_ply_max)
                                    {
                                        app.btl_damage_point = this.dam_draw_req_sub(app, fore, app.btl_damage_point, er_cnt, Damage_Mag);
                                    }
                                    else
                                    {
                                        app.btl_damage_point = this.dam_draw_req_sub(app, fore, app.btl_damage_point, er_cnt + 15, Damage_Mag);
                                    }
                                }
                            }
                            else
                            {
                                // ダメージ値を表示
                                if (prv < app.btl_ply_max)
                                {
                                    app.btl_damage_point = this.dam_draw_req_sub(app, fore, app.btl_damage_point, er_cnt, Damage_Mag);
                                }
                                else
                                {
                                    app.btl_damage_point = this.dam_draw_req_sub(app, fore, app.btl_damage_point, er_cnt + 15, Damage_Mag);
                                }
                            }
                            er_cnt += 5;
                            // The value returned by dam_draw_req_sub is negated before it goes
                            // into all_damage_point and dam_keep_tbl.
                            app.btl_damage_point = app.btl_damage_point * -1;
                            app.all_damage_point = app.btl_damage_point;
                            if (app.btl_damage_point != 0)
                            {
                                app.dam_keep_tbl[fore] += app.btl_damage_point;
                                // over_kill_num counts each hit that lands once the total in
                                // dam_keep_tbl has reached the target's HP.
                                if (app.btl_chr_hp[fore] <= app.dam_keep_tbl[fore])
                                {
                                    app.over_kill_num[fore]++;
                                }
                                // Each nonzero hit adds to the attacker's combo count.
                                this.skl_combo_num_add(app, prv);
                            }

                            Damage_Point = app.btl_damage_point;
                            // The flag is cleared on the first pass that sees it. The extra hit
                            // follows only if that pass dealt damage, and chain bit 256 and the
                            // renkei flag are dropped first.
                            if (app.fa_tuika_dam_flg == true)
                            {
                                int dup = 1;
                                app.fa_tuika_dam_flg = false;
                                if (Damage_Point != 0)
                                {
                                    app.other_flg = app.other_flg & -257;
                                    app.renkei_atk_clr_flg[prv] = false;
                                    for (int roop = 0; roop < dup; roop++)
                                    {
                                        app.btl_damage_point = this.btl_damage_get(app, prv, fore, 1);
                                        // The skill's column 7 is a percentage. Widening to long
                                        // keeps temp * percent from overflowing int: 40000 at 150
                                        // gives 60000 before narrowing back.
                                        long temp = app.btl_damage_point;
                                        app.btl_damage_point = (int)((temp * this.skill_data_tbl[app.skillIdxSta][7]) / 100);
                                        // The draw position cycles 0 to 6, wrapping from 6 to 0.
                                        app.dam_draw_position++;
                                        if (app.dam_draw_position >= 7)
                                        {
                                            app.dam_draw_position = 0;
                                        }
                                        this.dam_draw_req_sub(app, fore, app.btl_damage_point, er_cnt, 0);
                                        if (app.btl_damage_point != 0)
                                        {
                                            app.dam_keep_tbl[fore] += app.btl_damage_point;
                                            if (app.btl_chr_hp[fore] <= app.dam_keep_tbl[fore])
                                            {
                                                app.over_kill_num[fore]++;
                                            }
                                            // Status riders from the skill: column 8 or 9 equal to
                                            // 10 gives kind 10, and column 8 of 15 or 6 gives kind
                                            // 15 or 6. Column 9 of 4 adds kind 4 with 8 more
                                            // delay. Column 11 is the strength, negated for kinds
                                            // 6 and 4.
                                            if (app.btl_damage_point != 0 && app.btl_chr_def[fore] != -1)
                                            {
                                                if (this.skill_data_tbl[app.skillIdxSta][8] == 10 || this.skill_data_tbl[app.skillIdxSta][9] == 10)
                                                {
                                                    this.kyoutuu_stat_set(app, fore, 10, 0, this.skill_data_tbl[app.skillIdxSta][11], er_cnt, 0);
                                                }
                                                else if (this.skill_data_tbl[app.skillIdxSta][8] == 15)
                                                {
                                                    this.kyoutuu_stat_set(app, fore, 15, 0, this.skill_data_tbl[app.skillIdxSta][11], er_cnt, 0);
                                                }
                                                else if (this.skill_data_tbl[app.skillIdxSta][8] == 6)
                                                {
                                                    this.kyoutuu_stat_set(app, fore, 6, this.skill_data_tbl[app.skillIdxSta][11] * -1, 0, er_cnt, 1);
                                                }
                                                if (this.skill_data_tbl[app.skillIdxSta][9] == 4)
                                                {
                                                    this.kyoutuu_stat_set(app, fore, 4, this.skill_data_tbl[app.skillIdxSta][11] * -1, 0, er_cnt + 8, 1);
                                                }
                                            }
                                            this.skl_combo_num_add(app, prv);
                                        }
                                        er_cnt += 5;
                                    }
                                    // attack_hit_flg is set after a dealt extra hit.
                                    app.attack_hit_flg = true;
                                }
                            }
                            // Restores the main hit's value, which the extra hit overwrote.
                            app.btl_damage_point = Damage_Point;
                            app.dam_draw_position++;
                            if (app.dam_draw_position >= 7)
                            {
                                app.dam_draw_position = 0;
                            }
                            // Also reached by the instant-death jump.
                            L0:;
                            // Follow-up effects run only for btl_com_dat 1 and a nonzero
                            // all_damage_point.
                            if (app.btl_com_dat == 1 && app.all_damage_point != 0)
                            {
                                if (app.btl_chr_def[fore] != -1)
                                {
                                    // ATari_cnt is -25 on both paths.
                                    ATari_cnt = -25;
                                    if (app.btl_esc_flg == false && fore >= app.btl_ply_max)
                                    {
                                        ATari_cnt = -25;
                                    }
                                    // Party attackers: weapon parameters 12, 13 and 14 apply
                                    // kyoutuu_stat_set kinds 9, 10 and 11 with the parameter plus
                                    // 1. Parameters 26 and 27 give that percentage of the dealt
                                    // damage back to the attacker as a type-0 or type-1 number, at
                                    // least 1. For example, 250 damage at 10 gives 25, and 5
                                    // damage at 10 gives 0, raised to 1.
                                    if (prv < app.btl_ply_max)
                                    {
                                        // ダメージがきちんと計算されてる攻撃はエフェクト生成
                                        this.efe_pos_set(app, fore, 0);
                                        bunsan_wep_param = this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, app.scr_hensu[269 + prv], app.btl_chr_now_wep_idx[prv]), 12);
                                        if (bunsan_wep_param != 0)
                                        {
                                            this.kyoutuu_stat_set(app, fore, 9, 0, bunsan_wep_param + 1, 0, 0);
                                        }
                                        bunsan_wep_param = this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, app.scr_hensu[269 + prv], app.btl_chr_now_wep_idx[prv]), 13);
                                        if (bunsan_wep_param != 0)
                                        {
                                            this.kyoutuu_stat_set(app, fore, 10, 0, bunsan_wep_param + 1, 0, 0);
                                        }
                                        bunsan_wep_param = this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, app.scr_hensu[269 + prv], app.btl_chr_now_wep_idx[prv]), 14);
                                        if (bunsan_wep_param != 0)
                                        {
                                            this.kyoutuu_stat_set(app, fore, 11, 0, bunsan_wep_param + 1, 0, 0);
                                        }
                                        bunsan_wep_param = this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, app.scr_hensu[269 + prv], app.btl_chr_now_wep_idx[prv]), 26);
                                        if (bunsan_wep_param != 0)
                                        {
                                            Damage_Point = app.all_damage_point * bunsan_wep_param / 100;
                                            if (Damage_Point <= 0)
                                            {
                                                Damage_Point = 1;
                                            }
                                            // Each extra number is delayed by 9 per hit index on
                                            // top of er_cnt + 1.
                                            this.dam_draw_req(app, prv, Damage_Point, 0, 14, er_cnt + 1 + dam * 9);
                                        }
                                        bunsan_wep_param = this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, app.scr_hensu[269 + prv], app.btl_chr_now_wep_idx[prv]), 27);
                                        if (bunsan_wep_param != 0)
                                        {
                                            Damage_Point = app.all_damage_point * bunsan_wep_param / 100;
                                            if (Damage_Point <= 0)
                                            {
                                                Damage_Point = 1;
                                            }
                                            this.dam_draw_req(app, prv, Damage_Point, 1, 14, er_cnt + 1 + dam * 9);
                                        }
                                    }
                                    // Break-combo weapon effects 10, 7, 8 and 9 map to
                                    // para_chg_dat_set with 4 to 7 and 15 to 18, passing ATari_cnt
                                    // in both of its slots.
                                    if (app.bcombo_ply_flg == true)
                                    {
                                        if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 10)
                                        {
                                            this.para_chg_dat_set(app, fore, ATari_cnt, er_cnt + 1, 4, 5, 5, 15, ATari_cnt, 1);
                                        }
                                        else if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 7)
                                        {
                                            this.para_chg_dat_set(app, fore, ATari_cnt, er_cnt + 1, 5, 5, 5, 16, ATari_cnt, 1);
                                        }
                                        else if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 8)
                                        {
                                            this.para_chg_dat_set(app, fore, ATari_cnt, er_cnt + 1, 6, 5, 5, 17, ATari_cnt, 1);
                                        }
                                        else if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 9)
                                        {
                                            this.para_chg_dat_set(app, fore, ATari_cnt, er_cnt + 1, 7, 5, 5, 18, ATari_cnt, 1);
                                        }
                                    }
                                }
                                else if (this.chr_soubi_chk(app, prv, 122) != 0)
                                {
                                    // A def -1 target still feeds an attacker with equipment 122:
                                    // 3/20 of the damage, at least 1, so 200 gives 30.
                                    Damage_Point = app.all_damage_point * 3 / 20;
                                    if (Damage_Point <= 0)
                                    {
                                        Damage_Point = 1;
                                    }
                                    this.dam_draw_req(app, prv, Damage_Point, 0, 14, er_cnt + 1 + dam * 9);
                                }
                                // Break-combo effects 5 and 6 give a fifth (type 0) or a tenth
                                // (type 1) of the damage to the attacker, at least 1. For example,
                                // 3 damage with effect 5 gives 0, raised to 1.
                                if (app.bcombo_ply_flg == true)
                                {
                                    if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 5)
                                    {
                                        Damage_Point = app.all_damage_point / 5;
                                        if (Damage_Point <= 0)
                                        {
                                            Damage_Point = 1;
                                        }
                                        this.dam_draw_req(app, prv, Damage_Point, 0, 14, er_cnt + 1);
                                    }
                                    else if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 6)
                                    {
                                        Damage_Point = app.all_damage_point / 10;
                                        if (Damage_Point <= 0)
                                        {
                                            Damage_Point = 1;
                                        }
                                        this.dam_draw_req(app, prv, Damage_Point, 1, 14, er_cnt + 1);
                                    }
                                    // For a monster attacker, effects 0 to 4 add 10 to one counter
                                    // of its slot: 0 gold_up, 1 exp_up, 2 item_get, 3 r_item_get,
                                    // 4 gr_item_get.
                                    if (prv >= app.btl_ply_max)
                                    {
                                        if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 1)
                                        {
                                            app.emy_fever_exp_up[prv - app.btl_ply_max] += 10;
                                        }
                                        else if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 0)
                                        {
                                            app.emy_fever_gold_up[prv - app.btl_ply_max] += 10;
                                        }
                                        else if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 2)
                                        {
                                            app.emy_fever_item_get[prv - app.btl_ply_max] += 10;
                                        }
                                        else if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 3)
                                        {
                                            app.emy_fever_r_item_get[prv - app.btl_ply_max] += 10;
                                        }
                                        else if (app.break_wep_kouka_keep[app.bcombo_num_idx] == 4)
                                        {
                                            app.emy_fever_gr_item_get[prv - app.btl_ply_max] += 10;
                                        }
                                    }
                                }
                            }
                            // Before the next pass, atk_hit_chk runs again and its result goes
                            // into nor_atk_hit_flg[fore], which the next pass's miss test reads.
                            // The last pass skips this.
                            if (dam + 1 < dam_max)
                            {
                                this.atk_hit_chk(app, prv, fore, 1);
                                app.nor_atk_hit_flg[fore] = app.attack_hit_flg;
                            }
                        }
                        if (app.btl_chr_hp[fore] > 0)
                        {
                            // When the target survives a hit from a party member, attack_hit_flg
                            // is cleared; the draw position then returns to 0.
                            if (magic_on == true && app.btl_chr_def[fore] != -1)
                            {
                                if (prv < app.btl_ply_max)
                                {
                                    app.attack_hit_flg = false;
                                }
                            }
                            app.dam_draw_position = 0;
                        }
                        //  ディレイ処理中だったら
                        if (app.btlaniTime != 0)
                        {
                            // Mid-animation, reached through atk_hit_draw_flg2: the next hit is
                            // rolled now for the following draw.
                            app.dam_draw_position = 1;
                            this.atk_hit_chk(app, prv, fore, 1);
                            app.nor_atk_hit_flg[fore] = app.attack_hit_flg;
                        }
                        else
                        {
                            // オーラチェックがされてない
                            if (app.aura_chk_flg == false && prv < app.btl_ply_max && app.bcombo_ply_flg == false)
                            {
                                // The aura check runs once per action for a party member outside a
                                // break combo; aura_chk_flg stops later calls from adding it
                                // again.
                                this.btl_aura_add(app, prv, app.use_wep_idx, -1);
                                app.aura_chk_flg = true;
                            }

                        }
                        // Records the target, and for a monster its slot in selUse.
                        app.Attack_Target = (short)fore;
                        if (fore >= app.btl_ply_max)
                        {
                            app.selUse = fore - app.btl_ply_max;
                        }
                    }
                    if (app.btlaniTime == 0)
                    {
                        // On frame 0, effect 20 sets dam_ani_time to 4 on a hit or plays sound 19
                        // on a miss; effect 13 does neither. Both then move to phase 32.
                        if (app.btl_effect != 13)
                        {
                            if (app.nor_atk_hit_flg[fore])
                            {
                                app.dam_ani_time = 4;
                            }
                            else
                            {
                                this.snd_req_sub(app, 19, 1);
                            }
                        }
                        app.btl_pha = 32;
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Takes idx out of the battle. It zeroes its HP, removes it from the action queue and raises
    /// the death counts. For a monster it also lowers btl_mst_max and its row count: forward_cnt
    /// for position 0, back_cnt otherwise.
    /// </summary>
    private void jyogai_set(GameLib app, int idx)
    {
        app.btl_chr_hp[idx] = 0;
        this.btl_que_chr_del(app, idx);
        // btl_chr_death counts every removed character, btl_ply_death only party members.
        app.btl_chr_death++;
        if (idx < app.btl_ply_max)
        {
            app.btl_ply_death++;
        }
        else
        {
            app.btl_mst_max--;
            if (app.btl_chr_pos[idx] == 0)
            {
                app.forward_cnt--;
            }
            else
            {
                app.back_cnt--;
            }
        }
        // The first mask keeps only the bits in 0x2FFA7000, and the second then clears 0x42606000
        // among them; flg2 loses 0x4900. Bit 0x80000 is set afterwards, which makes the attack
        // loop in btl_efe_draw deal this character 0 damage.
        app.btl_chr_flg[idx] &= 0x2FFA7000;
        app.btl_chr_flg[idx] &= ~0x42606000;
        app.btl_chr_flg2[idx] &= ~0x00004900;
        app.btl_chr_flg[idx] |= 0x80000;
        // Any running break combo ends here.
        app.bcombo_ply_flg = false;
        // The message side follows whether the actor is a party member; both English branches use
        // the same text.
        if (gameSystem.japan)
        {
            if (app.btl_act_que_tbl[0] < app.btl_ply_max)
            {
                this.btl_msg_log_set2(app, "弾き飛ばした！", 30);
            }
            else
            {
                this.btl_msg_log_set2(app, "弾き飛ばされた！", 30);
            }
        }
        else if (app.btl_act_que_tbl[0] < app.btl_ply_max)
        {
            this.btl_msg_log_set2(app, "Flicked off!", 30);
        }
        else
        {
            this.btl_msg_log_set2(app, "Flicked off!", 30);
        }
    }
    /// <summary>
    /// Returns the acting character, the same index btl_efe_draw reads as btl_act_que_tbl[0].
    /// </summary>
    private int btl_skl_act_cha_get(GameLib app)
    {
        return app.btl_act_que_tbl[0];
    }
}
