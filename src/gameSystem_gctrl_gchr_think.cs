/*
 * Runs one frame of behaviour for a field character and holds the tile-value lookups used when
 * moving on the map. gctrl_gchr_think first decides whether the character acts this frame: area
 * checks, alternate-frame throttling, and locks from a player action or effect can each stop it.
 * If it acts, it either moves toward gchr_object_x/y while running bounce, spin and add_pru
 * timers, or, once idle, loads the next step of its move script into those targets. map_data_get
 * leaves map_hit_base and map_hit_umi in app, and toti_kaidan_chk and map_hit_get read them, so it
 * must run before them. The kakoi list, reset by kakoi_init and filled by kakoi_req, holds
 * characters whose rectangles override tile values.
 */
using UnityEngine;

public partial class gameSystem
{
  /// <summary>
  /// Returns 1 on every early exit and when the player's idle step runs talk_chk. Otherwise it
  /// returns what ply_act_go or gctrl_gchr_move_add produced, or 0.
  /// </summary>
  private int gctrl_gchr_think(gameSystem.GameLib app, int num, int flg)
  {
    int result;

    int moveSize;

    int moveIdx;

    // skip == 1 ends the frame for this character. The value -1 acts like 0 in every later test.
    int skip = 0;

    // Cleared while the character is still moving or animating. While it stays nonzero, the
    // move-script and direction logic near the end runs.
    int idle = 1;

    // A type-1 character with index 2 or more that is not the action target and fails
    // scroll_area_chk is frozen.
    if (num >= 2 && app.gchr_move_type[num] != 9 && app.gchr_char_type[num] == 1 && app.ply_act_num != num && scroll_area_chk(app, app.gchr_x[num], app.gchr_y[num]) == 0)
    {
      skip = 1;
    }

    if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 65536) == 0 && app.gchr_atr_type[num] != 1 && !chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], KEY_ALL_WORK_IDX, 0))
    {
      // Outside the chk_scr_area region, characters alternate frames by index parity. For example,
      // with game_think_cnt = 6, even indices skip and odd ones run.
      if ((app.game_think_cnt & 1) == (num & 1))
      {
        skip = 1;
      }
      else
      {
        skip = -1;
      }
    }

    moveIdx = move_chr_chk(app, num);
    // Besides the skip cases, a dead character, or one without flag 8192, with no move script, not
    // type 5 and outside the area, also stops here.
    if (skip == 1 || !gchr_chk_life(app, num) || (app.gchr_flg[num] & 8192) == 0 && moveIdx == -1 && app.gchr_move_type[num] != 5 && !chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], KEY_ALL_WORK_IDX, 0))
    {
      // A pending out count is reset here: it sets KEY_DIR_2 in the flags and reloads
      // gchr_think_cnt before clearing the count.
      if (app.gchr_out_cnt[num] > 0)
      {
        app.gchr_flg[num] |= KEY_DIR_2;

        app.gchr_think_cnt[num] = KEY_ALL_WORK_IDX;
        app.gchr_out_cnt[num] = 0;
      }

      return 1;
    }

    // Type 5 keeps its previous position unchanged, because its motion is driven by gchr_think_cnt
    // and speed rather than by targets.
    if (app.gchr_move_type[num] != 5)
    {
      app.gchr_bef_x[num] = app.gchr_x[num];
      app.gchr_bef_y[num] = app.gchr_y[num];
    }

    result = 0;
    moveSize = 1;
    // Wide sprites below image 58 move in double-size steps. For example, gchr_atr_size_x 120
    // gives moveSize 2, while 60 stays at 1.
    if (app.gchr_image_num[num] < 58 && app.gchr_atr_size_x[num] > 60)
    {
      moveSize = 2;
    }

    // While a player action runs, only certain characters may act. Flag 10 blocks indices 2 and up
    // other than the target. With scr_hensu[1434] & KEY_DIR_SHARP, only the target and the player
    // act. Otherwise only the target acts, unless flag 11 with move_masu_flg 2.
    if (app.ply_act_flg > 0)
    {
      if (app.ply_act_flg == 10 && num >= 2 && app.ply_act_num != num)
      {
        return 1;
      }

      if ((app.ply_act_flg != 11 || num >= 2) && (app.scr_hensu[1434] & KEY_DIR_SHARP) != 0)
      {
        if (num != app.ply_act_num && num != app.plyIdx)
        {
          return 1;
        }
      }
      else
      {
        if ((app.ply_act_flg != 11 || app.move_masu_flg != 2) && num != app.ply_act_num)
        {
          return 1;
        }

        if (app.ply_act_flg == 11 && num >= 2)
        {
          return 1;
        }
      }

      result = ply_act_go(app, num);
    }
    else if (app.ply_efe_num >= 3 && app.ply_efe_num <= 5 && app.ply_efe_cnt >= 0)
    {
      if (num != app.plyIdx)
      {
        return 1;
      }
    }
    else if (app.gchr_move_type[num] == 5)
    {
      // Type 5 acts only while plyDth is 0. With positive speed it waits out gchr_think_cnt,
      // clamped at 0, before each gctrl_gchr_move call. With speed 0 it defers to
      // mov_flor_flg_chk.
      if (app.plyDth == 0)
      {
        int speed = app.gchr_spd[num];
        if (speed > 0)
        {
          if (app.gchr_think_cnt[num] == 0)
          {
            gctrl_gchr_move(app, num, app.gchr_move_muki[num], (short)speed, 3, app.gchr_spd[num], moveSize);
          }
          else
          {
            app.gchr_think_cnt[num]--;
            if (app.gchr_think_cnt[num] < 0)
            {
              app.gchr_think_cnt[num] = 0;
            }
          }
        }
        else
        {
          mov_flor_flg_chk(app, num);
        }
      }
    }
    else if (num == app.plyIdx && (app.ply_fmov_x[num] != app.gchr_object_x[num] * 65536 || app.ply_fmov_y[num] != app.gchr_object_y[num] * 65536) || (num != app.plyIdx && (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]) || (app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0)))
    {
      idle = 0;

      // When the player is within one speed step of ply_next_pos on an axis, that axis's key bits
      // are dropped from ply_next_pos_key. ~192 clears bits 64 and 128 for X, and ~9 clears bits 1
      // and 8 for Y.
      if (num == app.plyIdx && app.sys_save[KEY_DIR_14] <= 1 && app.ply_next_pos_key != 0L)
      {
        int distX = app.ply_next_pos_x - app.gchr_x[num];

        int distY = app.ply_next_pos_y - app.gchr_y[num];
        if (distX < 0)
        {
          distX *= -1;
        }

        if (distY < 0)
        {
          distY *= -1;
        }

        if (distX < app.gchr_spd[num])
        {
          app.ply_next_pos_key &= -193L;
        }

        if (distY < app.gchr_spd[num])
        {
          app.ply_next_pos_key &= -10L;
        }
      }

      result = gctrl_gchr_move_add(app, num, 1, moveIdx);
      app.gchr_stp_cnt[num] = 0;
      if (num == app.plyIdx)
      {
        if (app.scr_msg_wait != 3)
        {
          ply_trace(app);
        }

        // chg_key_flgw of -1 marks a pending switch request. Both branches set chg_key_flgw to 6
        // and force result 0, and the switch itself happens only when the masked chg_key_flg bits
        // are set and scr_hensu[269] and [270] are both 0 or 1.
        if (app.chg_key_flgw == -1L)
        {
          if ((app.chg_key_flg & 549453824L) != 0L && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2)
          {
            app.chg_key_flgw = 6L;
            app.chg_key_flg = 0L;
            app.last_sepa_cnt = 6;
            if ((app.scr_hensu[1434] & 76) == 0 && app.scr_flg[1652] == 0)
            {
              ply_main_chg(app);
              if (app.continue_flg != 2)
              {
                sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
              }
              else
              {
                app.last_sepa_cnt = KEY_DIR_6;
              }

              // All input latches are cleared after the switch.
              app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0L;
              snd_req_sub(app, KEY_DIR_SC_DN, 1);

              result = 0;
            }
          }
          else
          {
            app.chg_key_flgw = 6L;

            app.joy = app.joyTrg = 0L;

            result = 0;
          }
        }
      }

      app.gchr_stp_cnt[num] = 0;
      // add_pru alternates between 3 and 0 each frame, and the count drops on frames where it is
      // 0. For example, count 2 with add_pru 3 gives 0, then 3 (count 1), then 0, then 0 (count
      // 0), which ends with 0.
      if (app.gchr_add_pru_cnt[num] != 0)
      {
        if (app.gchr_add_pru[num] == 0)
        {
          app.gchr_add_pru_cnt[num]--;
          if (app.gchr_add_pru_cnt[num] == 0)
          {
            app.gchr_add_pru[num] = 0;
          }
          else
          {
            app.gchr_add_pru[num] = 3;
          }
        }
        else
        {
          app.gchr_add_pru[num] = 0;
        }
      }

      if (app.gchr_rot_add[num] != 0)
      {
        // The ones digit of gchr_rot_add is the wait in frames between quarter turns, and values
        // below KEY_DIR_6 turn the other way. The spin ends once gchr_muki returns to
        // gchr_rot_muki, which was stored as the starting facing, so it is one full turn.
        int rotWait = app.gchr_rot_add[num] % 10;
        int rotDir = 1;
        if (app.gchr_rot_add[num] < KEY_DIR_6)
        {
          rotDir = -1;
        }

        if ((app.gchr_rot_cnt[num] & 255) >= rotWait)
        {
          app.gchr_muki[num] += (sbyte)rotDir;
          app.gchr_muki[num] &= 3;
          if (app.gchr_muki[num] == app.gchr_rot_muki[num])
          {
            app.gchr_rot_add[num] = 0;
          }

          app.gchr_rot_cnt[num] = 0;
        }
        else
        {
          app.gchr_rot_cnt[num]++;
        }
      }

      // gchr_old_z counts remaining bounces and gchr_object_z is the vertical velocity. Each frame
      // the velocity falls by SYS_KEY_BUTTON_ON and is added to gchr_z. On touching 0 a bounce is
      // used up and the velocity is refilled from gchr_make_z. gchr_bef_z, if set, also spins the
      // character one step per frame, and a value of 1 turns it backward.
      if (app.gchr_old_z[num] != 0)
      {
        if (app.gchr_bef_z[num] != 0)
        {
          int rotDir = 1;
          if (app.gchr_bef_z[num] == 1)
          {
            rotDir = -1;
          }

          app.gchr_muki[num] += (sbyte)rotDir;
          app.gchr_muki[num] &= 3;
        }

        app.gchr_object_z[num] -= SYS_KEY_BUTTON_ON;
        app.gchr_z[num] += app.gchr_object_z[num];
        if (app.gchr_z[num] <= 0)
        {
          app.gchr_z[num] = 0;
          app.gchr_old_z[num]--;
          if (app.gchr_old_z[num] > 0)
          {
            app.gchr_object_z[num] = app.gchr_make_z[num];
          }
        }
      }
      else if (moveIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0)
      {
        idle = 1;
      }
    }
    else if (app.ply_act_num == num && ply_status_chk(app, 0))
    {
      // The action target rides on the player. For example, with gchr_atr_size_y 60 its y is the
      // player's y - 59 + 8, which is 51 above.
      if (app.ply_act_num == 1)
      {
        app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_muki[app.plyIdx];
      }

      int actY = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;

      app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.plyIdx];

      app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)actY;
      // Indices 0 and 1 also carry 16.16 positions in ply_fmov_x/y, which must be kept equal to
      // gchr_x/y times 65536 whenever those are set directly.
      if (app.ply_act_num < 2)
      {
        app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;

        app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
      }
    }

    if (idle != 0 && (app.gchr_flg[num] & 2) == 0)
    {
      // Characters with flag 2 skip every idle step below. The others first lose flag bit 512.
      app.gchr_flg[num] &= -513;
      // The character is pushed one step back, opposite its facing, with step = 60 / cel_move_cnt.
      // Bits 64 and 128 are set meanwhile. The player also checks for a talk target ahead, and its
      // index can start action 11 or the srp state depending on the atrWlk[3] and atrWlk[5]
      // limits.
      if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0)
      {
        int talkIdx = -1;
        app.gchr_flg[num] |= 192;

        sbyte backMuki = (sbyte)(app.gchr_muki[num] + 2 & 3);

        int step = 60 / cel_move_cnt;
        gctrl_gchr_move(app, num, backMuki, (short)step, 1, step, moveSize);
        if (num == app.plyIdx)
        {
          talkIdx = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[num], 3);
          if (app.atrWlk[3] > 0 && talkIdx >= 0 && talkIdx <= app.atrWlk[3])
          {
            ply_act_init(app, num, 11);
          }
          else if (app.atrWlk[5] > 0 && talkIdx >= 0 && talkIdx <= app.atrWlk[5])
          {
            app.ply_srp_flg = 1;
            app.ply_srp_cnt = 8;
          }

          result = 1;
        }

        // ~1049792 clears bits 64, 128, 1024 and 1048576. With flag 1048576 and no talk target
        // this waits until gchr_stp_cnt is positive.
        if (talkIdx < 0 && (app.gchr_flg[num] & 1048576) != 0)
        {
          if (app.gchr_stp_cnt[num] > 0)
          {
            app.gchr_flg[num] &= -1049793;
          }
        }
        else
        {
          app.gchr_flg[num] &= -1049793;
          if (app.ply_srp_flg == 0)
          {
            app.gchr_move_muki[num] = app.gchr_muki[num];
          }

          if (app.gchr_dam_cnt[num] > 6)
          {
            app.gchr_dam_cnt[num] = 6;
          }
        }
      }
      else if (app.gchr_out_cnt[num] != 0)
      {
        // While gchr_out_cnt is nonzero, the character turns a quarter each time its low two bits
        // are 0. The count is not changed here.
        if ((app.gchr_out_cnt[num] & 3) == 0)
        {
          app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)(app.gchr_muki[num] + 1 & 3);
        }
      }

      if (moveIdx != -1)
      {
        // Wait frames between script steps run down here. Holding _KEY_DIR_SELECT with scr_flg[59]
        // set for index 0 raises shared_data.frate_high during the wait.
        if (app.move_wait_time[moveIdx] > 0)
        {
          app.move_wait_time[moveIdx]--;
          if ((app.joy & _KEY_DIR_SELECT) != 0L && app.scr_flg[59] != 0 && num == 0)
          {
            shared_data.frate_high = 200;
          }
        }
        else if (app.move_pos_idx[moveIdx] < app.move_pos_cnt[moveIdx])
        {
          // Each script step sets the next target from move_pos_x/y[pos]. A jump code of 2 places
          // the character there at once.
          int pos = app.move_pos_idx[moveIdx];

          int jumped = 0;
          app.gchr_object_x[num] = app.move_pos_x[moveIdx][pos];

          app.gchr_object_y[num] = app.move_pos_y[moveIdx][pos];
          if (app.move_jmp[moveIdx][pos] == 2)
          {
            app.gchr_x[num] = app.move_pos_x[moveIdx][pos];

            app.gchr_y[num] = app.move_pos_y[moveIdx][pos];
            if (num < 2)
            {
              app.ply_fmov_x[num] = app.gchr_x[num] * 65536;

              app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            }
          }
          else if (app.move_jmp[moveIdx][pos] != 0)
          {
            // For the player, a nonzero jump code other than 2 is stored as a warp to a position
            // on the current map (local_map_jmp 2) instead of moving the character, and q_save_flg
            // is set when scr_hensu[261] is 0. Other characters are placed directly and their view
            // is refreshed.
            if (app.plyIdx == num)
            {
              app.player_walk_end_flg_bk = app.player_walk_end_flg;

              app.worpPosX = app.move_pos_x[moveIdx][pos];

              app.worpPosY = app.move_pos_y[moveIdx][pos];

              app.worpMuki = app.gchr_muki[num];

              app.worpMap = app.mapNum;

              app.local_map_jmp = 2;

              app.scr_hensu[6] = 6;
              if (app.scr_hensu[261] == 0)
              {
                app.q_save_flg = true;
              }
            }
            else
            {
              app.gchr_x[num] = app.move_pos_x[moveIdx][pos];

              app.gchr_y[num] = app.move_pos_y[moveIdx][pos];
              if (num < 2)
              {
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;

                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
              }

              int view = v2_chr_view_chk(app, num);
              if (view != -1)
              {
                gctrl_char_view_change(app, num);
              }
            }

            if (num == app.plyIdx)
            {
              if (app.gchr_x[app.plyIdx] != app.ply_pos_buf[11][0] || app.gchr_y[app.plyIdx] != app.ply_pos_buf[11][1])
              {
                ply_buf_chg(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
              }
            }

            jumped = 1;
          }

          app.gchr_spd[num] = app.move_spd[moveIdx][pos];
          // Facing is taken from the script unless flag 128 is set without flg2 bit 8. move_muki
          // 127 means face the target, using sub_deg_get's angle split into four quarter-turn
          // sectors.
          if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
          {
            if (app.move_muki[moveIdx][pos] == 127)
            {
              if (app.gchr_x[num] != app.move_pos_x[moveIdx][pos] || app.gchr_y[num] != app.move_pos_y[moveIdx][pos])
              {
                short deg = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);

                app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)((deg + KEY_DIR_31) / 90 & 3);
                if (num == app.plyIdx)
                {
                  app.worpMuki = app.gchr_move_muki[num];
                }

                app.gchr_talk_flg[num] = -1;
                if (num < 2)
                {
                  app.ply_fmov_muki[num] = app.gchr_move_muki[num];
                }
              }
            }
            else
            {
              app.gchr_move_muki[num] = app.gchr_muki[num] = app.move_muki[moveIdx][pos];
              if (num == app.plyIdx)
              {
                app.worpMuki = app.gchr_move_muki[num];
                if (app.gchr_talk_id != -1)
                {
                  app.gchr_talk_flg[app.gchr_talk_id] = -1;

                  app.gchr_talk_id = -1;
                }
              }

              if (num < 2)
              {
                app.ply_fmov_muki[num] = app.gchr_move_muki[num];
              }
            }
          }

          if (jumped != 0 && num == app.ply_sub_num)
          {
            app.worpMukiSub = app.gchr_move_muki[num];
            app.worpPosXSub = app.gchr_x[num];
            app.worpPosYSub = app.gchr_y[num];
          }

          int npcIdx = ply_npc_get(app);
          if (npcIdx > 0 && npcIdx == num)
          {
            app.ply_npc_muki = app.gchr_muki[num];
          }

          app.move_wait_time[moveIdx] = app.move_wait[moveIdx][pos];
          if (app.move_flg_set[moveIdx][pos] != 0)
          {
            app.gchr_flg[num] |= app.move_flg_set[moveIdx][pos];
          }

          if (app.move_flg_clr[moveIdx][pos] != 0)
          {
            app.gchr_flg[num] &= ~app.move_flg_clr[moveIdx][pos];
          }

          // A bounce count starts with upward velocity 576, which also becomes the refill value.
          // Without bounces, a nonzero pyon_rot starts a spin instead: values under 10 are scaled
          // by 10 so their wait digit becomes 0. For example, 3 gives gchr_rot_add 30 and wait 0.
          if (app.move_pyon_cnt[moveIdx][pos] != 0)
          {
            app.gchr_old_z[num] = app.move_pyon_cnt[moveIdx][pos];

            app.gchr_object_z[num] = app.gchr_make_z[num] = 576;

            app.gchr_bef_z[num] = app.move_pyon_rot[moveIdx][pos];
          }
          else if (app.move_pyon_rot[moveIdx][pos] != 0)
          {
            int rot = app.move_pyon_rot[moveIdx][pos] & 255;
            if (rot < 10)
            {
              rot *= 10;
            }

            app.gchr_rot_add[num] = (sbyte)rot;

            app.gchr_rot_cnt[num] = 0;

            app.gchr_rot_muki[num] = app.gchr_muki[num];
          }

          if (app.move_pru_cnt[moveIdx][pos] != 0)
          {
            app.gchr_add_pru_cnt[num] = app.move_pru_cnt[moveIdx][pos];

            app.gchr_add_pru[num] = 3;
          }

          // Each step holds one command. Its first element selects the effect, sound, flag,
          // variable or vibration handler, and any other code does nothing.
          for (int cmdNo = 0; cmdNo < 1; cmdNo++)
          {
            var cmd = app.move_cmd_para[moveIdx][pos][cmdNo];
            switch (cmd[0])
            {
              case 69:
                efe_set(app, cmd[1], cmd[2], cmd[3], cmd[4], cmd[5]);
                break;
              case 77:
                scr_snd_req(app, cmd[1], cmd[2]);
                break;
              case 68:
              case 70:
              case 85:
                scr_flg_set(app, cmd[1], cmd[2]);
                break;
              case 72:
                scr_hensu_set(app, cmd[1], cmd[2]);
                break;
              case 86:
                vib_time_set(app, cmd[1]);
                break;
            }
          }

          app.move_pos_idx[moveIdx]++;

          // A one-shot script is removed as soon as its last step leaves nothing to wait for,
          // without needing another idle frame.
          if (app.move_lop_flg[moveIdx] == 0 && app.move_wait_time[moveIdx] == 0 && app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num] && app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0)
          {
            move_chr_kill(app, num);
          }
        }
        else if (app.move_lop_flg[moveIdx] != 0)
        {
          app.move_pos_idx[moveIdx] = 0;
        }
        else
        {
          move_chr_kill(app, num);
        }
      }
      else if (tnk_act_chk(app, num) && muki_chg_chk(app, num))
      {
        if (app.gchr_move_type[num] == KEY_DIR_3)
        {
          switch_on_chr_chk(app, num);
        }
        else if (app.gchr_move_type[num] == KEY_DIR_4)
        {
          bomb_chr_think(app, num);
        }
        else if (app.gchr_move_type[num] == KEY_DIR_5)
        {
          tbox_tmp_think(app, num);
        }
      }
    }

    return result;
  }

  /// <summary>
  /// Counts gchr_muki_chg down by one per call and returns false while it was nonzero. For example,
  /// a count of 2 gives false, false, then true.
  /// </summary>
  private bool muki_chg_chk(gameSystem.GameLib app, int num)
  {
    if (app.gchr_muki_chg[num] != 0)
    {
      app.gchr_muki_chg[num]--;

      return false;
    }

    return true;
  }

  /// <summary>
  /// Returns atrWlk[1] - 1, floored at 0. map_hit_get substitutes this or atrWlk[1] itself to
  /// override a tile's value.
  /// </summary>
  private int move_ok_hit_get(gameSystem.GameLib app)
  {
    int hit = app.atrWlk[1] - 1;
    if (hit < 0)
    {
      hit = 0;
    }

    return hit;
  }

  /// <summary>
  /// Tests the range [atrWlkStiStart, atrWlk[KEY_DIR_9]). On a miss it retries with map_hit_base,
  /// the raw tile saved by the last map_data_get, so that call must come first.
  /// </summary>
  public bool toti_kaidan_chk(gameSystem.GameLib app, int hit)
  {
    bool result = false;
    if (hit >= app.atrWlkStiStart && hit < app.atrWlk[KEY_DIR_9])
    {
      result = true;
    }
    else if (hit != app.map_hit_base)
    {
      hit = app.map_hit_base;
      if (hit >= app.atrWlkStiStart && hit < app.atrWlk[KEY_DIR_9])
      {
        result = true;
      }
    }

    return result;
  }

  /// <summary>
  /// Outside the map it returns atrWlk[1] and leaves map_hit_base and map_hit_umi as they were.
  /// Inside, it takes the low 12 bits of map_data, records them, and sets map_hit_umi when the
  /// value lies in (atrWlk[1], atrWlk[3]] and atrWlkCnt[3] is positive.
  /// </summary>
  public int map_data_get(gameSystem.GameLib app, int mx, int my)
  {
    int hit;
    if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y)
    {
      hit = app.atrWlk[1];
      return hit;
    }

    hit = app.map_data[mx][my] & 4095;

    app.map_hit_base = hit;

    app.map_hit_umi = 0;
    if (app.atrWlkCnt[3] > 0 && hit > app.atrWlk[1] && hit <= app.atrWlk[3])
    {
      app.map_hit_umi = 1;
    }

    // For values below atrWlk[1] or marked by map_hit_umi, a map_ex_data cell whose low byte is
    // not 255 replaces the value with the low 12 bits of map_ex_data_hit.
    if (hit < app.atrWlk[1] || app.map_hit_umi != 0)
    {
      if ((app.map_ex_data[mx][my] & 255) != 255)
      {
        hit = app.map_ex_data_hit[mx][my] & 4095;
      }
    }

    return hit;
  }

  /// <summary>
  /// Only the player's value is overridden, and kotei_flo_chk is applied first so later branches
  /// may still replace it. Each override writes either the move_ok_hit_get value or atrWlk[1].
  /// </summary>
  public int map_hit_get(gameSystem.GameLib app, int num, int mx, int my)
  {
    int hit = map_data_get(app, mx, my);
    if (num == app.plyIdx)
    {
      if (kotei_flo_chk(app, mx, my) != 0)
      {
        hit = move_ok_hit_get(app);
      }

      // With scr_flg[KEY_DIR_23] at 0, kakoi rectangles decide the value: 0 gives atrWlk[1] and 1
      // gives the move_ok_hit_get value. Otherwise, unless ship_chk_cancel is set, value 2 accepts
      // any tile, and the other values remap by atrWlk ranges.
      if (app.scr_flg[KEY_DIR_23] == 0)
      {
        int kakoi = kakoi_wlk_chk(app, mx, my);
        if (kakoi != -1)
        {
          if (kakoi != 0)
          {
            hit = move_ok_hit_get(app);
          }
          else
          {
            hit = app.atrWlk[1];
          }
        }
      }
      else if (app.ship_chk_cancel == 0)
      {
        if (app.scr_flg[KEY_DIR_23] == 2)
        {
          hit = move_ok_hit_get(app);
        }
        else if (hit >= app.atrWlk[KEY_DIR_7] && hit <= app.atrWlk[3])
        {
          hit = move_ok_hit_get(app);
        }
        else if (app.map_hit_umi != 0 && hit > app.atrWlk[3] && hit <= app.atrWlk[KEY_DIR_5])
        {
          hit = map_toti_hanten(app, hit);
        }
        else if (hit < app.atrWlk[1] || hit > app.atrWlk[1] && app.map_hit_umi == 0)
        {
          hit = app.atrWlk[1];
        }
      }
    }

    return hit;
  }

  /// <summary>
  /// Swaps a value between paired atrWlk ranges, for example 8 with 9 and 10 with 11. Only upper
  /// bounds are tested, so the first threshold not below hit wins and the chain depends on the
  /// thresholds rising in this order. Groups with a zero atrWlkCnt are passed over, and an
  /// unmatched value is returned unchanged.
  /// </summary>
  private int map_toti_hanten(gameSystem.GameLib app, int hit)
  {
    if (hit <= app.atrWlk[KEY_DIR_8] && app.atrWlkCnt[KEY_DIR_8] > 0)
    {
      hit = move_ok_hit_get(app);
    }
    else if (hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
    {
      hit = app.atrWlk[9];
    }
    else if (hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
    {
      hit = app.atrWlk[8];
    }
    else if (hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
    {
      hit = app.atrWlk[11];
    }
    else if (hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
    {
      hit = app.atrWlk[10];
    }
    else if (hit <= app.atrWlk[KEY_DIR_SC_UP] && app.atrWlkCnt[KEY_DIR_SC_UP] > 0)
    {
      hit = app.atrWlk[KEY_DIR_5];
    }
    else if (hit <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0)
    {
      hit = app.atrWlk[KEY_DIR_4];
    }
    else if (hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0)
    {
      hit = app.atrWlk[KEY_DIR_3];
    }
    else if (hit <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0)
    {
      hit = app.atrWlk[KEY_DIR_2];
    }
    else if (hit <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0)
    {
      hit = app.atrWlk[KEY_DIR_1];
    }
    else if (hit <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0)
    {
      hit = app.atrWlk[14];
    }
    else if (hit <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0)
    {
      hit = app.atrWlk[KEY_DIR_SC_DN];
    }
    else if (hit <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0)
    {
      hit = app.atrWlk[KEY_DIR_SC_UP];
    }

    return hit;
  }

  /// <summary>
  /// Returns 1 when the tile 60 units ahead of the player passes land_hit_chk and holds no
  /// character or only a type-11 one. ship_chk_cancel is raised during the probe, which makes
  /// map_hit_get skip its scr_flg[KEY_DIR_23] remapping, and is lowered again before returning.
  /// </summary>
  private int ship_oriru_chk(gameSystem.GameLib app)
  {
    app.ship_chk_cancel = 1;

    int result = 0;
    int ply = app.plyIdx;
    int chr;
    int nextX = muki_pos_get(app, 0, app.gchr_x[ply], app.gchr_muki[ply], 60);
    int nextY = muki_pos_get(app, 1, app.gchr_y[ply], app.gchr_muki[ply], 60);
    if (land_hit_chk(app, ply, nextX, nextY) != 0)
    {
      chr = chr_idx_search(app, ply, (short)nextX, (short)nextY, 1);
      if (chr < 0 || app.gchr_char_type[chr] == 11)
      {
        result = 1;
      }
    }

    app.ship_chk_cancel = 0;
    return result;
  }

  private int airship_oriru_chk(gameSystem.GameLib app, int mode)
  {
    int result = 0;
    short posX, posY;
    int tile, row, mapX, mapY;
    sbyte shipFlg;
    // Column 0 picks the map layer: 0 for map_data_put, 1 for map_ex_data. Columns 1 and 2 give an
    // inclusive tile range.
    int[,] table = new int[,]{{0, 1, 8}, {0, KEY_DIR_3, KEY_DIR_12}, {0, KEY_DIR_20, KEY_DIR_29}, {0, KEY_DIR_ANA_ALL2, KEY_DIR_ANA_ALL4}, {0, 11, KEY_DIR_2}, {0, KEY_DIR_14, KEY_DIR_20}, {0, KEY_DIR_MENU, KEY_DIR_ANA_ALL}, {0, 66, 67}, {0, 82, 83}, {0, 102, 108}, {0, 122, 125}, {0, 85, 85}, {1, 1, 2}, {1, KEY_DIR_4, KEY_DIR_4}, {1, KEY_DIR_21, KEY_DIR_21}};
    shipFlg = app.scr_flg[KEY_DIR_23];
    // scr_flg[KEY_DIR_23] is cleared only for the land_hit_chk call and then restored, so the test
    // runs as if that flag were 0.
    app.scr_flg[KEY_DIR_23] = 0;
    posX = app.gchr_x[app.plyIdx];
    posY = app.gchr_y[app.plyIdx];
    // Mode 2 snaps the player's centre to the 60-unit grid. For example, x 100 with width 60 gives
    // (100 + 30) / 60 * 60 = 120.
    if (mode == 2)
    {
      posX = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
      posY = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
    }

    tile = land_hit_chk(app, app.plyIdx, posX, posY);
    app.scr_flg[KEY_DIR_23] = shipFlg;
    if (tile != 0 && chr_hit_chk2(app, app.plyIdx, posX, posY) == -1 && talk_chk(app, app.plyIdx, posX, posY, app.gchr_move_muki[app.plyIdx], 0) == -1)
    {
      mapX = posX / 60;

      mapY = posY / 60;

      tile = app.map_data_put[mapX][mapY] & 65535;

      // row becomes -1 only when a matching range is found, so a row that reaches the table length
      // means no match.
      row = 0;
      for (; row < table.GetLength(0); row++)
      {
        if (table[row, 0] == 0 && tile >= table[row, 1] && tile <= table[row, 2])
        {
          row = -1;
          break;
        }
      }

      // Both layers must match: the map_data_put tile must fall in a layer-0 range, and the
      // map_ex_data value must be -1 or fall in a layer-1 range.
      if (row == -1)
      {
        tile = app.map_ex_data[mapX][mapY];

        row = 0;
        for (; row < table.GetLength(0); row++)
        {
          if (table[row, 0] == 1)
          {
            if (tile == -1 || tile >= table[row, 1] && tile <= table[row, 2])
            {
              row = -1;
              break;
            }
          }
        }

        if (row == -1)
        {
          result = 1;
        }
      }
    }

    return result;
  }

  /// <summary>
  /// Has no branches and returns 2 for every call.
  /// </summary>
  private int airship_typ_get(gameSystem.GameLib app)
  {
    int type = 2;
    return type;
  }

  private void kakoi_init(gameSystem.GameLib app)
  {
    app.kakoi_cnt = 0;
  }

  /// <summary>
  /// Appends num at kakoi_cnt and increments the count. kakoi_init must reset the list before
  /// characters are added again.
  /// </summary>
  private void kakoi_req(gameSystem.GameLib app, int num)
  {
    int idx = app.kakoi_cnt;

    app.kakoi_num[idx] = num;
    app.kakoi_cnt++;
  }

  /// <summary>
  /// Returns the first listed character whose rectangle contains num's x, y origin, with right and
  /// bottom edges excluded, or -1 if none does.
  /// </summary>
  private int kakoi_hit_chk(gameSystem.GameLib app, int num)
  {
    int result = -1;
    int k, chr;
    int posX = app.gchr_x[num];

    int posY = app.gchr_y[num];
    for (k = 0; k < app.kakoi_cnt; k++)
    {
      chr = app.kakoi_num[k];
      if (posX >= app.gchr_x[chr] && posX < app.gchr_x[chr] + app.gchr_atr_size_x[chr] && posY >= app.gchr_y[chr] && posY < app.gchr_y[chr] + app.gchr_atr_size_y[chr])
      {
        result = chr;
        break;
      }
    }

    return result;
  }

  /// <summary>
  /// Works in 60-unit cells. A cell inside a listed rectangle gives 0, except the cell at column 1,
  /// row 2 of the rectangle, which gives 1. For example, a character at (120, 60) sized 180 by 180
  /// spans cells 2 to 4 by 1 to 3, and only cell (3, 3) gives 1. Cells outside every rectangle give
  /// -1.
  /// </summary>
  private int kakoi_wlk_chk(gameSystem.GameLib app, int mx, int my)
  {
    int result = -1;
    for (int k = 0; k < app.kakoi_cnt; k++)
    {
      int chr = app.kakoi_num[k];

      int cellX = app.gchr_x[chr] / 60;

      int cellY = app.gchr_y[chr] / 60;

      int width = app.gchr_atr_size_x[chr] / 60;

      int height = app.gchr_atr_size_y[chr] / 60;
      if (mx >= cellX && mx < cellX + width && my >= cellY && my < cellY + height)
      {
        result = 0;
        if (mx == cellX + 1 && my == cellY + 2)
        {
          result = 1;
        }

        break;
      }
    }

    return result;
  }
}
