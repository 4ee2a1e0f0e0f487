/*
 * Runs the monster catalogue menu. menu_zukan_ctrl handles input on each call, menu_zukan_draw
 * renders the selected monster and its stats, the scrolling list and two option windows, and
 * menu_zukan_ret tears the screen down. They share state through GameLib fields: itemIdx is the
 * selected row, itemIdxSta the first visible row, selGrp whether the list (0) or the option area
 * (1) has focus, selAsk the chosen option, and genCnt a countdown before the model loads. Choosing
 * the first option pushes a map menu that keeps menu_zukan_draw as its renderer, and
 * zukan_jump_flg overlays the world map. item_list_draw and item_list_ctrl are general list draw
 * and select helpers.
 */
using UnityEngine;
public partial class gameSystem
{
	/// <summary>
	/// Only x and y are written, from zukan_mon_cam_tbl when a model finishes loading, and
	/// menu_zukan_draw passes this vector to draw3d_camera2.
	/// </summary>
	public Vector3 _cam;
	/// <summary>
	/// Row is the low byte of the monster image number; column 0 feeds _cam.x and column 1 feeds
	/// _cam.y.
	/// </summary>
	public float[,] zukan_mon_cam_tbl;
	/// <summary>
	/// List indices where catalogue sections begin. Both the search cue and zukan_no_get stop at
	/// the first entry greater than the index in question.
	/// </summary>
	public int[] mon_zukan_atama_tbl;
	// The key bit of a list's row i (key area 14 + i, as sc_key_tbl), for item_list_ctrl.
	public long[] key_def_tbl = { 1L << 14, 1L << 15, 1L << 16, 1L << 17, 1L << 18 };
	/// <summary>
	/// English element names, indexed by monster_dat_tbl[0][13]; zukan_zoku_name_tbl below is the
	/// Japanese table with the same indexing.
	/// </summary>
	public string[] e_zukan_zoku_name_tbl;
	public string[] zukan_zoku_name_tbl;
	// ---------------------------------------------------------
	// 図鑑
	// ---------------------------------------------------------
	void menu_zukan_ctrl(GameLib app)
	{
		int i;
		// selAskMove records that a shoulder key moved the option choice on this call, and selOk
		// records that select was triggered before list control ran.
		int selAskMove = 0,selOk = 0;
		
		// エフェクト描画中？
		if(app.efe_draw_flg == 0){
			// Acts only when no held key in the 1225 mask is down, so shoulder presses combined
			// with those keys are ignored.
			if( ((app.joyCnt&1225L)==0) &&
				(((app.joyTrg&((1L<<(KEY_DIR_1-1))|(1L<<(KEY_DIR_2-1))))) != 0 ) )
			{
				// 選択操作可能？
				
				// Ｌ１／Ｒ１
				app.selAsk = get_sc_key_idx(app.joyTrg & ((1L<<(KEY_DIR_1-1))|(1L<<(KEY_DIR_2-1))));
				// 選択初期化
				sel_ctrl_init(app,0,app.selAsk,2);
				// With this set, the later branch acts on the new option at once, as if it had
				// been confirmed.
				selAskMove = 1; // 動いた！！
				
			}
			long app_joyCnt = app.joyCnt;
			
			if(app.selGrp != 0){
				// The list control gets zero held keys while the option area has focus, so held
				// keys do not scroll the list behind it.
				app_joyCnt = 0; // 右エリア選択中
			}
			
			// キー入力透過
			if( ((app.joyTrg)&_KEY_DIR_SELECT) != 0 ){
				selOk = 1;
			}
			// Returns the row now selected; it is compared with itemIdx just below.
			i = dram_item_list_ctrl(app,0,app_joyCnt);
			if(drag_button_stat_chk(0)==0){
				if(i != app.itemIdx){
					// 操作終端で処理
					
					// モンスター描画しか対応しないのでポインタ入れ替えは無し
					app.itemIdx = i;
					// The previous model is removed before the new row's model is queued, so only
					// one model occupies slot 8.
					zukan_mon_img_del(app,0);
					
					// Entries of -1 or below mean an empty row; genCnt 0 then skips loading, and
					// the draw shows no model.
					if(app.have_item_list[app.itemIdx] > -1){
						app.now_monster_group_tbl[0] = app.have_item_list[app.itemIdx];
						monster_set(app,-1);
						// The model is requested when this counts down to zero in the genCnt block
						// below, after 5 calls; until then the draw shows "Now loading...".
						app.genCnt = 5;
						// Each monster n owns two bits in the scr_flg bit area: bit 2n+1 is set
						// here when the entry is viewed, and bit 2n is tested as "registered". For
						// example, monster 7 uses bits 15 and 14.
						if(byte_bit_get(app,app.scr_flg,1331,100,((app.have_item_list[app.itemIdx]<<1)+1)) == 0){
							byte_bit_set(app,app.scr_flg,1331,100,((app.have_item_list[app.itemIdx]<<1)+1),1);
						}
					}else{
						app.genCnt = 0;
					}
					
				}else if( selAskMove!=0 || ((app.selGrp != 0)&&(selOk!=0)&&(((app.joyTrg)&_KEY_DIR_SELECT) != 0)) ){
					// 右エリア決定
					if(app.selAsk == 0){
						// 「出現エリア」の選択肢
						
						if( (app.have_item_list[app.itemIdx] > -1) &&
							(byte_bit_get(app,app.scr_flg,1331,100,app.have_item_list[app.itemIdx] << 1) != 0) &&
							(app.monster_dat_tbl[0][5] != -1) )
						{
							// The map jump needs a non-empty row, the registered bit and
							// monster_dat_tbl[0][5] not -1; the draw greys this option when the
							// row is empty or field 5 is -1.
							snd_req_sub(app,KEY_DIR_SC_DN,1);
							
							// While set, the draw shows the world map and option windows stop
							// glowing; menu_zukan_map_ret clears it.
							app.zukan_jump_flg = 1;
							app.genFlg = 0;
							menu_zukan_map_init(app);
						}
					}else{
						// 「検索頭出し」の選択肢
						
						snd_req_sub(app,KEY_DIR_SC_DN,1);
						
						zukan_mon_img_del(app,0);
						
						// Finds the first section start greater than the current row and wraps to
						// the first entry when none is greater. With a table {0,10,25}, row 12
						// jumps to 25 and row 30 wraps to 0.
						int masId = mon_zukan_atama_tbl.Length;
						for(i=0;i<masId;i++){
							if(app.itemIdx < mon_zukan_atama_tbl[i]){break;}
						}
						if(i == masId){
							i = 0;
						}
						app.itemIdx = mon_zukan_atama_tbl[i];
						
						// The view starts two rows above the target, wrapping below zero by the
						// list length. For example, target 1 with 200 rows gives a start of -1,
						// which becomes 199.
						app.itemIdxSta = app.itemIdx-2;
						if(app.itemIdxSta < 0){app.itemIdxSta += app.have_item_list_max;}
						drag_button_idx_chk(0,app.itemIdxSta);
						app.not_flip_cnt = 1;
						
					}
				}else{
					// joyTrg bit 64 moves focus from the list into the option area, resetting it
					// to the first option; bit 128 returns focus to the list.
					if(app.selGrp == 0 && ((app.joyTrg)&64L) != 0){
						app.selGrp = 1;
						app.selAsk = 0;
						snd_req_sub(app,KEY_DIR_SC_UP,1);
						sel_ctrl_init(app,0,app.selAsk,2);
					}
					else
					if(app.selGrp == 1 && ((app.joyTrg)&128L) != 0){
						app.selGrp = 0;
						snd_req_sub(app,KEY_DIR_SC_UP,1);
					}
					else
					if(app.selGrp != 0){
						// While the option area has focus, any other input goes to sel_ctrl, which
						// returns the highlighted option.
						app.selAsk = sel_ctrl(app);
					}
				}
			}
			
			if(app.genCnt != 0){
				app.genCnt--;
				if(app.genCnt == 0){
					// Group 3 gets a scale of 100 plus a translate and rotate on object 8;
					// menu_zukan_draw also draws it through a 2D request rather than the 3D camera
					// pass.
					if(app.now_monster_group_tbl[0] == 3){
						// 宝箱
						zukan_mon_img_get(app,app.monster_dat_tbl[0][0],0,100f,100f,100f);
						M_postTranslate2(8,318,460,100);
						M_postRotate(8,0,0,180);
					}else if(app.now_monster_group_tbl[0] == 999 || app.now_monster_group_tbl[0] == 999){
						zukan_mon_img_get(app,app.monster_dat_tbl[0][0],0,-0.8f,0.8f,0.8f);
					}else{
						zukan_mon_img_get(app,app.monster_dat_tbl[0][0],0,0.8f,0.8f,0.8f);
					}
					
					// The camera row is the low byte of the image number, the same byte
					// zukan_mon_img_get passes as the model index.
					_cam.x = zukan_mon_cam_tbl[app.monster_dat_tbl[0][0]>=0 ? (app.monster_dat_tbl[0][0]&0xff) : (-1) ,0];
					_cam.y = zukan_mon_cam_tbl[app.monster_dat_tbl[0][0]>=0 ? (app.monster_dat_tbl[0][0]&0xff) : (-1) ,1];
					
					// When bit 0x4000 of field 21 is set, animation entry 2 is requested on object
					// 8 and entry 0 is registered through obj_ani_end_set.
					if( ((app.monster_dat_tbl[0][21]&0x4000)!=0) || (app.now_monster_group_tbl[0] >= 999 && app.now_monster_group_tbl[0] < 999) ){
						// 反転処理
						// 相手を逆向きにするフラグがあるとき
						btl_obj_animation_req(8, emy_anime_name_tbl[2], 0.0f, 0);
						obj_ani_end_set(app,8,emy_anime_name_tbl[0]);
					}
				}
			}
		}else{
			// エフェクト描画
			disp_efe_ctrl(app);
			
			// エフェクト描画中おわったよ
			if((app.efe_draw_flg & 128) != 0){
				// Bit 128 marks the end of the effect; clearing the flag returns this method to
				// input handling on the next call.
				app.efe_draw_flg = 0;
			}
		}
	}
	
