/*
 * Handles battle-time helpers on the shared GameLib state: clearing weak-point effect flags,
 * applying reflected damage to the acting character, getting a target's effect position as a
 * vector, deciding how many hits a skill makes, and adjusting and rolling status-effect chances.
 * Skill behaviour is looked up in skill_data_tbl rows, with columns 8, 11 and 13 choosing the
 * case. The acting character is always btl_act_que_tbl[0].
 */
using UnityEngine;

public partial class gameSystem
{
#region 073.弱点攻撃設定
void ref_ere_del(GameLib app, int idx)      //弱点を攻撃して敵に出ているエフェクトの削除処理
{
//フラグを戻す
app.btl_chr_flg[idx]  &= ~0x206000;
app.btl_chr_flg2[idx] &= ~0x4000;
}
#endregion

#region 101.ダイレクトダメージ設定
void ref_dam_set(GameLib app, int idx)      //反射ダメージ設定
{
int     wk,ak_pt;
// Once either branch below sets dam_ref_flg, later calls do nothing.
if (!app.dam_ref_flg)
  {
  if (skill_data_tbl[app.skillIdxSta][8] == 172 || skill_data_tbl[app.skillIdxSta][8] == 248 ||
      skill_data_tbl[app.skillIdxSta][8] == 193 || skill_data_tbl[app.skillIdxSta][8] == 203)
    {
     if (skill_data_tbl[app.skillIdxSta][13] != 0)
       {
        wk = skill_data_tbl[app.skillIdxSta][13];
        // The amount is capped at the actor's current HP, e.g. HP 30 and table value 50 gives 29 <
        // 50, so wk becomes 30.
        if (app.btl_chr_hp_write[app.btl_act_que_tbl[0]] - 1 < wk) { wk = app.btl_chr_hp_write[app.btl_act_que_tbl[0]]; }
        dam_draw_req(app, app.btl_act_que_tbl[0], wk*-1, 8,14,5);
       }
    app.dam_ref_flg = true;
    }

  if (app.ref_dam_pt != 0)
    {

   // The stored amount is negated, passed through damage_counter_stop, and negated back, then
   // cleared so it is not applied twice.
   ak_pt=damage_counter_stop(app,(app.ref_dam_pt*-1),0) * -1;
    dam_draw_req(app, app.btl_act_que_tbl[0], ak_pt, 8,14,3);
    app.dam_ref_flg = true;
    app.ref_dam_pt=0;
    }
  }
}
#endregion

#region 137.パワーアップ（攻撃目標の対象のベクトルを返す）
Vector3 tag_pos_vec_get(GameLib app,int idx)
{
Vector3 vec;

// efe_pos_set overwrites the shared efe_pos, so it is saved here and restored after reading;
// positions are stored times 100, e.g. 250 becomes 2.5.
int[]  backup=new int[3];

backup[0]=app.efe_pos[0];
backup[1]=app.efe_pos[1];
backup[2]=app.efe_pos[2];
efe_pos_set(app,idx, 0);    //真ん中を設定
//ポジション取得
vec = new Vector3(app.efe_pos[0]/(float)100, app.efe_pos[1]/(float)100, app.efe_pos[2]/(float)100);

app.efe_pos[0]=backup[0];
app.efe_pos[1]=backup[1];
app.efe_pos[2]=backup[2];

return vec;


}
#endregion

#region 166.パワーアップ（スキルとアタック数）
int skl_atk_num_get(GameLib app,int skl_no,int hp, int sp, int mode)
{
int  num;


num=skill_data_tbl[skl_no][11];
if (skill_data_tbl[skl_no][8] == KEY_ALL_WORK_IDX || skill_data_tbl[skl_no][9] == KEY_ALL_WORK_IDX)
   {
    if (mode == 0) {
    	// A value of 99 means 3 to 5 hits at random in mode 0, exactly 3 in mode 1 and 5 in other
    	// modes; otherwise mode 0 adds 0 to column 13, and other modes besides 1 add all of column
    	// 13.
    	if (skill_data_tbl[skl_no][13] == 99) {
    		num = 3 + srnd(app) % 3;
		} else {
    			num  += srnd(app) %(skill_data_tbl[skl_no][13] + 1);
			}
		} else if (mode == 1) {
 		   	if (skill_data_tbl[skl_no][13] == 99) {
 		   		num = 3;
			} else  {
				 	num = num;	//最少攻撃回数を通常でアタック
						}
			} else {
				 if (skill_data_tbl[skl_no][13] == 99) {
      		num = 5;
         		} else {
			    	  		 num += skill_data_tbl[skl_no][13];
						}
		}
     }
 else if (skill_data_tbl[skl_no][8] == 172)
         {
    // The count comes from HP digits, e.g. column 11 of 2 with HP 1234 gives 34/10 = 3.
    if (skill_data_tbl[skl_no][11]==0) { num = hp % 10; }
    else if (skill_data_tbl[skl_no][11]==1) { num = hp % 10/2+3; }
    else if (skill_data_tbl[skl_no][11]==2) { num = hp % 100/10; }
    else if (skill_data_tbl[skl_no][11]==4) { num = hp % 1000/100*2+1; }
    else if (skill_data_tbl[skl_no][11]==5) { num = hp % 100/10*2+1; }
    else if (skill_data_tbl[skl_no][11]==6) { num = hp % 100/10*3; }
    else if (skill_data_tbl[skl_no][11]==7) { num = hp % 100/10*6; }
    else if (skill_data_tbl[skl_no][11]==8) { num = hp % 1000/100*10; }
    else if (skill_data_tbl[skl_no][11]==9) { num = hp % 100/10*8; }
    else { num = hp % 1000/100*2; }
    if (num <= 0) { num = 1; }
    }
 else if (skill_data_tbl[skl_no][8] == 188)
         {
    // The tens digit of SP, e.g. 357 gives 5.
    num = sp % 100/10;
         }
 else if (skill_data_tbl[skl_no][8] == 163)
         {
    if (app.Attack_Target >= app.btl_ply_max) { num = living_chr_get(app, 1); }
    else { num = living_chr_get(app, 0); }


         }

//対象
if (skill_data_tbl[skl_no][8]==164)
  {
   // The actor is left out of the count when it is on the targeted side.
   if (app.Attack_Target >= app.btl_ply_max && !app.bcombo_ply_flg) { num = living_chr_get(app, 1); if (app.btl_act_que_tbl[0] >= app.btl_ply_max) { num--; } }
   else { num = living_chr_get(app, 0); if (app.btl_act_que_tbl[0] < app.btl_ply_max) { num--; } }
   }
// A count of zero becomes one hit.
if (num==0) { num = 1; }
return num;
}
#endregion

#region 527.状態を設定
int btl_status_rnd_get(GameLib app, int idx, int status_idx, int rnd)
{
  if (rnd != 200)
  {
    // Integer reductions, e.g. 40 with the second item gives 40 - 10 = 30; a rate of 200 skips
    // these reductions.
    if (chr_soubi_chk(app, idx, 253) != 0) { rnd -= rnd / 10; }
    else if (chr_soubi_chk(app, idx, 254) != 0) { rnd -= rnd / 4; }
    else if (chr_soubi_chk(app, idx, 255) != 0) { rnd -= rnd / 2; }

    if (fusegu_chk(app, idx) != 0) { rnd = 0; }
  }

  if (idx < app.btl_ply_max)
  {
    //プレイヤー確率減少耐性チェック
    int prot;
    prot = get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + idx], app.btl_chr_now_wep_idx[idx]), KEY_DIR_SHARP);
    if (prot != 0 && (srnd(app) % 100) < prot) { rnd = 0; }
  }
  else
  {
    //エネミーの状態異常確率の上限
    if (!app.btl_esc_flg && rnd != 200 && rnd > 10) { rnd = 10; }

    //エネミーの状態異常防止
    if (app.btl_emy_no[idx-app.btl_ply_max] == 999 || app.btl_emy_no[idx-app.btl_ply_max] == 999
     || app.btl_emy_no[idx-app.btl_ply_max] == 999 || app.btl_emy_no[idx-app.btl_ply_max] == 999) { rnd = 0; }
  }

  return rnd;  //変更された確率を返す
}
void btl_status_set(GameLib app, int idx, int status_idx, int rnd)
{
  rnd = btl_status_rnd_get(app, idx, status_idx, rnd);

  // The rate is compared with srnd % 100, so 0 never succeeds; on success status bit 1 <<
  // status_idx is set.
  if ((srnd(app) % 100) < rnd) { btl_stat_flg_set(app, idx, 1 << status_idx, 0); app.attack_hit_flg = true; }
  else                { app.jyoutai_ijyou_kaihi = true; }
}
#endregion
}
