/*
 * Runs the end of a battle and several battle helpers, all working on the shared GameLib state
 * passed in as app. An escape is settled across frames: the first call clears the rewards, saves
 * each member's status, queues a move-out and posts a message, and later calls count down a fade
 * before handing over the phase. A win goes through btl_pha_result_ini_set, which scales, caps and
 * pays out experience, gold, drops and a battle-count reward; result_chr_pos_set then places the
 * party for the result screen. Weapon drops are rolled by btl_wep_get_sub from est_drop_data and
 * the slot tables. The remaining helpers split multi-hit damage, request random-attack effects,
 * look up damage timings, and load monster names and skills.
 */
using UnityEngine;
using System.Text;
	//========================
	//   戦闘関連処理
	//========================
	public partial class gameSystem
	{
		// Where the party stands on the result screen (x, y, z, then its turn x, y, z): a lone member,
		// then the members of a larger party in order.
		public float[,] btl_result_pos_tbl = {
			{ 0f, 0f, 2f, 0f, 180f, 0f },
			{ -0.6f, 0f, 2f, 0f, 180f, 0f }, { 0.6f, 0f, 2f, 0f, 180f, 0f }, { -1.8f, 0f, 2.5f, 0f, 180f, 0f }, { 1.8f, 0f, 2.5f, 0f, 180f, 0f } };
		/// <summary>
		/// Read in rows of five, indexed by scr_hensu[97], once scr_hensu[299] reaches 34. Column 0
		/// plus scr_hensu[89] gives the lowest roll, capped at column 2. Column 1 gives the highest
		/// roll. Columns 3 and 4 give the bonus for rare 1 and rare 2.
		/// </summary>
		public int[] est_drop_data;
		// The monsters that hold the undying shield (they stay in sight when beaten); none does.
		public int[] non_jaaku_mon_tbl = { };
		/// <summary>
		/// Rows of four per slot mode, where the mode number is the row plus 1. Column 0 is the
		/// threshold for ordinary slots (rolled out of 106) and column 1 the threshold for the
		/// rare-2 slot (rolled out of 80). A negative column 2 allows a negated value limited to
		/// its magnitude, and column 3 caps the level.
		/// </summary>
		public int[] slot_param_mode_rnd_tbl;
		/// <summary>
		/// Percent chances tried in order; the index of the first hit sets the slot count of a
		/// dropped weapon. Index 1 gives one slot and index 2 gives two; index 0 or no hit gives
		/// none before the rarity minimum is applied.
		/// </summary>
		public int[] slot_rnd_tbl;
		/// <summary>
		/// Each row starts with a skill index. If the second column is -1, the wait is the third
		/// column plus the fourth column times the hit index; otherwise the columns from the second
		/// on list one wait per hit.
		/// </summary>
		public int[][] ran_dam_draw_wait;
		/// <summary>
		/// Rows hold a skill index, an effect id, a wait offset and a mode. Mode 1 passes the
		/// adjusted wait as it is; any other mode scales it by 100/16 and negates it.
		/// </summary>
		public int[][] ran_efe_draw_tbl;
		/// <summary>
		/// Same layout as ran_efe_draw_tbl, used for the final hit; here the offset is added to the
		/// wait instead of subtracted.
		/// </summary>
		public int[][] ran_end_efe_draw_tbl;
		// The five skills of each monster skill table (set1_022; -1 none).
		public short[][] monster_skill_tbl = { new short[] { 1, -1, -1, -1, -1 }, new short[] { 2, -1, -1, -1, -1 } };
		//[逃走OKフラグ到達時の処理]
		//引数 app        クラスアクセス用
		private void btl_escape_set( GameLib app )
		{			
			int h;
			int i , j;
			string staMes;
			UnityEngine.Vector3 chr_pos;
			float col;
			
			// Mask 24 covers the 8 (escaped) and 16 (blocked) bits set below. The first call
			// therefore decides the outcome, and every later call runs the countdown in the else
			// branch.
			if( (app.btl_chr_flg[app.btl_act_que_tbl[0]]&24)==0 ){
				if( app.btl_esc_flg == true ){
					// A successful escape zeroes every reward, so the result step has nothing to
					// grant.
					app.btl_mst_max = 0;
					app.btl_get_exp = 0;
					app.btl_get_gold = 0;
					app.get_item_cnt = 0;
					app.btl_get_gold_bonus = app.btl_get_exp_bonus = app.btl_get_skill_point_bonus = 0;
					for( i=0; i<app.btl_chr_max; i++ ){
						app.btl_chr_flg[app.btl_act_que_tbl[i]] = 0;						
						app.btl_chr_flg2[app.btl_act_que_tbl[i]] &= 490734596;
						//状態を初期化して
						if( i<app.btl_ply_max ){
							// j is the member's character number. The status bits and counters are
							// written back by character number, the same way
							// btl_pha_result_ini_set does after a win.
							j = app.scr_hensu[269+i];
							app.scr_hensu[864+j] = (short)(app.btl_chr_stat[i]&26112);
							if( (app.btl_chr_stat[i]&512) != 0 ){
								app.scr_hensu[840+j] = app.btl_chr_stat_counter[i][1];
							}
							if( (app.btl_chr_stat[i]&1024) != 0 ){
								app.scr_hensu[824+j] = app.btl_chr_stat_counter[i][2];
							}
							if( (app.btl_chr_stat[i]&16384) != 0 ){
								app.scr_hensu[1029+j] = app.btl_chr_stat_counter[i][31];
							}
							if( (app.btl_chr_stat[i]&8192) != 0 ){
								app.scr_hensu[1021+j] = app.btl_chr_stat_counter[i][32];
							}
							if( app.btl_chr_hp[i]>0 ){
								if( GSYS.cobj_data_obj[app.scr_hensu[269+i]]!=null ){	//プレイヤー作成済みの時
									chr_pos = GSYS.cobj_data_obj[app.scr_hensu[269+i]].transform.position;//プレイヤーの現在位置取得
									// Only living members that already have an object are sent 15
									// units along z.
									chr_pos.z += 15f;
									// A member with vector 0 is turned 180 degrees once, and
									// vector is set to 1 so the turn is not repeated.
									if( app.btl_chr_hp[i]>0 && app.btl_chr_vector[i] == 0 ){	//マイキャラは向きを見た目に合わせる
										app.btl_chr_vector[i] = 1;
										M_postRotate2(app.scr_hensu[269+i] , 0f , 180f , 0f );
									}
									btl_chr_trans_req_set( app , i , chr_pos , 20.0f , 15 , 0 );	//移動先を登録
								}
							}
						}
					}

					app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 8;
					if( japan == true ){
						// The party leader's name is used, with a plural wording when more than
						// one member fought.
						if( app.btl_ply_max != 1 ){
							staMes = string.Format("{0}たちは",get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
						}else{
							staMes = string.Format("{0}は",get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
						}
						btl_msg_log_set( app , staMes , "逃げ出した" ,16 );
					}else{
						if( app.btl_ply_max != 1 ){	
							staMes = string.Format("{0} and others: ",get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
						}else{
							staMes = string.Format("{0}: ",get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
						}
						btl_msg_log_set( app , staMes , "retreated!" ,16 );
					}

					// Effects are cleared and battle_flg is dropped here only on success. A
					// blocked escape keeps the battle running.
					efe_all_reset( 0 , 0 );								//移動開始になったら、エフェクトを消しておく
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;														//戦闘終了で読み込みカウンタを０ラインにする
					app.battle_flg = false;	
				}else{
					app.btlaniTime = 0;
					app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 16;
					if( japan == true ){
						btl_msg_log_set( app , "" , "まわりこまれた！" ,16 );
					}else{
						btl_msg_log_set( app , "" , "surrounded!" ,16 );
					}
				}

				// Success waits 24 frames for the move. Failure jumps to the last frame of the
				// message, and moji_time is synced to that countdown.
				if( (app.btl_chr_flg[app.btl_act_que_tbl[0]]&8) != 0 ){
					app.btlaniTime = 24;			//最初移動するフラグがたっているときは移動を優先（ＯＦＦと場所指定が同時にフラグが経つため)
				}else{
					app.btlaniTime = (sbyte)(app.moji_time - 1);		//ＯＦＦ表示にしておく	戦闘終了と同時にみえなくなって欲しいので最後のフレームにしておく
				}
				app.moji_time = app.btlaniTime;
			}else{
				//移動する場合	フェードアウトさせる
				app.btlaniTime--;
				if( app.btlaniTime <= 0 ){
					app.btlaniTime = 0;
					// Phase 16 is the default when the countdown ends. A blocked escape instead
					// returns to phase 5 and clears bits 16 and 4 so the turn order continues.
					app.btl_pha = 16;
					if( (app.btl_chr_flg[app.btl_act_que_tbl[0]]&16) != 0 ){
						app.btl_pha = 5;						//逃走先場所指定が終わったらフラグをクリアして進行を再開
						app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~16;	//移動するフラグをクリアして停止状態を解除する
						app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
					}
				}
				if( (app.btl_chr_flg[app.btl_act_que_tbl[0]]&8) != 0 ){		//移動用のキャラはフェードアウトだけ先にやってしまう
					// Alpha falls 2/24 per frame: btlaniTime 23 gives about 0.92, 18 gives 0.5,
					// and 12 gives 0. From there the clamp holds it at 0.
					col = 1.0f - (1.0f/24)*((24-app.btlaniTime)*2);			//24カウントで移動するので24カウント目にはα値は0にしたい
					if( col < 0.0f ){
						col = 0f;
					}
					for( h=0; h<app.btl_ply_max; h++ ){
						g3d_col_set_chr( app , h,app.btl_chr_col[h,0],app.btl_chr_col[h,1],app.btl_chr_col[h,2],col , 0 );
					}
				}
			}
		}
		//[結果表示の場所をあわていしするのに使用する]
		//引数 app			クラスアクセス用
		private void result_chr_pos_set( GameLib app )
		{
			int i;
			int j , k;
			// ktbl maps a result slot to a party index; -1 marks a free slot.
			int[] ktbl = new int[5]{
				-1 , -1 , -1 , -1 ,-1
			};
			
			for( i=0 ; i<app.btl_ply_max ; i++ ){		//プレイヤーはシャッフル
				k = 0;
				do {
					// The acting member always takes slot 0. Each other member draws slots 1 to
					// btl_ply_max-1 and redraws on a collision. For example, with three members
					// and member 1 acting, members 0 and 2 each draw slot 1 or 2.
					if( i==app.btl_act_que_tbl[0] ){
						j = 0;
					}else{
						j = srnd( app ) % (app.btl_ply_max-1) + 1;		//主人公以外はランダム、１　０　２　３みたいな並びになる	(-1)+1
					}
					if( ktbl[j] != -1 ){
						j = -1;
					}else{
						ktbl[j] = i;
					}
					k++;
					// After 100 draws the member takes the first free slot, so the loop always
					// ends.
					if( k >= 100 ){
						for( j=0 ; j<ktbl.Length ; j++ ){
							if( ktbl[j] == -1 ){
								ktbl[j] = i;
								break;
							}
					}
						break;
					}
				}while( j==-1 );
			}
			
			for( i=0 ; i<ktbl.Length ; i++ ){
				if( ktbl[i] != -1 ){
					// A lone member uses row 0 of btl_result_pos_tbl, while slot i of a larger
					// party uses row i+1. A dead member in slot 2 or later is moved 1.2 further
					// along z.
					if( app.btl_ply_max == 1 ){
						M_postTranslate2( app.scr_hensu[269 + ktbl[i]] , btl_result_pos_tbl[0,0] , btl_result_pos_tbl[0,1], btl_result_pos_tbl[0,2] );
						M_postRotate( app.scr_hensu[269 + ktbl[i]] , btl_result_pos_tbl[0,3],btl_result_pos_tbl[0,4],btl_result_pos_tbl[0,5]);
					}else{
						if( i >= 2 && app.btl_chr_hp[ktbl[i]] == 0 ){
							//死亡しているキャラは奥に下がる
							M_postTranslate2(app.scr_hensu[269+ktbl[i]] , btl_result_pos_tbl[i+1,0] , btl_result_pos_tbl[i+1,1] , btl_result_pos_tbl[i+1,2]+1.2f);
						}else{
							M_postTranslate2(app.scr_hensu[269+ktbl[i]] , btl_result_pos_tbl[i+1,0] , btl_result_pos_tbl[i+1,1] , btl_result_pos_tbl[i+1,2]);
						}
						M_postRotate(app.scr_hensu[269+ktbl[i]] , btl_result_pos_tbl[i+1,3],btl_result_pos_tbl[i+1,4],btl_result_pos_tbl[i+1,5]);
					}
				}
			}
			app.gcam_angle = 0f;			//リザルトでの場所指定の時にカメラの角度はリセットしておく
		}

		//[戦闘リザルト用のデータをセットする]
		//引数 app						クラスアクセス用
		private void btl_pha_result_ini_set( GameLib app )
		{
			int i,j,k,l;
			long t_exp,t_exp_bonus;
			long t_gold,t_gold_bonus;
			long t_skl_exp,t_skl_exp_bonus;
			
			t_exp = app.btl_get_exp;
			t_exp_bonus = app.btl_get_exp_bonus;
			t_gold = app.btl_get_gold;
			t_gold_bonus = app.btl_get_gold_bonus;
			t_skl_exp = app.btl_get_skill_point;
			t_skl_exp_bonus = app.btl_get_skill_point_bonus;
			
			
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;														//戦闘終了で読み込みカウンタを０ラインにする
			
			app.btl_pha = 19;
			
			btl_eve_work_init( app );
			
			// Each rate pair multiplies the base: rates 2 and 1 give ×2, and 2 and 2 give ×3.
			// Debug values n multiply by n+1.
			t_exp *= app.get_exp_late + app.get_exp_late2 - 1;
			t_gold *= app.get_gold_late + app.get_gold_late2 - 1;
			t_exp *= (long)app.debExpFlg+1;
			t_skl_exp *= (long)app.debSklExpFlg+1;
			t_gold *= (long)app.debGldNum+1;
			if( t_exp > 9999999L ){ t_exp = 9999999L; }
			if( t_gold > 9999999L ){ t_gold = 9999999L; }
			if( t_skl_exp > 999L ){ t_skl_exp = 999L; }
			// Doubling flags add the capped base once more into the bonus.
			if( app.btl_exp_up_flg == true ){ t_exp_bonus += t_exp; }
			if( app.btl_gold_up_flg == true ){ t_gold_bonus += t_gold; }
			
			// Every equipped slot of every member adds a percent bonus: weapon parameter 9 for
			// experience and 11 for gold. For example, base 1000 with a value of 10 adds 100.
			k = get_wep_soubi_max( app );
			for( j=0 ; j<app.btl_ply_max ; j++ ){
				for( l=0 ; l<k ; l++ ){
					i = get_wep_param_chk( app , get_chr_wep_param_no( app , app.scr_hensu[269+j] , l ) , 9 );
					if( i != 0 ){
						t_exp_bonus += t_exp*i/100;
					}
					i = get_wep_param_chk( app , get_chr_wep_param_no( app , app.scr_hensu[269+j] , l ) , 11 );
					if( i != 0 ){
						t_gold_bonus += t_gold*i/100;
					}
				}
			}
			if( t_exp > 9999999L ){ t_exp = 9999999L; }
			if( t_gold > 9999999L ){ t_gold = 9999999L; }
			if( t_exp_bonus > 9999999L ){ t_exp_bonus = 9999999L; }
			if( t_gold_bonus > 9999999L ){ t_gold_bonus = 9999999L; }
			
			if( t_exp > 9999999L ){ t_exp = 9999999L; }
			if( t_gold > 9999999L ){ t_gold = 9999999L; }
			if( t_exp_bonus > 9999999L ){ t_exp_bonus = 9999999L; }
			if( t_skl_exp_bonus > 999L ){ t_skl_exp_bonus = 999L; }
			if( t_gold_bonus > 9999999L ){ t_gold_bonus = 9999999L; }
			
			if( t_exp > 9999999L ){ t_exp = 9999999L; }
			if( t_gold > 9999999L ){ t_gold = 9999999L; }
			if( t_skl_exp >= 999L ){ t_skl_exp = 999L; }
			if( t_exp_bonus > 9999999L ){ t_exp_bonus = 9999999L; }
			if( t_gold_bonus > 9999999L ){ t_gold_bonus = 9999999L; }
			if( t_skl_exp_bonus >= 999L ){ t_skl_exp_bonus = 999L; }
			
			// The casts are within range because every value has been capped at 9,999,999 or 999
			// first.
			app.btl_get_exp = (int)t_exp;
			app.btl_get_exp_bonus = (int)t_exp_bonus;
			app.btl_get_gold = (int)t_gold;
			app.btl_get_gold_bonus = (int)t_gold_bonus;
			app.btl_get_skill_point = (short)t_skl_exp;
			app.btl_get_skill_point_bonus = (short)t_skl_exp_bonus;
			
			//獲得経験値の桁数をチェックしてリザルトロングのループ回数をセット
			i = 0;j=10;
			while( i < 4 ){
				if( t_exp/(j*2) == 0 ){
					break;
				}
				i++;j*=10;
			}
			app.loop_exp_point = (short)(8*(i-1)*i+6);
			
			// Goes over all six party slots, skipping any that hold -1. Status write-back covers
			// only members who fought, but the negative value at 746+k*2 is reset to 0 for any
			// member with a positive value at 394+k.
			for( j=0 ; j<6 ; j++ ){	//全キャラ手札の設置フラグチェックを行う	//戦闘キャラのみ
				k = app.scr_hensu[269+j];
				if( k != -1 ){
					if( j < app.btl_ply_max ){
						app.scr_hensu[864+k] = (short)(app.btl_chr_stat[j]&26112);
						if( (app.btl_chr_stat[j]&512) != 0 ){
							app.scr_hensu[840+k] = app.btl_chr_stat_counter[j][1];
						}
						if( (app.btl_chr_stat[j]&1024) != 0 ){
							app.scr_hensu[824+k] = app.btl_chr_stat_counter[j][2];
						}
						if( (app.btl_chr_stat[j]&16384) != 0 ){
							app.scr_hensu[1029+k] = app.btl_chr_stat_counter[j][31];
						}
						if( (app.btl_chr_stat[j]&8192) != 0 ){
							app.scr_hensu[1021+k] = app.btl_chr_stat_counter[j][32];
						}
					}
					if( sint_get2( app , app.scr_hensu , 394+k , 1115+k ) > 0 ){
						//既に破壊されている武器があれば消去しておく
						if( sint_get( app , app.scr_hensu , 746+k*2 ) < 0 ){
							sint_set( app , app.scr_hensu , 746+k*2 , 0 );
						}
					}
				}
			}
		
			// Item numbers 115 to 194 go through weapon creation while there is room; getWepSetIdx
			// is -1 when storage is full, and counter 1073 rises either way. Other items are added
			// only while fewer than 99 are held.
			for( j=0; j<app.get_item_cnt; j++ ){
				if( app.getItem[j] >= 0 ){
					if( app.getItem[j] >= 115 && app.getItem[j] < 195 ){
						//鎧兜か盾か武器
						if( get_have_wep_num( app ) < get_now_wep_have_max( app ) ){
							app.getWepSetIdx[j] = (sbyte)btl_wep_get(app,app.getItem[j],app.getItemEmyLv[j],app.getItemRareLv[j]);		//武器を取得処理
						}else{
							app.getWepSetIdx[j] = -1;
						}
						Update_Counter( app , 1073 , 1);
					}else{
						if( get_have_item_num( app , app.getItem[j] , 0 ) < 99 ){
							item_chk( app , app.getItem[j] , 1 );
						}
					}
				}
			}
			// Base gold and bonus gold are added in separate calls.
			hen_gold_add( app , app.btl_get_gold );
			hen_gold_add( app , app.btl_get_gold_bonus );
				
			app.genCnt = 0;
			app.result_phase = 0;
			app.btl_result_flg = true;
			app.btlaniTime2 = 0;
			app.result_skill_get_time = 0;
			
			// Every third counted battle resets the count, adds 1 to kakin_hensu[0] (capped at
			// 99999), saves and refreshes it, and appends item 325 to the list shown. The item is
			// appended after the drop loop, so it is not given again through item_chk here.
			if( app.btl_short_cut_num < 16 ){		//ベリア戦でなければカウント
				app.sys_save[52] ++;			//３戦闘ごとにチップがもらえるカウント
				if( app.sys_save[52] >= 3 ){
					app.sys_save[52] = 0;
					sint_add( app , app.kakin_hensu , 0 , 1 );
					if( sint_get( app , app.kakin_hensu , 0 ) >= 99999 ){
						sint_set( app , app.kakin_hensu , 0 , 99999 );
					}
					data_idx_save_short( app, app.kakin_hensu , 6,0,app.kakin_hensu.Length);
					kakin_point_update( app );						//課金ポイント＝カッパ集め窓の情報をアップデートしておく
					app.getItem[app.get_item_cnt++]=325;
				}
			}
		}

		//[順位毎の処理]
		//引数 app				クラスアクセス用	//順位
		private void btl_rank_achivement_chk( GameLib app , int rank )
		{
		}

		//[武器をセットする]
		//引数 app		クラスアクセス用
		//引数 item_no	戦闘時に倒した敵モンスター番号
		//引数 emy_lv	モンスターのレベル（レア度、武器ボーナスをかけるのに使用する）
		//引数 rare		レア度
		//戻値			武器セットさせた枠 -1の時武器セットに失敗
		private int btl_wep_get( GameLib app , int item_no , int emy_lv , int rare )
		{
			// Mode 0 creates and stores a new weapon.
			return btl_wep_get_sub( app , item_no , emy_lv , rare , 0 );
		}

		//[武器を作る１]
		//引数 app		クラスアクセス用
		//引数 item_no	アイテム番号
		//引数 emy_lv	モンスターレベル
		//引数 rare		レア武器かどうか
		//引数 mode		0...新しく武器を作る	1...武器属性攻撃力をmode入れるのに使用する
		//戻値			武器セットさせた枠 -1の時武器セットに失敗
		private int btl_wep_get_sub( GameLib app , int item_no , int emy_lv , int rare , int mode )
		{
			// atk_lv is half the enemy level, kept between 1 and 100.
			int atk_lv = emy_lv/2;
			int i,j;
			int idx = 0;
			int set_idx = 0;
			int param_num = 0;
			int rnd;
			int slot_num = 0;
			int slot_lv;
			int lv_max;
			int tbl_num;
			int ll= -1;
			int ch_min , ch_max;
			int msteri = 0;
			
			for( i=0; i<2; i++ ){
				app.slot_param_mode[i] = 0;
				app.slot_param_lv[i] = 0;
			}
			
			if( rare != 0 ){
				msteri = rare*4;
			}
			// With scr_hensu[299] at 34 or more, est_drop_data sets the bounds. With rare, it also
			// replaces the default rare×4 bonus.
			if( app.scr_hensu[299] >= 34 ){
				ch_min = est_drop_data[app.scr_hensu[97]*5+0] + app.scr_hensu[89];
				if( ch_min > est_drop_data[app.scr_hensu[97]*5+2] ){
					ch_min = est_drop_data[app.scr_hensu[97]*5+2];
				}
				ch_max = est_drop_data[app.scr_hensu[97]*5+1];
				if( rare != 0 ){
					msteri = est_drop_data[app.scr_hensu[97]*5+3+rare-1];
				}
			}else{
				ch_min = 0;ch_max = 0;
			}

			//武器を作る
			app.wep_atk_lv = 0;
			ll = -1;
			if( atk_lv > 100 ){	//100レベル以上にはしない
				atk_lv = 100;
			}else if( atk_lv == 0 ){
				atk_lv = 1;
			}
			// In 20% of drops the base is rolled: a step of 1 to atk_lv is kept if srnd % step ≤
			// 2×all_chr_soubi_chk(app,273,1), otherwise rolled again. With a check result of 0, a
			// step of 1 is always kept and a step of 5 about one time in five, so low values are
			// favoured. Otherwise the base starts at 0.
			if( srnd( app ) % 100 < 20 ){
				while(true){
					idx += srnd( app ) % atk_lv + 1;		//武器をつくる		（基礎攻撃力値） 「１」+「１からレベルまでのランダム」を足して攻撃力値を決める
					if( srnd( app ) % idx <= 0 + all_chr_soubi_chk( app , 273 , 1 )*2 ){
						break;
					}
					idx = 0;
				}
			}
			idx += msteri;
			if( app.scr_hensu[299] >= 34 ){
				if( idx < ch_min ){
					idx = ch_min;
				}else if( idx > ch_max ){
					idx = ch_max;
				}
			}
			//属性をつくる
			tbl_num = slot_rnd_tbl.Length;
			for( i=0; i<tbl_num; i++ ){
				if( srnd( app ) % 100 < slot_rnd_tbl[i] ){
					set_idx = i;
					break;
				}
			}
			if( set_idx > 0 ){
				param_num = 2-set_idx;
			}else{
				param_num = 2;
			}
			set_idx = 2;
			
			// The slot count is raised to at least rare. For example, rare 1 with no slot rolled
			// gets one slot.
			if( 2-param_num < rare ){
				param_num = 2-rare;
			}
			tbl_num = slot_param_mode_rnd_tbl.Length/4;
			ll = -1;
			// A nonzero first pair in wep_fast_kouka_tbl for this item fills slot 0 in mode 0, so
			// the random slots start at slot 1.
			if( wep_fast_kouka_tbl[(item_no-115)*2] != 0 && mode == 0 ){
				app.slot_param_mode[0] = wep_fast_kouka_tbl[(item_no-115)*2];
				app.slot_param_lv[0] = wep_fast_kouka_tbl[(item_no-115)*2+1];
				slot_num++;
			}
			
			// Rare 2 always takes one slot from column 1 and advances slot_num even if no row
			// matched.
			if( rare == 2 ){
				rnd = srnd( app ) % 80;		//すばやさ武器を作る
				for( j=0 ; j<tbl_num ; j++ ){
					if( rnd < slot_param_mode_rnd_tbl[j*4+1] || ll == j ){		//マイナスパラメータのときは、最初の１つ目によって抜けてしまっていたので対策
						if( slot_param_mode_rnd_tbl[j*4+1] != -1 ){
							app.slot_param_mode[slot_num] = (short)(1+j);
							lv_max = atk_lv;
							bool mns_flg = false;
							// With a negative column 2, one roll in ten gives a negated value
							// whose size is limited to that column's magnitude.
							if( slot_param_mode_rnd_tbl[j*4+2] < 0 && srnd( app ) % 10 == 0 ){		//マイナスパラメータは１／１０ぐらいの確率で上昇量をあげる
								mns_flg = true;
								if( lv_max > slot_param_mode_rnd_tbl[j*4+2]*-1 ){
									lv_max = slot_param_mode_rnd_tbl[j*4+2]*-1;
								}
							}else{
								if( lv_max > slot_param_mode_rnd_tbl[j*4+3] ){
									lv_max = slot_param_mode_rnd_tbl[j*4+3];
								}
							}
							if( lv_max == 0 ){
								lv_max = 1;
							}
							while(true){
								slot_lv = srnd( app ) % lv_max + 1;
								// Mode 22 values are quartered with a floor of 1, and its bounds
								// below are also quartered.
								if( app.slot_param_mode[slot_num] == 22 ){
									slot_lv /= 4;
									if( slot_lv == 0 ){
										slot_lv = 1;
									}
								}
								if( srnd( app ) % slot_lv <= 0 + all_chr_soubi_chk( app , 273 , 1 )*2 ){
									if( mns_flg == true ){			//マイナスパラメータは値をマイナスにする
										slot_lv *= -1;
									}
									slot_lv += msteri;
									if( slot_lv == 0 ){
										slot_lv = 1;
									}
									break;
								}
							}
							if( app.scr_hensu[299] >= 34 ){
								if( app.slot_param_mode[slot_num] == 22 ){	//ユニーク能力100%と、構えマイナス以外は必中パラメータを適応させる
									if( slot_lv < ch_min/4 ){
										slot_lv = ch_min/4;
									}else if( slot_lv > ch_max/4 ){
										slot_lv = ch_max/4;
									}
								}else{
									if( slot_lv < ch_min ){
										slot_lv = ch_min;
									}else if( slot_lv > ch_max ){
										slot_lv = ch_max;
									}
								}
								// Modes 46, 55 and 56 in this slot are negated half the time, but
								// only once the bounds apply.
								if( app.slot_param_mode[slot_num] == 46 || app.slot_param_mode[slot_num] == 55 || app.slot_param_mode[slot_num] == 56 ){	//「空を斬る」と「混乱」「逆転」はマイナスで
									if( srnd( app ) % 100 < 50 ){
										slot_lv *= -1;
									}
								}
							}
							app.slot_param_lv[slot_num] = (short)slot_lv;
						}
						break;
					}
				}
				slot_num ++;
			}
			// Fills the remaining slots from column 0. If the roll passes every threshold, the
			// slot keeps mode 0 from the reset at the top.
			for( i=slot_num ; i<set_idx-param_num ; i++ ){
				rnd = srnd( app ) % 106;		//ランダムで強属性を作る
				for( j=0 ; j<tbl_num ; j++ ){
					if( rnd < slot_param_mode_rnd_tbl[j*4+0] || ll == j ){		//マイナスパラメータのときは、最初の１つ目によって抜けてしまっていたので対策
						if( slot_param_mode_rnd_tbl[j*4+0] != -1 ){
							app.slot_param_mode[i] = (short)(1+j);
							lv_max = atk_lv;
							bool mns_flg = false;
							if( slot_param_mode_rnd_tbl[j*4+2] < 0 && srnd( app ) % 10 == 0 ){		//マイナスパラメータは１／１０ぐらいの確率で上昇量をあげる
								mns_flg = true;
								if( lv_max > slot_param_mode_rnd_tbl[j*4+2]*-1 ){
									lv_max = slot_param_mode_rnd_tbl[j*4+2]*-1;
								}
							}else{
								if( lv_max > slot_param_mode_rnd_tbl[j*4+3] ){
									lv_max = slot_param_mode_rnd_tbl[j*4+3];
								}
							}
							while(true){
								// The roll starts from msteri and subtracts for a negative value
								// or adds otherwise. A result of 0 outside mode 22 fails the test
								// and rolls again.
								slot_lv = msteri;
								if( mns_flg == true ){			//マイナスパラメータは出力方法が異なる
									slot_lv -= srnd( app ) % lv_max + 1;
									if( slot_lv == 0 ){
										slot_lv = 1;
									}
								}else{
									slot_lv += srnd( app ) % lv_max + 1;
								}
								if( app.slot_param_mode[i] == 22 ){
									slot_lv /= 4;
									if( slot_lv == 0 ){
										slot_lv = 1;
									}
									if( slot_lv != 0 ){
										if( srnd( app ) % slot_lv <= 0 + all_chr_soubi_chk( app , 273 , 1 )*2 ){
											break;
										}
									}
								}else{
									if( slot_lv != 0 ){
										if( srnd( app ) % slot_lv <= 0 + all_chr_soubi_chk( app , 273 , 1 )*2 ){
											break;
										}
									}
								}
							}
							if( app.scr_hensu[299] >= 34 ){
								if( app.slot_param_mode[i] == 22 ){	//ユニーク能力100%と、構えマイナス以外は必中パラメータを適応させる
									if( slot_lv < ch_min/4 ){
										slot_lv = ch_min/4;
									}else if( slot_lv > ch_max/4 ){
										slot_lv = ch_max/4;
									}
								}else{
									if( slot_lv < ch_min ){
										slot_lv = ch_min;
									}else if( slot_lv > ch_max ){
										slot_lv = ch_max;
									}
								}
							}
							app.slot_param_lv[i] = (short)slot_lv;
						}else{
							i--;
						}
						break;
					}
				}
			}
			// In mode 0 the weapon is added with its base value and both slot pairs, and the
			// inventory index it returns is the result. In mode 1 nothing is added: the base goes
			// to wep_atk_lv and the count of ordinary slots is returned.
			if( mode == 0 ){
				if( set_idx == 0 ){
					idx = add_have_wep_item( app , item_no , 0 , (short)idx );
				}else if( set_idx == 1 ){
					idx = add_have_wep_item( app , item_no , 0 , (short)idx , app.slot_param_mode[0] , app.slot_param_lv[0] );
				}else if( set_idx == 2 ){
					idx = add_have_wep_item( app , item_no , 0 , (short)idx , app.slot_param_mode[0] , app.slot_param_lv[0] , app.slot_param_mode[1] , app.slot_param_lv[1] );
				}
				if( app.scr_hensu[299] >= 34 ){
					set_wep_param( app , (short)((app.scr_hensu[1700+idx]>>8)&0xff) , 16 , 1);		//武器の数値を作る２	必中パラメータを使うため
				}
			}else{
				app.wep_atk_lv = (short)idx;
				idx = set_idx-param_num;
			}
			return idx;
		}
		
		//[戦闘用ワークを初期化する]		//戦闘開始時と終了時に利用
		//引数 app			クラスアクセス用
		private void btl_eve_work_init( GameLib app )
		{
			short staV = 0;
			// Clears the tutorial and last-battle flags, the battle lock, blinking and position
			// display, and the queue positions. It runs at both battle start and battle end.
			app.btl_tut_flg = app.btl_last_flg = staV;
			
			app.scr_btl_sakusen_lock = 0;
			
			staV = app.unipar_tenmetu_cnt = app.unipar_tenmetu_flg = 0;
			app.gpst_disp_flg = 0;
			
			btl_que_chr_pos_ini_init( app );
			
			staV = app.efe_tame_lock = app.que_irekae_lock = 0;
		}
	
		//[手札の再使用回数初期化]
		//引数 app			クラスアクセス用
		private void btl_wait_jyoken_reset( GameLib app )
		{
			int i;
			// The four wait slots are emptied, with -1 marking no index or label; the same applies
			// to the twelve per-member ring and skill selections below.
			app.scr_btl_wait_idx = -1;
			for( i=0; i<4; i++ ){
				app.scr_btl_wait[i] = 0;
				app.scr_btl_wait_chr[i] = 0;
				app.scr_btl_wait_dat[i] = 0;
				app.scr_btl_wait_label[i] = -1;
			}
			app.btl_act_ring_ico = 0;
			app.btl_skl_use_select = -1;
			app.btl_chr_no_death = 0;
			
			app.btl_chr_one_death = 0;
			app.btl_end_chr = -1;
			app.btl_eve_target = -1;
			app.btl_menu_sel_chr = 0;
			app.btl_toki_end_ok =0;
			app.btl_skl_exe_sel = 0;
			for( i=0; i<12; i++ ){
				app.toki_btl_act_ring_ico[i] = 0;
				app.toki_btl_skl_use_select[i] = -1;
			}
		}
		//[キャラクタ戦闘番号を取得する]
		//引数 app			クラスアクセス用
		//引数 num			キャラクタ選択の選択枝番号
		//戻値				選んだキャラの戦闘順番号（行動キューの次数と同じ）
		private int btl_chr_idx_get( GameLib app , int num )
		{
			int i;
			int ret = 0;
			
			// 220 and above counts the filled party slots among the first four and adds num-220.
			// With two members, 221 gives 3, the second enemy after the party.
			if( num >= 220 ){		//生存していると思われる敵キャラを返す
				for( i=0 ; i<4 ; i++ ){
					if( app.scr_hensu[269+i] < 0 ){
						break;
					}
				}
				ret = (short)(i+(num-220));
			}else if( num >= 210 ){
				i = num-210;
				for( num=0 ; num<4 ; num++ ){
					if( app.scr_hensu[269+num] == i ){
						ret = (short)num;
						break;
					}
				}
				if( ret >= 4 ){
					ret = 0;
				}
			}
			return ret;
		}
		
		//[不死の盾持ちチェック		]
		//引数 app		クラスアクセス用
		//引数 idx		チェックするキャラの戦闘順番号
		//戻値			1=不死の盾持ち		0=皆無
		private int non_jaaku_mon_chk( GameLib app , int idx )
		{
			int i , j;
			int ret = 0;
			// Only enemies are checked, by enemy number at position idx-btl_ply_max. While the
			// table is empty the result is always 0.
			if( idx >= app.btl_ply_max ){
				i = non_jaaku_mon_tbl.Length;
				for( j=0 ; j<i ; j++ ){
					if( non_jaaku_mon_tbl[j] == app.btl_emy_no[idx-app.btl_ply_max] ){
						ret = 1;
						break;
					}
				}
			}
			return ret;
		}

		//ランダム攻撃時のエフェクト表示をする
		//引数 app			クラスアクセス用
		//引数 wait			リクエストかけるウエイト値
		//引数 tag			ターゲットキャラクタ
		//引数 atk_num		攻撃回数
		//引数 max_atk_num	最大回数
		private void skl_ran_efe_req( GameLib app , int wait , int tag , int atk_num , int max_atk_num )
		{
			int i,l,k;
			float size;
			
			// Runs only when the battle is not on auto and sys_save[22] is 1. effect_set_flg stays
			// true only while the requests are made.
			if( app.btl_auto_flg == false && app.sys_save[22] == 1 ){
				size = 1f;
				k = app.btl_act_que_tbl[0];	//発動したキャラ
				app.effect_set_flg = true;
				efe_pos_set( app, tag , 0);			//同じキャラの同じ逃げ道エフェクトが合った時は消去
				
				i = ran_efe_draw_tbl.Length;
				for( l=0; l<i; l++ ){
					// The first row for the current skill is used. Size comes from the target only
					// for skill indexes below 0 or from 80 up; otherwise it is 1.
					if( ran_efe_draw_tbl[l][0] == app.skillIdxSta ){
						if( app.skillIdxSta < 0 || app.skillIdxSta >= 80 ){
							size = btl_efe_size_get( app , tag );
						}
						if( ran_efe_draw_tbl[l][3] == 1 ){
							app.battle_efe_idx = (short)effect_request( ran_efe_draw_tbl[l][1] , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] , tag+1 , wait-ran_efe_draw_tbl[l][2] , size , tag_pos_vec_get( app , k ) , tag_pos_vec_get( app , tag ) );
						}else{
							// For example, wait 20 with offset 4 passes (16×100/16)×−1 = −100.
							app.battle_efe_idx = (short)effect_request( ran_efe_draw_tbl[l][1] , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] , tag+1 , (wait-ran_efe_draw_tbl[l][2])*100/16*-1 , size , tag_pos_vec_get( app , k ) , tag_pos_vec_get( app , tag ) );
						}
						break;
					}
				}
				// The final-hit effect is added only on the last hit, with its offset added to the
				// wait and the size always taken from the target.
				if( max_atk_num-1 == atk_num ){
					i = ran_end_efe_draw_tbl.Length;
					for( l=0; l<i; l++ ){
						if( ran_end_efe_draw_tbl[l][0] == app.skillIdxSta ){			//ラスト攻撃の時にエフェクトをだす
							if( ran_end_efe_draw_tbl[l][3] == 1 ){
								app.battle_efe_idx = (short)effect_request( ran_end_efe_draw_tbl[l][1] , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] , tag+1 , wait+ran_end_efe_draw_tbl[l][2] , btl_efe_size_get( app , tag ) , tag_pos_vec_get( app , k ) , tag_pos_vec_get( app , tag ) );
							}else{
								app.battle_efe_idx = (short)effect_request( ran_end_efe_draw_tbl[l][1] , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] , tag+1 , (wait+ran_end_efe_draw_tbl[l][2])*100/16*-1 , btl_efe_size_get( app , tag ) , tag_pos_vec_get( app , k ) , tag_pos_vec_get( app , tag ) );
							}
							break;
						}
					}
				}
				app.effect_set_flg = false;
			}
		}
		
		//ランダム攻撃のクリティカル時のフラッシュ
		//引数 app			クラスアクセス用
		// ran_critical_flash_wait counts the frames until a critical hit of a random attack lands
		// (0 = none pending; btl_data_ini clears it each turn). When it runs out the screen shakes
		// and the flash bit is set, as for a critical normal attack, and pha_btl draws the white
		// overlay in the same frame.
		private void ran_critical_flash_chk( GameLib app )
		{
			if( app.ran_critical_flash_wait > 0 ){
				app.ran_critical_flash_wait--;
				if( app.ran_critical_flash_wait == 0 ){
					app.other_flg |= SYS_KEY_BUTTON_OFF;
					vib_time_set( app, 3 );
				}
			}
		}

		//スキルのダメージ演出の秒数を返す
		private int skill_draw_dam_wait_get( GameLib app , int skl_idx , int wait_idx , int max )
		{
			int i , j;
			i = ran_dam_draw_wait.Length;
			for( j=0 ; j<i ; j++ ){
				if( ran_dam_draw_wait[j][0] == skl_idx ){
					// For example, base 10 with step 3 at wait_idx 2 gives 16 plus wait_ofs. A
					// list too short for wait_idx returns 0 without the offset, as does an unknown
					// skill.
					if( ran_dam_draw_wait[j][1] == -1 ){
						return ran_dam_draw_wait[j][2] + ran_dam_draw_wait[j][3]*wait_idx + shared_data.wait_ofs;
					}else{
						if( ran_dam_draw_wait[j].Length <= 1 + wait_idx ){
							return 0;
						}
						return ran_dam_draw_wait[j][1+wait_idx] + shared_data.wait_ofs;
					}
				}
			}
			return 0;
		}
	
		//ダメージ死無し装備を持っているか
		//引数 app			クラスアクセス用
		//引数 idx			対象キャラ
		//戻値				1=持っている	0=なし
		private int non_death_chk( GameLib app , int idx )
		{
			int ret = 0;
			if( chr_soubi_chk( app , idx , 268 ) != 0 ){		//ダメージ死明鏡止水装備を持っているとダメージで死なない
				ret = 1;
			}
			return ret;
		}
	
		//ターゲットしたキャラにヒットの数だけダメージを出す
		//引数 app		クラスアクセス用
		//引数 idx		対象キャラクタ
		//引数 dam		対象のダメージ値
		//引数 wait		演出待ち時間管理
		//引数 max		ヒット回数
		//引数 mode		0=ランダムで複数の場合		1=４つ全部にあたる場合
		//引数 use_idx	発動したスキル番号
		//引数 flg		1=HPダメージ 2=回復 3=SP減らし 4=SP回復 5=SP吸収 6=スタンダメージ
		//戻値						なし
		private void plu_hit_dam_set( GameLib app , int idx , int dam , int wait , int max , int mode , int use_idx , int flg )
		{
			int i;
			int dam_base = dam;
			
			// flg 99 skips all damage and only sets keep_snd_wait from the hit count.
			if( flg != 99 ){
				app.all_damage_point = 0;
			}
			for( i=0; i<max; i++ ){
				if( flg != 99 ){
					dam = dam_base;
					if( dam_base != 0 ){
						// Mode 0 halves each hit and mode 1 splits the damage evenly. For example,
						// 100 over three hits gives 50 each in mode 0 and 33 each in mode 1. A
						// nonzero base never drops below 1 per hit.
						if( mode == 0 ){
							dam >>= 1;
						}else{
							dam /= max;
						}
						if( dam <= 0 ){
							dam = 1;
						}
					}
					// A target with def -1 takes 0 from half of the hits, except stun damage.
					if( app.btl_chr_def[idx] == -1 && flg != 6 && srnd( app ) % 100 < 50 ){
						dam = 0;
					}
					dam = dam_draw_req_sub( app , idx , dam , wait+i , flg );
					app.all_damage_point += dam*-1;
					// Damage on a target whose equipment prevents death by damage is left out of
					// its running total, overkill and combo count, but still counts toward
					// all_damage_point.
					if( non_death_chk( app , idx ) == 0 ){
						app.dam_keep_tbl[idx] += dam*-1;
						if( dam != 0 ){
							if( app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] ){
								app.over_kill_num[idx]++;
							}
							skl_combo_num_add( app , use_idx );
						}
					}
					// The draw position cycles 0 to 6 so that successive numbers do not overlap.
					app.dam_draw_position++;
					if( app.dam_draw_position >= 7 ){
						app.dam_draw_position = 0;
					}
				}
			}
			if( flg != 99 ){
				// The wait ends two frames per hit after the first. For example, wait 10 with
				// three hits gives 14.
				app.keep_atk_wait = (sbyte)(wait + ((i-1)<<1));
			}else{
				app.keep_snd_wait = (sbyte)(wait + ((i-1)<<1));
			}
		}
		
		private void chr_non_draw_req( GameLib app , int skl_no , int chr_no )
		{
		}
		
		private void dam_sound_req( GameLib app , int skl_idx , int num , int wait )
		{
		}
		
		//モンスター名を１体分取得する
		//引数 app			クラスアクセス用
		//引数 tbl_idx		モンスター番号
		//引数 name			名前の格納先
		private void one_btl_mon_name_get( GameLib app , int tbl_idx , StringBuilder name )
		{
			// Appends without clearing, so callers must empty the builder first.
			if( japan == true ){
				name.Append( monster_name_tbl[tbl_idx] );
			}else{
				name.Append( e_monster_name_tbl[tbl_idx] );
			}
		}
		
		//戦闘中のモンスター名をセットする
		//引数 app			クラスアクセス用
		private void btl_mon_name_get( GameLib app , int tbl_idx )
		{
			int i , mon_no , cnt;
			StringBuilder name = new StringBuilder();
			
			cnt = 0;
			// Names from the six group slots are packed from index 0 in order; negative slots are
			// skipped.
			for( i=0 ; i<6 ; i++ ){
				mon_no = app.now_monster_group_tbl[i];
				if( mon_no >= 0 ){
					name.Length = 0;
					one_btl_mon_name_get( app , mon_no , name );
					app.btl_mon_name[cnt] = get_pname_chg( app , name.ToString() );
					cnt++;
				}
			}
		}
		
		//モンスターのスキルをセットする
		//引数 app			クラスアクセス用
		//引数 chr_idx		セットする敵キャラ
		//引数 tbl_idx		モンスター番号
		//引数 max			スキル数
		private void monster_skill_tbl_set( GameLib app , int chr_idx , int tbl_idx , int max )
		{
			int i , num;
			
			// The name table of the current language sets the limit.
			if( japan == true ){
				num = skill_name_tbl.Length;
			}else{
				num = e_skill_name_tbl.Length;
			}
			// Copies the first max entries. Any skill id beyond the name table becomes 120, while
			// -1 entries stay as they are.
			for( i=0 ; i<max ; i++ ){
				app.btl_emy_skill[chr_idx][i] = monster_skill_tbl[tbl_idx][i];
				if( app.btl_emy_skill[chr_idx][i] >= num ){
					app.btl_emy_skill[chr_idx][i] = 120;
				}
			}
		}
	}