	void menu_zukan_draw(GameLib app)
	{
		int i,idx;
		int x,y,sys_key;
		string str;
		
		string[] str_win_tag = {"出現エリア","検索頭出し"};
		string[] s_str_win_tag = {"Appears in","Search cue"};
		
		__setColor(app,0xffffff);
		
		str = "";
		
		// The model is drawn only after genCnt reaches zero, that is, once menu_zukan_ctrl has
		// requested it into object slot 8.
		if(app.have_item_list[app.itemIdx] > -1 ){
			if(app.genCnt == 0){
				// 宝箱対策
				if(app.now_monster_group_tbl[0] != 3){
					draw3d_start(0,0,960,640);
					draw3d_camera2(_cam,_rot,app._up,field_of_view);
					if(GSYS.cobj_data_obj[8] != null){
						g3d_req(GSYS.cobj_data_obj[8]);
					}
					draw3d_end();
				}else{
					// The flushes on both sides keep earlier and later requests out of this
					// clipped 948x628 layer, which is centred at 474,314 and offset by screen_ofx
					// and screen_ofy.
					req_flush(1);
					g2d_req_init(layer_zoom[cam_layer],(float)(6+screen_ofx),(float)(6-screen_ofy),948f,628f,474f,314f);
					if(GSYS.cobj_data_obj[8] != null){
						g3d_req(GSYS.cobj_data_obj[8]);
					}
					req_flush(1);
					g2d_req_init(layer_zoom[cam_layer]);
				}
				
			}else{ // 読み込みウィンドウ
				__setColor(app,0xffffff);
				drawStringCenter("Now loading...",960/2,640/2);
			}
		}
		
		// ウィンドウ枠
		window_draw(app,6,8,948,138,4,1,100);
		
		__setColor(app,0xffffff);
		setShadowColor(app,0);
		
		// Rows of -1 still show a number; values below -1 show none.
		if(app.have_item_list[app.itemIdx] >= -1 ){
			if(japan==true){
				drawString_sub(app,"Ｎｏ．",22,20,8);
				draw_kazu_str_sub(app,zukan_no_get(app,app.itemIdx),3,118,20,1,8,16);
			}else{
				drawString_sub(app,"No.",22,20,8);
				draw_kazu_str_sub(app,zukan_no_get(app,app.itemIdx),3,118,20,1,8,16);
			}
		}
		
		if(
			(app.have_item_list[app.itemIdx] > -1) &&
			(byte_bit_get(app,app.scr_flg,1331,100,app.have_item_list[app.itemIdx] << 1) != 0 )
		)
		{
			// 図鑑に登録されている
			
			int konjou_dam = app.monster_dat_tbl[0][6];
			
			if(app.have_item_list[app.itemIdx] < 30){
				konjou_dam *= 100;
			}
			if((app.monster_dat_tbl[0][21]&1) != 0){
				konjou_dam *= 10; // 激レア
			}
			
			int[] ken_conjou_ritsu = {60,100,150,200};
			int syo_suu = 100;
			syo_suu = syo_suu * ken_conjou_ritsu[app.scr_flg[140]] / 100;
			konjou_dam = konjou_dam * syo_suu / 100;
			
			// 属性
			if(japan==true){
				str = string.Format("属性：{0}",zukan_zoku_name_tbl[app.monster_dat_tbl[0][13]]);
			}else{
				str = string.Format("Element: {0}",e_zukan_zoku_name_tbl[app.monster_dat_tbl[0][13]]);
			}
			drawString_sub(app,str,153,20,8);
			
			// ＨＰ
			if(japan==true){
				drawString_sub(app,"ＨＰ",294,20,8);
				if(konjou_dam == 0){
					drawString_sub(app,"∞",439,20,8);
				}else{
					draw_kazu_str_sub(app,konjou_dam,1,439,20,1,8,16);
				}
			}else{
				drawString_sub(app,"HP",294,20,8);
				if(konjou_dam == 0){
					drawString_sub(app,"∞",439,20,8);
				}else{
					draw_kazu_str_sub(app,konjou_dam,1,439,20,1,8,16);
				}
			}
			int ss1;
			int ss2;
			ss1=0;
			ss2=0;
			// EXP comes from field 14 and gold from field 15, each times 10 when bit 11 of field
			// 21 is set. Mode 2 then scales by 150%, so 25 becomes 37, and mode 3 doubles; modes 0
			// and 1 leave them unchanged, unlike the 60% HP rate.
			if((app.monster_dat_tbl[0][21]&(1<<11))!=0){
				// 経験値１０倍？
				ss1 = app.monster_dat_tbl[0][14] *100 / 100 *10;
				ss2 += app.monster_dat_tbl[0][15] *100 / 100 *10;
			}else{
				ss1 = app.monster_dat_tbl[0][14] *100 / 100;
				ss2 += app.monster_dat_tbl[0][15] *100 / 100;
			}
			
			// 経験値・得る金の補正
			if(app.scr_flg[140]==2){
				ss1 = ss1*150/100;
				ss2 = ss2*150/100;
			}else if(app.scr_flg[140]==3){
				ss1 = ss1+ss1;
				ss2 = ss2+ss2;
			}
			
			if(japan==true){
				// ＥＸＰ
				drawString_sub(app,"EXP",484,20,8);
				draw_kazu_str_sub(app,ss1,1,646,20,1,8,16);
				
				// ＧＯＬＤ
				drawString_sub(app,"GOLD",688,20,8);
				draw_kazu_str_sub(app,ss2,1,884,20,1,8,16);
			}else{
				// ＥＸＰ
				drawString_sub(app,"ＥＸＰ",484,20,8);
				draw_kazu_str_sub(app,ss1,1,646,20,1,8,16);
				
				// ＧＯＬＤ
				drawString_sub(app,"ＧＯＬＤ",688,20,8);
				draw_kazu_str_sub(app,ss2,1,884,20,1,8,16);
			}
			
			// ドロップアイテム
			if(japan==true){
				drawString_sub(app,"ドロップアイテム",215,49,8);
				drawString_sub(app,"：",486,49,8);
				// Fields 16, 17 and 18 hold the normal, rare and super rare drop item ids; -1
				// prints "none", and any other id draws its icon and name.
				if(app.monster_dat_tbl[0][16] == -1){
					drawString_sub(app,"なし",534,49,8);
				}else{
					draw_ptn_sub(app,get_item_icon(app.monster_dat_tbl[0][16]),500,46,45,45,0);
					drawString_sub(app,item_nam_tbl[app.monster_dat_tbl[0][16]],534,49,8);
				}
			}else{
				drawString_sub(app,"Dropped items",215,49,8);
				drawString_sub(app,": ",486,49,8);
				if(app.monster_dat_tbl[0][16] == -1){
					drawString_sub(app,"None",534,49,8);
				}else{
					draw_ptn_sub(app,get_item_icon(app.monster_dat_tbl[0][16]),500,46,45,45,0);
					drawString_sub(app,e_item_nam_tbl[app.monster_dat_tbl[0][16]],534,49,8);
				}
			}
			// レアドロップアイテム
			
			if(japan==true){
				drawString_sub(app,"レアドロップアイテム",215,81,8);
				drawString_sub(app,"：",486,81,8);
				if(app.monster_dat_tbl[0][17] == -1){
					drawString_sub(app,"なし",534,81,8);
				}else{
					draw_ptn_sub(app,get_item_icon(app.monster_dat_tbl[0][17]),500,78,45,45,0);
					drawString_sub(app,item_nam_tbl[app.monster_dat_tbl[0][17]],534,81,8);
				}
			}else{
				drawString_sub(app,"Rare dropped items",215,81,8);
				drawString_sub(app,": ",486,81,8);
				if(app.monster_dat_tbl[0][17] == -1){
					drawString_sub(app,"None",534,81,8);
				}else{
					draw_ptn_sub(app,get_item_icon(app.monster_dat_tbl[0][17]),500,78,45,45,0);
					drawString_sub(app,e_item_nam_tbl[app.monster_dat_tbl[0][17]],534,81,8);
				}
			}
			// 激レアドロップアイテム
			if(japan==true){
				drawString_sub(app,"激レアドロップアイテム",215,113,8);
				drawString_sub(app,"：",486,113,8);
				if(app.monster_dat_tbl[0][18] == -1){
					drawString_sub(app,"なし",534,113,8);
				}else{
					draw_ptn_sub(app,get_item_icon(app.monster_dat_tbl[0][18]),500,110,45,45,0);
					drawString_sub(app,item_nam_tbl[app.monster_dat_tbl[0][18]],534,113,8);
				}
			}else{
				drawString_sub(app,"Super rare dropped items",215,113,8);
				drawString_sub(app,": ",486,113,8);
				if(app.monster_dat_tbl[0][18] == -1){
					drawString_sub(app,"None",534,113,8);
				}else{
					draw_ptn_sub(app,get_item_icon(app.monster_dat_tbl[0][18]),500,110,45,45,0);
					drawString_sub(app,e_item_nam_tbl[app.monster_dat_tbl[0][18]],534,113,8);
				}
			}
				
		}else if(app.have_item_list[app.itemIdx] >= -1 ){
			// 図鑑に登録されていない
			
			if(japan==true){
				drawString_sub(app,"属性：－",143,17,8);
				
				drawString_sub(app,"ＨＰ",294,20,8);
				minus_draw_str(app,439,20,5,1,8,16);
				
				drawString_sub(app,"ＥＸＰ",484,20,8);
				minus_draw_str(app,646,20,5,1,8,16);
				
				drawString_sub(app,"ＧＯＬＤ",688,20,8);
				minus_draw_str(app,884,20,5,1,8,16);
			}else{
				drawString_sub(app,"Element: -",143,17,8);
				
				drawString_sub(app,"HP",294,20,8);
				minus_draw_str(app,439,20,5,1,8,16);
				
				drawString_sub(app,"EXP",484,20,8);
				minus_draw_str(app,646,20,5,1,8,16);
				
				drawString_sub(app,"GOLD",688,20,8);
				minus_draw_str(app,884,20,5,1,8,16);
			}
			
			if(japan==true){
				drawString_sub(app,"ドロップアイテム",215,49,8);
				drawString_sub(app,"：",486,49,8);
				drawString_sub(app,"－－－－－－－－",534,49,8);
				
				drawString_sub(app,"レアドロップアイテム",215,81,8);
				drawString_sub(app,"：",486,81,8);
				drawString_sub(app,"－－－－－－－－",534,81,8);
				
				drawString_sub(app,"激レアドロップアイテム",215,113,8);
				drawString_sub(app,"：",486,113,8);
				drawString_sub(app,"－－－－－－－－",534,113,8);
			}else{
				drawString_sub(app,"Dropped items",215,49,8);
				drawString_sub(app,": ",486,49,8);
				drawString_sub(app,"--------",534,49,8);
				
				drawString_sub(app,"Rare dropped items",215,81,8);
				drawString_sub(app,": ",486,81,8);
				drawString_sub(app,"--------",534,81,8);
				
				drawString_sub(app,"Super rare dropped items",215,113,8);
				drawString_sub(app,": ",486,113,8);
				drawString_sub(app,"--------",534,113,8);
			}
		}
		
		dram_area_set(0,14,210,14,160,300,362);
		// itemIdxSta is passed by ref, so the rolling draw can move the first visible row.
		dram_roll_item_draw(app,0,14,210, ref app.itemIdxSta ,1,5);
		
		// Two option windows are drawn at y 240 and 370. The focused one turns yellow with sys_key
		// 4 when sys_save[31] is non-zero, and it glows only when no map jump is active. The last
		// argument registers key area 14+i, matching key_def_tbl, and is 0 during a jump.
		for(i=0;i<2;i++){
			x=766;
			y=240+i*130;
			idx=8;
			sys_key=0;
			int opa=100;
			__setColor(app,0xffffff);
			setShadowColor(app,0);
			if(app.selGrp != 0 && i == app.selAsk && app.sys_save[31] != 0){
				if(app.zukan_jump_flg == 0){
					idx += 0x4000; // 光らせる
				}
				sys_key=4;
				__setColor(app,0xffff00);
			}
			
			if(i == 0){
				// The map option is drawn at 50 opacity and grey when the row is empty or field 5
				// is -1.
				if(app.have_item_list[app.itemIdx] < 0 || app.monster_dat_tbl[0][5] == -1){
					__setColor(app,0x949494);
					opa = 50;
				}
			}
			draw_win_cur_area(app,x,y ,180,70,idx,sys_key,opa,(app.zukan_jump_flg == 0 ? (14+i) : 0));
			
			if(japan==true){
				drawString_sub(app,str_win_tag[i],856,264+i*130,9);
			}else{
				drawString_sub(app,s_str_win_tag[i],856,264+i*130,9);
			}
		}
		
		if(app.zukan_jump_flg != 0){
			world_map_show(app); // もののけ地図へ飛びます
		}
	}
	
