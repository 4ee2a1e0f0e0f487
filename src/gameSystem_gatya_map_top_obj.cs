/*
 * Runs the GSP points store and the weapon lottery, the objects drawn over the map, and parts of
 * the title screen. Points sit in kakin_hensu slot 0. kakin_point_add caps and saves them and
 * pushes the total out through Binding. gatya_play spends them, calls gatya_item_generate to build
 * each weapon from the lottery tables, stores it and writes the game saves; kakin_menu_save_init
 * keeps the position and message state that gatya_play puts back around those saves.
 * map_top_obj_init and map_top_obj_chk decide whether objects run and which type; map_top_obj_draw
 * spawns, moves, retires and draws them in 400 shared slots each frame, and map_top_obj_draw2 dims
 * the screen for type 3.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Set to false while map_top_obj_draw and draw_title draw across the full screen, and back to
    /// true once they are done.
    /// </summary>
    public bool clip_enable_flg;
    /// <summary>
    /// Indexed [row, channel, part]: parts 0 and 1 are the two ends a channel swings between and
    /// part 2 is its period in frames. The row comes from the top byte of a type-2 object's
    /// pattern, and channels 0 to 2 become wka[0] to wka[2] in map_top_obj_draw.
    /// </summary>
    public int[,,] kumo2_ctrl_tbl;
    // The clouds over a world map (type 0), one row drawn at random every 600 frames: {x across the
    // screen, first of its three patterns (kumo01_ptn from 338), x and y speeds in 1/65535 pixels}.
    public int[,] top_obj_make_tbl = { { 60, 338, 0, 65535 }, { 180, 338, 0, 65535 }, { 300, 338, 0, 65535 }, { 420, 338, 0, 65535 },
        { 540, 338, 0, 65535 }, { 660, 338, 0, 65535 }, { 780, 338, 0, 65535 }, { 900, 338, 0, 65535 } };
    /// <summary>
    /// Rectangles {left, top, right, bottom}; snow_area_chk counts a point as inside when left
    /// &lt;= x &lt; right and top &lt;= y &lt; bottom.
    /// </summary>
    public int[,] world_snow_area_tbl;
    // The lottery's traits drawn for a weapon, by rank: its weapons come with none.
    public int[] gatya_op_num_tbl = { 0, 0 };
    /// <summary>
    /// Per map from 3 (indexed scr_hensu[299] - 3), the colour value passed to SprReqSubRGB with
    /// each type-2 object.
    /// </summary>
    public int[] kumo2_col_tbl;
    // Darkened map areas (see top_half_draw); none.
    public int[][] top_half_area_tbl = { };
    // Per map from 3: {top object type, the stop areas that show it}; maps 17 and 18 show none.
    public int[][] top_obj_make_area_tbl = { null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 0 }, new int[] { 0 }, null, null, null, null, null, null, null, null, null, null, new int[] { 0 }, null, null, null, null, new int[] { 0 } };
    // The lottery's weights (out of 100) by rank: [0] the rarity of the weapon, then (with traits) [1]
    // a trait's group and [2] its level. The egg's draw: common 70, good 25, rare 5; the draw for GSP 50,
    // 35, 15. No rank draws traits.
    public int[][][] gatya_rare_tbl = { new int[][] { new int[] { 70, 25, 5 }, new int[] { 50, 35, 15 } },
        new int[][] { new int[] { 0, 0, 0 }, new int[] { 0, 0, 0 } }, new int[][] { new int[] { }, new int[] { } } };
    // The character image (chr_ptn_idx_tbl row) of each party character.
    public short[] ply_chr_narabi_tbl = { 1 };
    // The app's package name, which names its store page (review_jump_set).
    public string pack_name = "example.maker.rpg";
    /// <summary>
    /// Sends the player to the app's store page and records that this was done. review_flg is
    /// cleared, sys_save[KEY_DIR_18] is written with the system save, and the points store is saved
    /// and pushed out again. When not reached from the title (title_jump 0), it also sets
    /// scr_flg[185], clears bit 26 of cptDrw and turns a message state of 277 = 9 into 276 = 1, 277
    /// = 0. The same title_jump test chooses the analytics index sent.
    /// </summary>
    private void review_jump_set(GameLib app)
    {
        Application.OpenURL("market://details?id=" + pack_name);
        app.review_flg = 0;

        back_draw_cnt = 3;

        if (app.title_jump == 0)
        {
            app.scr_flg[185] = 1;
        }

        app.sys_save[KEY_DIR_18] = 1;
        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);

        // Writes the whole kakin_hensu array to save slot 6 before kakin_point_update reads the
        // total back out of it.
        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
        kakin_point_update(app);

        if (app.title_jump == 0)
        {
            if (app.scr_hensu[277] == 9)
            {
                app.scr_hensu[276] = 1;
                app.scr_hensu[277] = 0;
            }
            app.cptDrw = app.cptDrw & ~(1 << 26);
        }

        if (app.title_jump != 0)
        {
            analytics_send_idx(app, KEY_DIR_ANA_ALL3, 1L);
        }
        else
        {
            analytics_send_idx(app, KEY_SENSOR_INIT, 1L);
        }
    }

    /// <summary>
    /// Opens the save menu as the way into the GSP shop. mode 0 marks a store-review request
    /// (review_flg); any other mode is kept in kakin_jump_flg, and mode 3 also sets
    /// kakin_point_henkou. selSys, selGrp and selAsk are copied into selOpt, selUse and selSubMnu
    /// first, because the map branch below clears selSys and selGrp.
    /// </summary>
    private void kakin_menu_save_init(GameLib app, short mode)
    {
        app.selOpt = app.selSys;
        app.selUse = app.selGrp;
        app.selSubMnu = app.selAsk;

        if (mode == 0)
        {
            app.review_flg = 1;
        }
        else
        {
            app.kakin_jump_flg = mode;
            if (mode == 3)
            {
                this.kakin_point_henkou = true;
            }
        }

        // kakin_shop_flg 0 means the call comes from the map, so the menu state is rebuilt (selMnu
        // 8). The player's position and facing go into scr_hensu 294, 295 and 1110, and message
        // state 276, 277 and 7 goes into keep_msg_game, which gatya_play puts back after saving.
        // Otherwise the shop is already showing, so only menu_save_init runs and kakin_shop_flg
        // becomes 2.
        if (app.kakin_shop_flg == 0)
        {
            app.selMnu = 8;
            app.selSys = 0;

            app.not_flip_cnt = 2;
            app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
            app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
            app.keep_msg_game[0] = app.scr_hensu[276];
            app.keep_msg_game[1] = app.scr_hensu[277];
            app.keep_msg_game[2] = app.scr_hensu[7];

            app.mnuFlg = KEY_DIR_SHARP;
            app.player_max = (sbyte)player_num_get(app);
            app.map_name_pha = 0;
            app.itemIdxSta = 0;
            app.itemIdx = 0;
            app.show_stat_sel = 0;
            app.show_chr = 0;
            app.selGrp = 0;
            app.selCurPos = -1;
            app.selCurSubPos = -1;
            app.item_use_mode = 0;
            app.use_item_num = -1;
            app.use_item_chr = -1;
            app.sub_cock_draw_cancel_flg = 0;
            menu_save_init(app);
            app.sftKeyChg = 0;
        }
        else
        {
            menu_save_init(app);
            app.kakin_shop_flg = 2;
        }
    }

    /// <summary>
    /// Only a positive setPoint reaches kakin_point_add; a zero or negative amount changes nothing
    /// and saves nothing.
    /// </summary>
    private void kakin_point_set(GameLib app, int setPoint)
    {
        if (setPoint > 0)
        {
            kakin_point_add(app, setPoint);
        }
    }

    /// <summary>
    /// Adds to the total in kakin_hensu slot 0, caps it at 99999, saves the whole array to slot 6
    /// and reports the new total through kakin_point_update. Example: 99990 + 20 = 100010, stored
    /// as 99999. gatya_play spends through sint_add instead, so this cap applies only to additions
    /// made here.
    /// </summary>
    private void kakin_point_add(GameLib app, int addPoint)
    {
        int nowPoint;

        nowPoint = sint_get(app, app.kakin_hensu, 0);

        nowPoint += addPoint;

        if (nowPoint > 99999)
        {
            nowPoint = 99999;
        }
        sint_set(app, app.kakin_hensu, 0, nowPoint);
        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);

        kakin_point_update(app);
    }

    /// <summary>
    /// Reads the total back from kakin_hensu rather than taking it as an argument, so it reports
    /// whatever sint_set or sint_add last left there.
    /// </summary>
    private void kakin_point_update(GameLib app)
    {
        int nowPoint;

        nowPoint = sint_get(app, app.kakin_hensu, 0);

        Binding.user_priritec_point_update(nowPoint);
    }

    // ********** ガチャ

    private int gatya_item_generate(GameLib app, int wep_type, int rank, short[] wep_data)
    {
        // Builds one lottery weapon into wep_data and returns its rarity index. The rarity comes
        // from the weights in gatya_rare_tbl[0][rank], the item from
        // gatya_item_tbl[rank][wep_type][rarity] and the power from gatya_atk_tbl[rank][rarity].
        // Traits are then drawn gatya_op_num_tbl[rank] times from three groups copied out of
        // gatya_op_tbl, each trait at most once. wep_data ends as {item, power, trait count, then
        // trait/level pairs}, with -1 padding.
        int cnt, op_cnt, r, rate, pro, num, i, j, k, tbl_cnt;
        short swk, tmp, item_no, wep_pow;
        short[,] tbl = new short[4, 2];  // 武器補正特殊効果テーブル
        short[,] op_table = new short[3, KEY_DIR_6];
        int[] opnum = new int[3];
        // Walks the weights, subtracting each one that pro is not below; the index where pro falls
        // below a weight is the rarity. With the egg's row {70, 25, 5}, pro 80 passes 70, leaves
        // 10, and stops at 25, so cnt = 1.
        pro = srnd_i(app, 1, 100L);
        for (cnt = 0; cnt < gatya_rare_tbl[0][rank].Length; cnt++)
        {
            if (pro < gatya_rare_tbl[0][rank][cnt])
            {
                break;
            }
            pro -= gatya_rare_tbl[0][rank][cnt];
        }
        tbl_cnt = gatya_item_tbl[rank][wep_type][cnt].Length;
        pro = srnd_i(app, 1, tbl_cnt);
        item_no = gatya_item_tbl[rank][wep_type][cnt][pro];
        wep_pow = gatya_atk_tbl[rank][cnt];
        // Copies each of the three trait groups into a fixed row of KEY_DIR_6 slots, with -1 past
        // the group's end; opnum holds each group's live count.
        for (i = 0; i < 3; i++)
        {
            tbl_cnt = gatya_op_tbl[rank][i].Length;
            opnum[i] = 0;
            for (j = 0; j < op_table.GetLength(1); j++)
            {
                if (j < tbl_cnt)
                {
                    op_table[i, j] = gatya_op_tbl[rank][i][j];
                    opnum[i]++;
                }
                else
                {
                    op_table[i, j] = -1;
                }
            }
        }
        // Removes the weapon's own first effect, wep_fast_kouka_tbl[(item_no - 115) * 2], from
        // every group so no trait repeats it. Each match shifts the rest of the row left, puts -1
        // in the last slot and steps j back so the value shifted in is tested too. Example: {5, 7,
        // 9, -1} with effect 7 becomes {5, 9, -1, -1}, and 9 is then checked. The -1 test keeps
        // padding from ever matching.
        for (i = 0; i < 3; i++)
        {
            for (j = 0; j < op_table.GetLength(1); j++)
            {
                if ((op_table[i, j] != -1) && (op_table[i, j] == wep_fast_kouka_tbl[(item_no - 115) * 2]))
                {
                    for (k = j; k < (op_table.GetLength(1) - 1); k++)
                    {
                        op_table[i, k] = op_table[i, k + 1];
                    }
                    op_table[i, k] = -1;
                    opnum[i]--;
                    j--;
                }
            }
        }
        op_cnt = 0;
        // Each round draws a group by the weights in gatya_rare_tbl[1][rank], then a trait from
        // that group. A pro that passes every weight adds no trait that round, so op_cnt can end
        // below the number of rounds.
        for (i = 0; i < gatya_op_num_tbl[rank]; i++)
        {
            pro = srnd_i(app, 1, 100L);
            for (j = 0; j < gatya_rare_tbl[1][rank].Length; j++)
            {
                if (pro < gatya_rare_tbl[1][rank][j])
                {
                    k = srnd_i(app, 1, opnum[j]);
                    tbl[op_cnt, 0] = op_table[j, k];
                    swk = op_table[j, k];
                    // Strikes the chosen trait from all three groups, then closes the gaps within
                    // each group's old length by swapping the next live entry into every -1 slot,
                    // so {4, -1, 6} becomes {4, 6, -1}. The next srnd_i pick over opnum[j] entries
                    // relies on live entries staying at the front.
                    for (r = 0; r < 3; r++)
                    {
                        num = opnum[r];
                        for (k = 0; k < num; k++)
                        {
                            if (op_table[r, k] == swk)
                            {
                                op_table[r, k] = -1;
                                opnum[r]--;
                            }
                        }
                        for (k = 0; k < (num - 1); k++)
                        {
                            if (op_table[r, k] == -1)
                            {
                                for (rate = k + 1; rate < num; rate++)
                                {
                                    if (op_table[r, rate] != -1)
                                    {
                                        tmp = op_table[r, k];
                                        op_table[r, k] = op_table[r, rate];
                                        op_table[r, rate] = tmp;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // The level index comes from the weights in gatya_rare_tbl[2][rank] and maps
                    // through gatya_op_lv_tbl[rank].
                    pro = srnd_i(app, 1, 100L);
                    for (r = 0; r < gatya_rare_tbl[2][rank].Length; r++)
                    {
                        if (pro < gatya_rare_tbl[2][rank][r])
                        {
                            tbl[op_cnt, 1] = gatya_op_lv_tbl[rank][r];
                            break;
                        }
                        pro -= gatya_rare_tbl[2][rank][r];
                    }
                    // A KEY_DIR_8 trait keeps a quarter of its level and never goes below 1: level
                    // 10 becomes 2, and level 3 becomes 0 and then 1.
                    if (tbl[op_cnt, 0] == KEY_DIR_8)
                    {
                        tbl[op_cnt, 1] /= 4;
                        if (tbl[op_cnt, 1] == 0)
                        {
                            tbl[op_cnt, 1] = 1;
                        }
                    }
                    op_cnt++;
                    break;
                }
                pro -= gatya_rare_tbl[1][rank][j];
            }
        }
        wep_data[0] = item_no;
        wep_data[1] = wep_pow;
        wep_data[2] = (short)op_cnt;
        j = 0;
        // Pairs are written from index 3, two slots at a time, while wep_data has room. A 7-slot
        // array therefore holds two traits, at 3-4 and 5-6; unused pairs are -1.
        for (i = 3; i < wep_data.Length; i += 2)
        {
            if (j < op_cnt)
            {
                wep_data[i] = tbl[j, 0];
                wep_data[i + 1] = tbl[j, 1];
                j++;
            }
            else
            {
                wep_data[i] = -1;
                wep_data[i + 1] = -1;
            }
        }
        // The rarity index, which gatya_play adds to 990 to choose the result image.
        return cnt;
    }

    /// <summary>
    /// Runs one lottery play. With test_flg set, it only builds the weapon into generate_data,
    /// charges nothing, stores nothing and returns -1 in ret_wep_idx. Otherwise it draws one
    /// weapon, or eleven with gatya_renzoku_flg, adds each to the owned weapons, charges the price,
    /// requests the result image, and writes the game saves and the points store. mode 1 draws rank
    /// 0 of weapon type 0; other modes use type selOdr at rank selOpt + 1. The return value is the
    /// first weapon's rarity.
    /// </summary>
    private short gatya_play(GameLib app, byte mode, out int ret_wep_idx, bool test_flg)
    {
        short generate_ptn;
        if (!test_flg)
        {
            short swk, i;
            long start_play_time;
            if (app.gatya_renzoku_flg != 0)
            {
                app.gatya_renzoku_idx = 1;
                app.gatya_rare_cnt = 0;

                // Each of the eleven draws keeps its rarity and owned-weapon index in the
                // renzoku_*_save arrays. generate_data is reused, so afterwards it holds only the
                // last draw.
                for (swk = 0; swk < 11; swk++)
                {
                    if (mode == 1)
                    {
                        app.renzoku_wep_rare_save[swk] = (short)gatya_item_generate(app, 0, 0, app.generate_data);
                    }
                    else
                    {
                        app.renzoku_wep_rare_save[swk] = (short)gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
                    }
                    // A weapon with one trait is stored as {power, trait, level}; any other count
                    // passes two pairs, which are -1 when absent.
                    if (app.generate_data[2] == 1)
                    {
                        app.renzoku_wep_idx_save[swk] = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4] });
                    }
                    else
                    {
                        app.renzoku_wep_idx_save[swk] = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6] });
                    }
                    // A draw adds one to gatya_rare_cnt at its first trait that gatya_only_chk
                    // flags. It does not count when that trait is the second one and the weapon's
                    // own first effect is nonzero; later traits are not checked.
                    for (i = 0; i < app.generate_data[2]; i++)
                    {
                        if (gatya_only_chk(app, app.generate_data[3 + i * 2]) != 0)
                        {
                            if ((i != 1) || (wep_fast_kouka_tbl[(app.generate_data[0] - 115) * 2] == 0))
                            {
                                app.gatya_rare_cnt++;
                            }
                            break;
                        }
                    }
                }
                // The batch shows the first draw's rarity and returns that draw's weapon index.
                generate_ptn = app.renzoku_wep_rare_save[0];
                ret_wep_idx = app.renzoku_wep_idx_save[0];
                // Batch price: mode 1 goes through item_chk, with item_chk_cnt set from
                // gatya_10_price_tbl[0]; other modes take gatya_10_price_tbl[1] points off
                // kakin_hensu slot 0 and log analytics index 87 + selOdr.
                if (mode == 1)
                {
                    app.item_chk_cnt = gatya_10_price_tbl[0];
                    item_chk(app, 310, 0);
                }
                else
                {
                    sint_add(app, app.kakin_hensu, 0, gatya_10_price_tbl[1] * -1);
                    analytics_send_idx(app, 87 + app.selOdr, 1L);
                }
                draw_2d_req_init(app);
                // The result image, 990 + rarity, is requested at the screen centre 480, 320,
                // shifted by the screen offsets.
                draw_2d_req(app, 990 + generate_ptn, 480 + this.screen_ofx, 320 + this.screen_ofy);
                // 汎用セーブ　プレイ時間
                start_play_time = now_get_game_time(app);
                // The elapsed play time is read before startGameTime is reset to now, so the saves
                // carry the time up to this play and counting restarts from here.
                app.startGameTime = currentTimeMillis();
                // From a message's GSP shop the saves leave the message's state out, as the save
                // screen does (menu_save_ctrl).
                if (app.kakin_shop_flg == 0)
                {
                    app.scr_hensu[7] = 1;
                    app.scr_hensu[276] = 0;
                    app.scr_hensu[277] = 0;
                }
                // A save slot below 3 is written as it is; from 3 upward the number moves up by
                // one, so the player's slot is never 3, which the next call always writes.
                // Example: sys_save[4] = 3 writes slot 4, then slot 3.
                if (app.sys_save[4] < 3)
                {
                    game_save(app, start_play_time, app.sys_save[4]);
                }
                else
                {
                    game_save(app, start_play_time, app.sys_save[4] + 1);
                }
                game_save(app, start_play_time, 3);
                // Puts back the message state that kakin_menu_save_init kept in keep_msg_game.
                if (app.kakin_shop_flg == 0)
                {
                    app.scr_hensu[276] = app.keep_msg_game[0];
                    app.scr_hensu[277] = app.keep_msg_game[1];
                    app.scr_hensu[7] = app.keep_msg_game[2];
                }

                // 金貨のデータを自動で保存
                data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
            }
            else
            {
                // Single play follows the batch steps with one draw. Non-1 modes are priced from
                // gatya_price_tbl[selOpt], analytics logs 63 or 64 + selOdr, and the weapon is
                // stored after the image request.
                draw_2d_req_init(app);
                if (mode == 1)
                {
                    generate_ptn = (short)gatya_item_generate(app, 0, 0, app.generate_data);
                    item_chk(app, 310, 0);
                    analytics_send_idx(app, 63, 1L);
                }
                else
                {
                    generate_ptn = (short)gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
                    sint_add(app, app.kakin_hensu, 0, (gatya_price_tbl[app.selOpt]) * -1);
                    analytics_send_idx(app, 64 + app.selOdr, 1L);
                }
                draw_2d_req(app, 990 + generate_ptn, 480 + this.screen_ofx, 320 + this.screen_ofy);
                if (app.generate_data[2] == 1)
                {
                    ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4] });
                }
                else
                {
                    ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6] });
                }
                // gatya_rare_cnt is reset here, so it counts only this draw, by the same rule as
                // the batch.
                app.gatya_rare_cnt = 0;
                for (i = 0; i < app.generate_data[2]; i++)
                {
                    if (gatya_only_chk(app, app.generate_data[3 + i * 2]) != 0)
                    {
                        if ((i != 1) || (wep_fast_kouka_tbl[(app.generate_data[0] - 115) * 2] == 0))
                        {
                            app.gatya_rare_cnt++;
                        }
                        break;
                    }
                }
                // 汎用セーブ　プレイ時間
                start_play_time = now_get_game_time(app);
                app.startGameTime = currentTimeMillis();
                // From a message's GSP shop the saves leave the message's state out, as the save
                // screen does (menu_save_ctrl).
                if (app.kakin_shop_flg == 0)
                {
                    app.scr_hensu[7] = 1;
                    app.scr_hensu[276] = 0;
                    app.scr_hensu[277] = 0;
                }
                if (app.sys_save[4] < 3)
                {
                    game_save(app, start_play_time, app.sys_save[4]);
                }
                else
                {
                    game_save(app, start_play_time, app.sys_save[4] + 1);
                }
                game_save(app, start_play_time, 3);
                if (app.kakin_shop_flg == 0)
                {
                    app.scr_hensu[276] = app.keep_msg_game[0];
                    app.scr_hensu[277] = app.keep_msg_game[1];
                    app.scr_hensu[7] = app.keep_msg_game[2];
                }

                // 金貨のデータを自動で保存
                data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
            }
        }
        else
        {
            // Test draw: picks the tables by mode the same way and fills generate_data, touching
            // nothing else.
            if (mode == 1)
            {
                generate_ptn = (short)gatya_item_generate(app, 0, 0, app.generate_data);
            }
            else
            {
                generate_ptn = (short)gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
            }
            ret_wep_idx = -1;
        }
        return generate_ptn;
    }

    /// <summary>
    /// Sets the sideways drift, in whole pixels per frame, that type-1 objects take. Only vec 0 and
    /// 2 give wind: 0 gives a negative drift and 2 a positive one; any other vec leaves it at 0.
    /// World maps (scr_hensu[299] &lt;= 2) use 4, or 8 once scr_flg[KEY_DIR_23] is set; other maps
    /// use 5. Example: vec 0 on a world map with the flag clear gives -4.
    /// </summary>
    private void map_top_obj_wind_set(GameLib app, int vec)
    {
        app.map_top_obj_wind = 0;
        if ((vec == 0) || (vec == 2))
        {
            if (app.scr_hensu[299] <= 2)
            {
                if (app.scr_flg[KEY_DIR_23] == 0)
                {
                    app.map_top_obj_wind = 4;
                }
                else
                {
                    app.map_top_obj_wind = 8;
                }
            }
            else
            {
                app.map_top_obj_wind = 5;
            }
            if (vec == 0)
            {
                app.map_top_obj_wind *= -1;
            }
        }
    }

    /// <summary>
    /// Returns 1 when (x, y) lies inside any rectangle of world_snow_area_tbl, else 0; an empty
    /// table always gives 0.
    /// </summary>
    private int snow_area_chk(GameLib app, int x, int y)
    {
        int cnt, size;
        int ret = 0;
        for (size = world_snow_area_tbl.GetLength(0), cnt = 0; cnt < size; cnt++)
        {
            if ((x >= world_snow_area_tbl[cnt, 0]) && (x < world_snow_area_tbl[cnt, 2]) && (y >= world_snow_area_tbl[cnt, 1]) && (y < world_snow_area_tbl[cnt, 3]))
            {
                ret = 1;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns the index of the first of the map's scr_stop_cnt stop rectangles that holds (x, y),
    /// tested half-open like snow_area_chk. A point inside no rectangle also returns 0, so it reads
    /// the same as area 0.
    /// </summary>
    private int map_stop_area_chk(GameLib app, int x, int y)
    {
        int cnt;
        int ret = 0;
        for (cnt = 0; cnt < app.scr_stop_cnt; cnt++)
        {
            if ((x >= app.scr_stop[cnt][0]) && (x < app.scr_stop[cnt][2]) && (y >= app.scr_stop[cnt][1]) && (y < app.scr_stop[cnt][3]))
            {
                ret = cnt;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Empties all 400 slots (use -1 marks a free slot, ptn -1 one with nothing to draw) and clears
    /// the timers and mode. Only then does map_top_obj_chk decide, from the current map and player
    /// position, whether objects run and which type.
    /// </summary>
    private void map_top_obj_init(GameLib app)
    {
        app.map_top_obj_on = 0;
        app.map_top_obj_make_time = 0;
        app.map_top_obj_make_time_max = 0;
        app.map_top_obj_type = 0;
        app.map_top_obj_mode = 0;
        app.map_top_obj_sub_time = 0;
        for (int cnt = 0; cnt < 400; cnt++)
        {
            app.map_top_obj_use[cnt] = -1;
            app.map_top_obj_x[cnt] = 0;
            app.map_top_obj_y[cnt] = 0;
            app.map_top_obj_ptn[cnt] = -1;
        }
        map_top_obj_chk(app);
    }

    /// <summary>
    /// Fills the first free slot of the 400 and returns its index, or returns -1 and stores nothing
    /// when all are in use. x, y and the speeds arrive already scaled by 65535; time, alpha (100)
    /// and work start fresh.
    /// </summary>
    private int map_top_obj_make(GameLib app, int type, int x, int y, int ptn, int spdx, int spdy)
    {
        int cnt;

        for (cnt = 0; cnt < 400; cnt++)
        {
            if (app.map_top_obj_use[cnt] == -1)
            {
                break;
            }
        }
        if (cnt < 400)
        {
            app.map_top_obj_use[cnt] = (sbyte)type;
            app.map_top_obj_x[cnt] = x;
            app.map_top_obj_y[cnt] = y;
            app.map_top_obj_ptn[cnt] = ptn;
            app.map_top_obj_spdx[cnt] = spdx;
            app.map_top_obj_spdy[cnt] = spdy;
            app.map_top_obj_time[cnt] = 0;
            app.map_top_obj_alpha[cnt] = 100;
            app.map_top_obj_work[cnt] = 0;
            return cnt;
        }
        return -1;
    }

    /// <summary>
    /// World maps (scr_hensu[299] &lt;= 2) always run type 0. Other maps look up their row in
    /// top_obj_make_area_tbl: element 0 is the type, elements from 1 are stop areas, and objects
    /// run only when the player's area is among them. A row holding just the type, such as { 0 },
    /// matches no area, so objects stay off.
    /// </summary>
    private void map_top_obj_chk(GameLib app)
    {
        int cnt;
        sbyte flg = 0;
        if (app.scr_hensu[299] <= 2)
        {
            app.map_top_obj_on = 1;
            app.map_top_obj_type = 0;
        }
        else
        {
            int stop_area = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            for (cnt = 1; cnt < top_obj_make_area_tbl[app.scr_hensu[299] - 3].Length; cnt++)
            {
                if (top_obj_make_area_tbl[app.scr_hensu[299] - 3][cnt] == stop_area)
                {
                    flg = 1;
                    app.map_top_obj_type = top_obj_make_area_tbl[app.scr_hensu[299] - 3][0];
                    break;
                }
            }
            app.map_top_obj_on = flg;
        }
    }

    /// <summary>
    /// Runs each frame while objects are on and scr_flg[139] is clear. Unless rireki_disp_flg is
    /// set, it first spawns by type. Then, in one pass over the 400 slots, it moves each live
    /// object, converts it to screen coordinates, and either retires or draws it. Positions are
    /// pixels times 65535; types 0 and 2 hold map coordinates offset by scr_x, scr_y, while types 1
    /// and 3 hold screen coordinates.
    /// </summary>
    private void map_top_obj_draw(GameLib app)
    {
        int cnt;
        int stop_area, obj_num, mx, my, mp, j;
        int x = 0;
        int y = 0;
        int ax = 0;
        int str_ptn = -1;
        // Type-1 sideways jitter per frame: half a pixel one way, none, or half a pixel the other
        // way.
        int[] mvp = new int[] { -32767, 0, 32767 };
        int aw = 0;
        int r; int s;
        int[] wka = new int[3];
        if ((app.map_top_obj_on != 0) && (app.scr_flg[139] == 0))
        {
            if (app.rireki_disp_flg == 0)
            {
                app.map_top_obj_make_time++;
                if ((app.map_top_obj_type == 0) || (app.map_top_obj_type == 3))
                {
                    // Every 600 frames, a type-3 map in mode 0 has a 30% chance to start darkening
                    // (mode 1), but not while Scr_lock_chk holds or a message wait runs. Type-0
                    // maps always spawn a cloud at that moment; type-3 maps spawn one only while
                    // the mode is still 0.
                    if ((app.map_top_obj_make_time % 600) == 0)
                    {
                        if (app.map_top_obj_type == 3)
                        {
                            if (app.map_top_obj_mode == 0)
                            {
                                if (((srnd(app) % 100) < 30) && !Scr_lock_chk(app) && (app.scr_msg_wait == 0))
                                {
                                    app.map_top_obj_mode = 1;
                                }
                            }
                        }
                        if ((app.map_top_obj_type == 0) || (app.map_top_obj_mode == 0))
                        {
                            // Picks one of the eight rows of top_obj_make_tbl and one of the three
                            // patterns starting at its pattern number. When zoomed (layer_zoom[1]
                            // not 1, or zoom_normal_flg set), the row's x is doubled and counted
                            // from half a screen width left of scr_x, and y starts 320 higher.
                            // Either way the cloud starts twice its pattern height above, with
                            // srnd % 120 - 60 added to x. Example, unzoomed, row 2: x = scr_x +
                            // 300 + that jitter.
                            obj_num = srnd(app) & 7;
                            str_ptn = top_obj_make_tbl[obj_num, 1] + srnd(app) % 3;
                            if ((layer_zoom[1] != 1.0f) || (this.zoom_normal_flg != 0))
                            {
                                x = app.scr_x - this.screen_width / 2 + top_obj_make_tbl[obj_num, 0] * 2 + srnd(app) % 120 - 60;
                                y = app.scr_y - 320 - get_ptn_height(app, str_ptn) * 2;
                            }
                            else
                            {
                                x = app.scr_x + top_obj_make_tbl[obj_num, 0] + srnd(app) % 120 - 60;
                                y = app.scr_y - get_ptn_height(app, str_ptn) * 2;
                            }
                            map_top_obj_make(app, 0, x * 65535, y * 65535,
                                str_ptn, top_obj_make_tbl[obj_num, 2], top_obj_make_tbl[obj_num, 3]);
                        }
                    }
                    if (app.map_top_obj_type == 3)
                    {
                        if (app.map_top_obj_mode >= 1)
                        {
                            // Type-3 phases: mode 1 lasts 10 frames and then becomes mode 2. Mode
                            // 2 holds until a screen lock or message wait, or a 40% roll every 300
                            // frames, moves it to mode 3. Mode 3 lasts 20 frames and returns to 0.
                            // map_top_obj_draw2 draws the matching dimming.
                            if (app.map_top_obj_mode == 3)
                            {
                                app.map_top_obj_sub_time++;
                                if (app.map_top_obj_sub_time >= 20)
                                {
                                    app.map_top_obj_mode = 0;
                                    app.map_top_obj_sub_time = 0;
                                }
                            }
                            else if (app.map_top_obj_mode == 1)
                            {
                                app.map_top_obj_sub_time++;
                                if (app.map_top_obj_sub_time >= 10)
                                {
                                    app.map_top_obj_mode = 2;
                                    app.map_top_obj_sub_time = 0;
                                }
                            }
                            else if (app.map_top_obj_mode == 2)
                            {
                                if (Scr_lock_chk(app) || (app.scr_msg_wait != 0))
                                {
                                    app.map_top_obj_mode = 3;
                                    app.map_top_obj_sub_time = 0;
                                }
                                else if (((app.map_top_obj_make_time % 300) == 0) && ((srnd(app) % 100) < 40))
                                {
                                    app.map_top_obj_mode = 3;
                                    app.map_top_obj_sub_time = 0;
                                }
                                // Every 5 frames in mode 2, 24 type-3 objects are spread across
                                // one and a half screen widths, starting half a width left of the
                                // view. Each gets srnd % 20 - 10 added and is shifted by a tenth
                                // of the spacing times make_time % 10, which is 0 or 5 here.
                                // Example, width 960: the spacing is 60, so on alternate spawns
                                // the row sits 30 px further left. With ptn -1, this method moves
                                // and retires them but never draws them; work holds 330.
                                if ((app.map_top_obj_make_time % 5) == 0)
                                {
                                    stop_area = app.map_top_obj_make_time % 10;
                                    obj_num = 24;
                                    for (cnt = 0; cnt < obj_num; cnt++)
                                    {
                                        x = -this.screen_ofx - this.screen_width / 2 + ((this.screen_width + this.screen_width / 2) / obj_num) * cnt +
                                            srnd(app) % 20 - 10 - (((this.screen_width + this.screen_width / 2) / obj_num) / 10) * stop_area;
                                        y = -this.screen_ofy - 50 + srnd(app) % 30;
                                        aw = map_top_obj_make(app, 3, x * 65535, y * 65535,
                                            -1, (20 - (srnd(app) % 20 - 10)) * 65535, (40 - (srnd(app) % 20 - 10)) * 65535);
                                        if (aw >= 0)
                                        {
                                            app.map_top_obj_work[aw] = 330;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (app.map_top_obj_type == 2)
                {
                    // Type 2 spawns every 600 frames from row (srnd & 7) + 8 and packs a random 0
                    // to 7 into bits 24 and up of the pattern. At draw time that byte picks the
                    // kumo2_ctrl_tbl row, and the low 24 bits are the pattern, which is why
                    // heights use str_ptn & 0xffffff. Unlike type 0, the height is not doubled.
                    if ((app.map_top_obj_make_time % 600) == 0)
                    {
                        obj_num = (srnd(app) & 7) + 8;
                        str_ptn = top_obj_make_tbl[obj_num, 1] | ((srnd(app) & 7) << 24);
                        if ((layer_zoom[1] != 1.0f) || (this.zoom_normal_flg != 0))
                        {
                            x = app.scr_x - this.screen_width / 2 + top_obj_make_tbl[obj_num, 0] * 2 +
                                srnd(app) % 120 - 60;
                            y = app.scr_y - 320 - get_ptn_height(app, str_ptn & 0xffffff);
                        }
                        else
                        {
                            x = app.scr_x + top_obj_make_tbl[obj_num, 0] +
                                srnd(app) % 120 - 60;
                            y = app.scr_y - get_ptn_height(app, str_ptn & 0xffffff);
                        }
                        map_top_obj_make(app, 2, x * 65535, y * 65535, str_ptn,
                            top_obj_make_tbl[obj_num, 2], top_obj_make_tbl[obj_num, 3]);
                    }
                }
            }
            // Wind in fixed point, added below to type-1 objects that are inside the view.
            ax = app.map_top_obj_wind * 65535;
            this.clip_enable_flg = false;
            for (cnt = 0; cnt < 400; cnt++)
            {
                if (app.map_top_obj_use[cnt] >= 0)
                {
                    if (app.map_top_obj_use[cnt] == 0)
                    {
                        app.map_top_obj_x[cnt] += app.map_top_obj_spdx[cnt];
                        app.map_top_obj_y[cnt] += app.map_top_obj_spdy[cnt];
                        x = app.map_top_obj_x[cnt] / 65535 - app.scr_x;
                        y = app.map_top_obj_y[cnt] / 65535 - app.scr_y;
                        // Once type-3 darkening starts (mode >= 1), type-0 clouds lose 10 alpha
                        // per frame and reach 0 after 10 frames, which retires them below.
                        if (app.map_top_obj_mode >= 1)
                        {
                            app.map_top_obj_alpha[cnt] -= 10;
                            if (app.map_top_obj_alpha[cnt] <= 0)
                            {
                                app.map_top_obj_alpha[cnt] = 0;
                            }
                        }
                    }
                    else if (app.map_top_obj_use[cnt] == 1)
                    {
                        if (app.rireki_disp_flg == 0)
                        {
                            // Type 1 moves by the mvp jitter, falls srnd % 3 px plus its speed,
                            // and takes the wind only while inside the 960 px view widened by
                            // screen_ofx on each side.
                            app.map_top_obj_x[cnt] += mvp[srnd(app) % 3];
                            app.map_top_obj_y[cnt] += ((srnd(app) % 3) * 65535) + app.map_top_obj_spdy[cnt];
                            if ((app.map_top_obj_x[cnt] / 65535 >= -this.screen_ofx) && (app.map_top_obj_x[cnt] / 65535 < 960 + this.screen_ofx))
                            {
                                app.map_top_obj_x[cnt] += ax;
                            }
                        }
                        x = app.map_top_obj_x[cnt] / 65535;
                        y = app.map_top_obj_y[cnt] / 65535;
                        // While wind blows, an object that has just crossed an edge (within 10 px
                        // of it) is moved to the opposite edge, so drifting objects wrap around
                        // instead of leaving.
                        if (app.map_top_obj_wind != 0)
                        {
                            if ((app.map_top_obj_x[cnt] / 65535 >= 960 + this.screen_ofx) && (app.map_top_obj_x[cnt] / 65535 < (960 + this.screen_ofx + 10)))
                            {
                                app.map_top_obj_x[cnt] = -this.screen_ofx * 65535;
                            }
                            else if ((app.map_top_obj_x[cnt] / 65535 < -this.screen_ofx) && (app.map_top_obj_x[cnt] / 65535 > (-this.screen_ofx - 10)))
                            {
                                app.map_top_obj_x[cnt] = (960 + this.screen_ofx - 1) * 65535;
                            }
                        }
                    }
                    else if (app.map_top_obj_use[cnt] == 2)
                    {
                        // Type 2 stays still while rireki_disp_flg is set; types 0 and 3 keep
                        // moving regardless.
                        if (app.rireki_disp_flg == 0)
                        {
                            app.map_top_obj_x[cnt] += app.map_top_obj_spdx[cnt];
                            app.map_top_obj_y[cnt] += app.map_top_obj_spdy[cnt];
                        }
                        x = app.map_top_obj_x[cnt] / 65535 - app.scr_x;
                        y = app.map_top_obj_y[cnt] / 65535 - app.scr_y;
                    }
                    else if (app.map_top_obj_use[cnt] == 3)
                    {
                        app.map_top_obj_x[cnt] += app.map_top_obj_spdx[cnt];
                        app.map_top_obj_y[cnt] += app.map_top_obj_spdy[cnt];
                        x = app.map_top_obj_x[cnt] / 65535;
                        y = app.map_top_obj_y[cnt] / 65535;
                    }
                    if (app.rireki_disp_flg == 0)
                    {
                        app.map_top_obj_time[cnt]++;
                    }
                    // An object is retired when it is type 3 and past the bottom (640 +
                    // screen_ofy) or right edge (960 + screen_ofx). Any type is retired once y
                    // reaches one and a half screen heights or its alpha is 0. The && binds first,
                    // so the edge test applies only to type 3.
                    if ((app.map_top_obj_use[cnt] == 3) && ((y >= 640 + this.screen_ofy) || (x >= 960 + this.screen_ofx)) || ((y >= this.screen_height + this.screen_height / 2) || (app.map_top_obj_alpha[cnt] == 0)))
                    {
                        app.map_top_obj_use[cnt] = -1;
                    }
                    else if (app.map_top_obj_ptn[cnt] >= 0)
                    {
                        if (app.map_top_obj_use[cnt] == 2)
                        {
                            mp = (app.map_top_obj_ptn[cnt] >> 24) & 0xff;
                            str_ptn = app.map_top_obj_ptn[cnt] & 0xffffff;
                            // Each of the three channels runs a triangle wave over its period: the
                            // first half goes linearly from part 0 to part 1, the second half
                            // back. Example {80, 100, 60}: time 15 gives 80 + 20 * 15 / 30 = 90;
                            // time 45 gives r = 15 and 100 - 20 * 15 / 30 = 90.
                            for (j = 0; j < 3; j++)
                            {
                                r = app.map_top_obj_time[cnt] % this.kumo2_ctrl_tbl[mp, j, 2];
                                s = this.kumo2_ctrl_tbl[mp, j, 2];
                                if (r < s / 2)
                                {
                                    wka[j] = this.kumo2_ctrl_tbl[mp, j, 0] + (this.kumo2_ctrl_tbl[mp, j, 1] - this.kumo2_ctrl_tbl[mp, j, 0]) * r / (s / 2);
                                }
                                else
                                {
                                    r -= s / 2;
                                    wka[j] = this.kumo2_ctrl_tbl[mp, j, 1] + (this.kumo2_ctrl_tbl[mp, j, 0] - this.kumo2_ctrl_tbl[mp, j, 1]) * r / (s / 2);
                                }
                            }
                            // all_ptn holds four values per pattern (source x, y, width, height),
                            // and all_idx gives the pattern's image. The sprite is scaled by
                            // wka[2] and wka[1] percent and centred on (x, y) by half its scaled
                            // size; wka[0] and the map's kumo2_col_tbl colour are passed along.
                            mx = app.all_idx[str_ptn];
                            mp = str_ptn * 4;
                            my = kumo2_col_tbl[app.scr_hensu[299] - 3];
                            SprReqSubRGB(this.shared_data.all_img[mx], x - app.all_ptn[mp + 2] * wka[2] / 100 / 2, y - app.all_ptn[mp + 3] * wka[1] / 100 / 2,
                                app.all_ptn[mp], app.all_ptn[mp + 1], app.all_ptn[mp + 2], app.all_ptn[mp + 3], 0, 0, wka[2] / 100.0f, wka[1] / 100.0f, 0, 0, 0, wka[0], my);
                        }
                        else if (app.map_top_obj_use[cnt] == 0)
                        {
                            // Type-0 clouds go through draw_ptn_sub2 with 200, 200 and their
                            // fading alpha; other types that have a pattern use plain draw_ptn.
                            this.draw_ptn_sub2(app, app.map_top_obj_ptn[cnt], x, y, 200, 200, 0,
                                app.map_top_obj_alpha[cnt], 100, 0, 0, 0, 0, 0, 0);
                        }
                        else
                        {
                            draw_ptn(app, app.map_top_obj_ptn[cnt], x, y);
                        }
                    }
                }
            }
            this.clip_enable_flg = true;
        }
    }

    /// <summary>
    /// Full-screen black layer for type-3 darkening; the value sits in the top byte because + binds
    /// before &lt;&lt;. Mode 1 fades in with a = sub_time / 2 and a top byte of a * 10 * 255 / 100,
    /// so sub_time 8 gives a = 4 and 102. Mode 2 holds 0x7F, the value a = 5 gives. Mode 3 keeps
    /// that for 10 frames, then steps down the same way (sub_time 18 gives 25), and
    /// map_top_obj_draw returns to mode 0 at 20.
    /// </summary>
    private void map_top_obj_draw2(GameLib app)
    {
        int a;
        if ((app.map_top_obj_on != 0) && (app.scr_flg[139] == 0))
        {
            if (app.map_top_obj_mode == 1)
            {
                a = app.map_top_obj_sub_time / 2;
                fillRectRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0x00000000 + (a * 10 * 255 / 100) << 24, 0, 1);
            }
            else if (app.map_top_obj_mode == 3)
            {
                a = 0;
                if (app.map_top_obj_sub_time >= 10)
                {
                    a = (app.map_top_obj_sub_time - 10) / 2;
                }
                fillRectRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0x00000000 + ((5 - a) * 10 * 255 / 100) << 24, 0, 1);
            }
            else if (app.map_top_obj_mode == 2)
            {
                fillRectRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0x7F000000, 0, 1);
            }
            this.clip_enable_flg = false;
            this.clip_enable_flg = true;
        }
    }

    /// <summary>
    /// Adds (ofx, ofy) pixels, scaled by 65535, to every type-0 cloud, and only on world maps while
    /// objects are on. Other types and other maps are left alone.
    /// </summary>
    private void map_top_obj_ofs_add(GameLib app, int ofx, int ofy)
    {
        int cnt;
        if (((app.scr_hensu[299] <= 2) && (app.map_top_obj_on != 0)) && (app.scr_flg[139] == 0))
        {
            for (cnt = 0; cnt < 400; cnt++)
            {
                if ((app.map_top_obj_use[cnt] >= 0) && (app.map_top_obj_use[cnt] == 0))
                {
                    app.map_top_obj_x[cnt] += ofx * 65535;
                    app.map_top_obj_y[cnt] += ofy * 65535;
                }
            }
        }
    }

    /// <summary>
    /// Tints the screen while the player stands in listed stop areas. Each row of top_half_area_tbl
    /// is {scr_flg index, or negative for always; map number; RGB colour; opacity percent;
    /// alpha_mode; stop areas...}. The first row for the current map whose flag holds and whose
    /// list contains the player's area fills the screen and ends the search. An empty table draws
    /// nothing.
    /// </summary>
    private void top_half_draw(GameLib app)
    {
        int cnt, i, listCnt, arrayCnt;
        int kabe = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
        listCnt = this.top_half_area_tbl.Length;
        for (cnt = 0; cnt < listCnt; cnt++)
        {
            if (this.top_half_area_tbl[cnt][1] == app.scr_hensu[299])
            {
                if ((this.top_half_area_tbl[cnt][0] < 0) || (app.scr_flg[this.top_half_area_tbl[cnt][0]] != 0))
                {
                    arrayCnt = this.top_half_area_tbl[cnt].Length;
                    for (i = 5; i < arrayCnt; i++)
                    {
                        if (this.top_half_area_tbl[cnt][i] == kabe)
                        {
                            break;
                        }
                    }
                    if (i < arrayCnt)
                    {
                        this.shared_data.alpha_mode = (sbyte)this.top_half_area_tbl[cnt][4];
                        // The opacity percent goes into the top byte: 50 gives 127, so colour
                        // 0x000000 at 50 becomes 0x7F000000. alpha_mode is set only for this fill
                        // and is then reset to 0.
                        fillRectRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height,
                            this.top_half_area_tbl[cnt][2] | (this.top_half_area_tbl[cnt][3] * 255 / 100) << 24, 0, 1);
                        this.shared_data.alpha_mode = 0;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a party position to a character image row. ply_chr_narabi_tbl holds one entry, so only
    /// chr 0 is in range.
    /// </summary>
    private short get_ply_chr(GameLib app, int chr)
    {
        short ret = this.ply_chr_narabi_tbl[chr];
        return ret;
    }

    /// <summary>
    /// Returns column 0 of that character's row in chr_ptn_idx_tbl.
    /// </summary>
    private short get_ply_ptn(GameLib app, int chr)
    {
        short ret, s0;
        s0 = this.get_ply_chr(app, chr);
        ret = this.chr_ptn_idx_tbl[s0][0];
        return ret;
    }

    private int item_icon_ptn_get(GameLib app, int item_no)
    {
        int ret = get_item_icon(item_no);
        return ret;
    }

    /// <summary>
    /// Finds the group of item_no from the six ascending start numbers in item_base_tbl: the loop
    /// stops at the first base above item_no, and the result is one less. If the bases began 0,
    /// 100, 200, item 150 would stop at ret 2 and give group 1. A number at or past the last base
    /// gives 5; one below the first gives -1.
    /// </summary>
    private int item_group_get(GameLib app, int item_no)
    {
        int ret = 0;
        for (; ret < 6; ret++)
        {
            if (item_no < item_base_tbl[ret])
            {
                break;
            }
        }
        return ret - 1;
    }

    private void draw_title_init(GameLib app)
    {
    }

    /// <summary>
    /// Draws the title: the background stretched over the screen, then the logo revealed strip by
    /// strip while logo_cnt counts up, or whole once logo_cnt is -1, and finally image 3 near the
    /// bottom.
    /// </summary>
    private void draw_title(GameLib app)
    {
        int sa, d, y, width, i, j;
        y = 10;

        // Clipping is off for the background, which is stretched to 1136 x 768 from -88, -64,
        // larger than the 960 x 640 area the code draws into.
        this.clip_enable_flg = false;
        SprReqSubF(this.shared_data.all_img[2], -88, -64, -1, -1, -1, -1, 0, 0
            , 1136.0f / Iget_image_width(2), 768.0f / Iget_image_height(2), 0, -1, 0, 100, 100);
        this.clip_enable_flg = true;

        if (app.logo_cnt != -1)
        {
            // 1348 is pattern 337's entry in all_ptn (337 * 4), so j + 2 is the logo width, and
            // the strips come from image all_idx[337].
            j = 1348;
            app.logo_cnt++;
            d = 0;
            // The logo is cut into 10 px strips, with the last one narrower. Strip i starts at
            // logo_cnt i + 1 and gains 2 opacity per frame; once past 100 it counts as done, and d
            // becomes i + 1. Strips finish left to right, so the finished ones are drawn below as
            // one opaque block d * 10 wide. Example, width 300: 30 strips, the last finishing at
            // logo_cnt 80, when d * 10 = 300 sets logo_cnt to -1.
            for (i = 0; i < (app.all_ptn[j + 2] + 9) / 10; i++)
            {
                if (app.logo_cnt > i)
                {
                    sa = (app.logo_cnt - i) * 2;
                    if (sa > 100)
                    {
                        d = i + 1;
                        if (d * 10 >= app.all_ptn[j + 2])
                        {
                            app.logo_cnt = -1;
                        }
                    }
                    else
                    {
                        width = 10;
                        if ((i * 10 + 10) > app.all_ptn[j + 2])
                        {
                            width = app.all_ptn[j + 2] - (i * 10);
                        }
                        SprReqSub(this.shared_data.all_img[app.all_idx[337]]
                            , 480 - app.all_ptn[j + 2] / 2 + i * 10, -this.screen_ofy + y
                            , app.all_ptn[j] + i * 10, app.all_ptn[j + 1], width, app.all_ptn[j + 3]
                            , 0, 0, 100, 100, 0
                            , -1, 0, sa, 100);
                    }
                }
            }
            if (d > 0)
            {
                SprReqSub(this.shared_data.all_img[app.all_idx[337]]
                    , 480 - app.all_ptn[j + 2] / 2, -this.screen_ofy + y
                    , app.all_ptn[j], app.all_ptn[j + 1], d * 10, app.all_ptn[j + 3]
                    , 0, 0, 100, 100, 0
                    , -1, 0, 100, 100);
            }
        }
        else
        {
            draw_ptn(app, 337, 480 - get_ptn_width(app, 337) / 2, -screen_ofy + y);
        }
        // Image 3 is centred horizontally, 610 px down plus screen_ofy.
        _drawImageNum(app, 3, 480 - Iget_image_width(3) / 2, 610 + this.screen_ofy);
    }

    /// <summary>
    /// Title button at (x, y), 242 by 96, with its label; flg is 0 for draw_ptn_key.
    /// </summary>
    private void draw_ptn_key(GameLib app, string str, int x, int y, int key, int idx, int sel)
    {
        draw_ptn_key2(app, str, x, y, key, idx, sel, 0);
    }

    private void draw_ptn_key2(GameLib app, string str, int x, int y, int key, int idx, int sel, int flg)
    {
        draw_ptn_key_sub(app, str, x, y, 242, 96, key, idx, sel, flg);
    }

    /// <summary>
    /// Button window w by h at (x, y) with str centred on it, outlined in the colours the caller set.
    /// Touching it sets key bit key (1 << key), which the title and difficulty screens read. The
    /// cursor button (idx == sel) pulses while the cursor is shown (sys_save[KEY_DIR_17]); flg
    /// nonzero greys it out, but it stays touchable so the screen can refuse the choice itself.
    /// </summary>
    private void draw_ptn_key_sub(GameLib app, string str, int x, int y, int w, int h, int key, int idx, int sel, int flg)
    {
        // Keeps the colour in force on entry and restores it at the end, so the grey set for a
        // disabled button does not carry over to what is drawn next.
        int col = shared_data.now_col;
        int win_flg = 8;
        int alpha = 100;

        if (idx == sel && app.sys_save[KEY_DIR_17] != 0)
        {
            win_flg |= 16384;
        }
        if (flg != 0)
        {
            alpha = 50;
            __setColor(app, 9737364);
        }
        sys_key_req_num_tag(idx, 1);
        draw_win_cur_area(app, x, y, w, h, win_flg, 0, alpha, key);
        // The label is centred across with mode 5 and placed (h - font_size) / 2 down; for the 96
        // px title button and a font size of 24, that is 36 px.
        drawString_sub(app, str, x + w / 2, y + (h - font_size) / 2, 5);
        __setColor(app, col);
    }
}