	void menu_zukan_ret(GameLib app)
	{
		// While an effect is playing, only menu_ret_snd_cancel_flg is set and the menu stays open.
		if(app.efe_draw_flg == 0){
			// 初期化
			app.genCnt = 0;
			app.sftKeyChg2 = 0;
			app.sub_cock_draw_cancel_flg = 0;
			
			zukan_mon_img_del(app,0);
			
			// The parent menu's selection is rebuilt from selMnu before this menu is popped.
			sel_ctrl_sub_init(app,2,app.selMnu,10,5,1);
			kill_menu();
		}else{
			menu_ret_snd_cancel_flg = 1;
		}
	}
	
	int	zukan_no_get(GameLib app, int idx)
	{
		// 歯車アイコンを抜かした図鑑番号を取得
		
		int i;
		for(i=0;i<mon_zukan_atama_tbl.Length;i++){
			if(mon_zukan_atama_tbl[i] > idx){break;}
		}
		// i ends as the count of section starts that are at most idx. With a table {0,10,25}, idx
		// 12 gives i=2 and returns 11, and idx 26 gives i=3 and returns 24.
		return idx-(i-1);
	}
	
	// モンスターのグラフィック表示関連
	void zukan_mon_img_get(GameLib app,int img_no,int idx,float scalex,float scaley,float scalez)
	{
		// The low byte of img_no selects the model and the next byte is passed as the second
		// argument. The model loads into object slot 8+idx and is scaled only if that object
		// exists.
		btl_mon_fbx_road(app,img_no>=0 ? (img_no&0xff) : (-1),((img_no>>8)&0xff),idx,-2);
		if(GSYS.cobj_data_obj[8+idx] != null){
			M_postScale(8+idx,scalex,scaley,scalez);
		}
	}
	
	void zukan_mon_img_del(GameLib app,int idx)
	{
		// Object 8+idx and texture 108+idx use the same idx offset as zukan_mon_img_get, so a get
		// and a delete with one idx pair up.
		deleteGameObjectRec(8+idx);
		deleteTexRec(108+idx);
		keep_read_tex_name_reset();
	}
	
	void menu_zukan_map_init(GameLib app)
	{
		world_map_show_init(app);
		
		app.genCnt = 3; // 三フレで広がるよ！
		app.genFlg = 0;
		app.selOpt = 0; // 地名
		app.not_flip_cnt = 1; // 検索頭出しに戻った時に、Ｙ座標移動エフェクトが出るのを止める
		
		// The pushed menu reuses menu_zukan_draw, so the catalogue stays drawn under the map while
		// zukan_jump_flg is set.
		add_menu(new Delegate(menu_zukan_map_ctrl),new Delegate(menu_zukan_draw),new Delegate(menu_zukan_map_ret));
	}
	
	void menu_zukan_map_ctrl(GameLib app)
	{
		// Its only job is to run down the three frames set in menu_zukan_map_init.
		if(app.genCnt != 0){
			app.genCnt--;
		}
	}
	
	void menu_zukan_map_ret(GameLib app)
	{
		// Image 1 is deleted and the jump flag cleared before popping, so the catalogue draw stops
		// showing the map.
		image_delete(app,1);
		app.zukan_jump_flg = 0;
		kill_menu();
	}

	void item_list_draw(GameLib app,
		int x,int y,int wh,int ht, // 表示エリアの座標
		int xwh,int wht, // 0にした時に、表示エリアの幅を使うよ
		short[] list,string[] draw_str_tbl,ref int draw_idx_sta,int draw_dip_max,int list_max,int x_line,
		int now_sel,int stop_sel,int draw_type,int sys_key_st)
	{
		int i,j;
		int select;
		int tex_no;
		int yajirushi;
		int arrow_flg; // 矢印のフラグだよ
		int list_cnt;
		int px,py;
		
		int xTmp;int yTmp;
		
		int hyjjSv;
		
		xTmp = x;yTmp = y;
		hyjjSv = draw_dip_max;
		
		arrow_flg = 1;
		
		// A non-zero result means a drag scroll is under way. One more line of x_line rows is then
		// drawn unless the view is at the end, and the selection highlight is dropped.
		yajirushi = drag_button_draw_ctrl(0,ref x,ref y,ref draw_idx_sta);
		if(yajirushi != 0){
			if(draw_idx_sta < list_max-draw_dip_max){
				draw_dip_max+=x_line;
			}
			arrow_flg = 0;
		}
		
		i = draw_dip_max;
		
		if(app.list_camera_cancel == 0)
		{
			req_flush(1); // 黒幕を下へ下げないように吐き出すよ
			
			j = (xwh == 0 ? wh : xwh);
			// The clip height is the row pitch times the lines minus (wht-ht), so the last window
			// ends at its own height. Example: wht 72, ht 70, 5 rows, x_line 1 gives 358. The x
			// and y that follow become layer-local.
			g2d_req_init(layer_zoom[cam_layer],(float)(xTmp + screen_ofx),(float)(yTmp - screen_ofy),(float)(j * x_line),(float)(wht * hyjjSv / x_line - (wht - ht)),(float)(j * x_line / 2),(float)((wht * hyjjSv / x_line - (wht - ht)) / 2));
			
			clip_enable_flg = false;
			x -= (xTmp + screen_ofx);
			y -= (yTmp + screen_ofy);
		}

		list_cnt = draw_idx_sta;
		for(j=0;j<i;j+=1){
			px = x + (j%x_line) * xwh;
			py = y + (j/x_line) * wht;
			
			select = 8;
			tex_no = 0;
			__setColor(app,0xffffff);
			setShadowColor(app,0);
			if(list_cnt == now_sel && arrow_flg != 0 && stop_sel != -2){
				// 選択枠鮮やかにするよ
				select += 0x4000;
				__setColor(app,0xffff00);
			}
			
			if(draw_type == 0){
				// In type 0, a selected non-zero row loses its highlight while the list has focus
				// and selOptSta is non-zero.
				if(list_cnt == now_sel && list_cnt != 0 && app.selGrp == 0 && app.selOptSta != 0)
					select = 8;
			}
			// Slots past list_max are drawn as empty windows, without text or a key area.
			if(list_cnt >= list_max){
				window_draw(app,px,py,wh,ht,1,4,100);
			}else{
				window_draw(app,px,py,wh,ht,select,tex_no,100);
				if(sys_key_st >= 0){
					sys_key_req(sys_key_st + j,px,py,wh,ht,1,2);
				}
				if(draw_type == 0){
					// Each entry owns three strings at list[n]*3: index +0 top-left, +2 below it,
					// and +1 in white 400 pixels to the right.
					drawString_sub(app,draw_str_tbl[list[list_cnt]*3],px+24,py+14,8);
					drawString_sub(app,draw_str_tbl[list[list_cnt]*3+2],px+24,py+50,8);
					__setColor(app,0xffffff);
					drawString_sub(app,draw_str_tbl[list[list_cnt]*3+1],px+24+400,py+14,9);
				}
			}
			
			++list_cnt;
		}

		if(app.list_camera_cancel == 0)
		{
			req_flush(1); // 黒幕を下へ下げないように吐き出すよ
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}
		
		// The gradient bars show that more rows lie above or below, or that a drag has an offset;
		// stop_sel -2 hides them.
		if(stop_sel != -2){
			if(draw_idx_sta > 0 || yajirushi != 0 && y != 0){
				fillRectGradationRGB(xTmp,yTmp-2,wh,50,0,0,100,0,0); // 上へ戻れる！
			}
			if(draw_idx_sta + draw_dip_max < list_max || yajirushi != 0 && y != 0){
				fillRectGradationRGB(xTmp,yTmp+wht*(hyjjSv-1)+ht-50+2,wh,50,0,0,0,100,0); // まだ下にいけるよ
			}
		}
	}

	// ---------------------------------------------------------
	// リストの操作処理
	// ---------------------------------------------------------
	// 戻り値：now_sel
	int item_list_ctrl(GameLib app,
		int now_sel,
		int sel_sta, // listのポインタの先頭
		int chk_key_str,int chk_key_max,int sel_mode)
	{
		int i,point;
		int sel_idx;

		// ドラッグ操作
		if((point = drag_button_ctrl(0,ref app.itemIdxSta,ref app.itemIdx,true,10))!=-1)
		{
			// The drag returns a row relative to sel_sta. In mode 0, a first tap moves the
			// selection with a sound and a tap on the same row injects select; other modes select
			// at once. The early return skips the key check.
			sel_idx = sel_sta + point;
			
			if(sel_mode==0){
				if(now_sel != sel_idx){
					// 効果音鳴らしてね
					snd_req_sub(app,KEY_DIR_SC_UP,1);
					now_sel = sel_idx;
				}else{
					// 入力透過したよ
					app.joyTrg |= (_KEY_DIR_SELECT); // 選択！
				}
			}else{
				// 先頭からの選択項目
				now_sel = sel_idx;
				app.joyTrg |= (_KEY_DIR_SELECT); // 選択！
			}
			
			return now_sel;
		}
		
		// Keeps the caller's selection in step with itemIdx before keys are read.
		if(now_sel != app.itemIdx){
			now_sel = app.itemIdx;
		}
		
		for(i=0;i<chk_key_max;i++){
		
			// Only the first pressed key in key_def_tbl[chk_key_str..chk_key_str+chk_key_max) is
			// handled, so chk_key_str+chk_key_max must stay within the table's five entries.
			if( ((app.joyCnt&1225L)==0) &&
				(app.joyTrg & key_def_tbl[chk_key_str+i]) != 0)
			{
				sel_idx = get_sc_key_idx(app.joyTrg & key_def_tbl[chk_key_str+i]) - chk_key_str;
				
				if(now_sel != sel_sta+sel_idx){
					// 効果音鳴らしてね
					snd_req_sub(app,KEY_DIR_SC_UP,1);
					now_sel = sel_sta+sel_idx;
				}else{
					// 入力透過したよ
					app.joyTrg |= (_KEY_DIR_SELECT); // 選択！
				}
				break;
			}
		}
		
		return now_sel;
	}
}
