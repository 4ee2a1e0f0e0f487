using UnityEngine;
using System;
#if NETFX_CORE
using Windows.Foundation;
using System.Runtime.InteropServices.WindowsRuntime;
#endif

public partial class gameSystem {
	// The battle numbers' size in percent and digit width, and the colours of their kinds (damage,
	// critical, healing, SP, status).
	public int[,] num_size_tbl2 = { { 100, 18 } };
	public int[] ptn_col_tbl = { 0xFFFFFF, 0xFFFF00, 0x00FF00, 0x00C0FF, 0xFF4040 };
	// The hit effect of each monster model's attack {effect, wait}, and of each weapon type.
	public int[] btl_mon_atk_efe_dat = { 4, 0, 4, 0 };
	public int[] buki_effect_no_tbl = { 4, 4 };
	// How high each digit of a long damage number hops on each of its 15 frames.
	public int[] dam_move2 = { 0, 4, 8, 12, 14, 12, 8, 4, 0, 2, 3, 2, 0, 0, 0 };

	void skl_target_set(GameLib app, int idx, int tag) {
		int i, j;
		int srtIdx = 0;
		int endIdx = app.btl_ply_max;

		if (idx >= app.btl_ply_max) {
			srtIdx = app.btl_ply_max;
			endIdx = app.btl_chr_max;
		}

		if (app.btl_com_dat == 1 && app.btl_act_que_tbl [0] < app.btl_ply_max) {
			tag = 0;
			if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl [0], 1) != 0) {
				tag = KEY_DIR_SC_UP;
			}
			else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl [0], 0) != 0) {
				tag = 7;
			}
			else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl [0], 2) != 0) {
				tag = 10;
			}
		}

		if (app.scr_hensu [317] == 76 || app.scr_hensu [317] == 78 || app.scr_hensu [317] == 79 || app.scr_hensu [317] == 80 || app.scr_hensu [317] == 81) {
			if (tag == 7) {
				tag = 0;
			}
		}
		
		if (tag == 0 || tag == 2 || tag == 5 || tag == 1) {
			btl_target_set(app, idx);
		}
		else if (tag == 14 || tag == KEY_DIR_1) {	//敵味方全体
			for (i = 0; i < app.btl_chr_max; i++) {
				if (zen_tag_chk(app, i) != 0) {
					btl_target_set(app, i);
				}
			}
		}
		else if (tag >= KEY_DIR_SC_UP) {				//全体
			if (skill_data_tbl [app.skillIdxSta] [2] >= 10) {
				if (idx < app.btl_ply_max) {
					srtIdx = 0;
					endIdx = app.btl_ply_max;
				}
				else {
					srtIdx = app.btl_ply_max;
					endIdx = app.btl_chr_max;
				}
			}
			j = 0;
			for (i = srtIdx; i < endIdx; i++) {
				if (zen_tag_chk(app, i) != 0) {
					btl_target_set(app, i);
				}
			}
		}
		else if (tag == 10 || tag == 11) {		//横
			for (i = srtIdx; i < endIdx; i++) {
				if (app.btl_chr_pos [idx] == app.btl_chr_pos [i] || app.btl_chr_size [i] == 2 || (app.btl_chr_size [i] == 4 && (app.btl_chr_area [i] + 3 -4) / 3 == (app.btl_chr_area [idx] - 4) / 3)) {
					if (app.btl_chr_hp [i] > 0 && (app.btl_chr_flg [i] & 17301504) == 0) {
						if (app.kibako_open_flg == false || app.kibako_idx != i) {
							btl_target_set(app, i);
						}
					}
				}
			}
		}
		else if (tag == 7 || tag == 8) {	//縦
			if (idx < app.btl_ply_max) {
				btl_target_set(app, idx);
			}
			else if (tag == 7 || tag == 8) {
				for (i = srtIdx; i < endIdx; i++) {
					j = (app.btl_chr_area [idx] -4) % 3;
					if (j == (app.btl_chr_area [i] -4) % 3 || (j != 0 && j -1 == (app.btl_chr_area [i] -4) % 3 && app.btl_chr_size [i] == 3)) {
						if (app.btl_chr_hp [i] > 0 && (app.btl_chr_flg [i] & 17301504) == 0) {
							if (app.kibako_open_flg == false || app.kibako_idx != i) {
								btl_target_set(app, i);
							}
						}
					}
				}
			}
		}
		else if (tag == 4 || tag == 6) {		//前
			for (i = srtIdx; i < endIdx; i++) {
				if (app.btl_chr_pos [i] == 0 || app.btl_chr_size [i] == 4 || app.btl_chr_size [i] == 6 || app.btl_chr_size [i] == 2) {
					if (app.btl_chr_hp [i] > 0 && (app.btl_chr_flg [i] & 17301504) == 0) {
						if (app.kibako_open_flg == false || app.kibako_idx != i) {
							btl_target_set(app, i);
						}
					}
				}
			}
		}
	}

	void btl_stat_flg_set(GameLib app, int idx, int flg, int mode) {
		if (mode == 0) {
			app.btl_chr_stat [idx] = (app.btl_chr_stat [idx] | flg);
			if (idx >= app.btl_ply_max) {
				app.stat_icon_draw_time [idx - app.btl_ply_max] = KEY_DIR_26;
			}
		}
		else {
			app.btl_chr_stat [idx] = (app.btl_chr_stat [idx] & ~flg);
		}
	}

	int now_get_skill_max(GameLib app, int idx) {
		int i;
		for (i = 0; i < KEY_DIR_16; i++) {
			if (app.btl_get_skill [idx] [i] == 0) {
				break;
			}
		}
		return i;
	}

	int living_chr_get(GameLib app, int mode) {
		int i;
		int st	= 0;
		int ed	= app.btl_ply_max;
		int ret	= 0;
		if (mode == 1) {
			st	= app.btl_ply_max;
			ed	= app.btl_chr_max;
		}
		for (i = st; i < ed; i++) {
			if (app.btl_chr_hp [i] > 0) {
				if (mode != 2 || (app.btl_chr_stat [i] & 265216) == 0) {
					ret++;
				}
			}
		}
		return ret;
	}

	void btl_chr_flg_set(GameLib app, int idx, int flg) {
		app.btl_chr_flg [idx] |= flg;
		app.attack_hit_flg = true;
		
		if (app.req_dam_tbl [0] [0] == -1) {
			app.btlaniTime = 0;
			app.btl_pha = 5;
		}
	}
	void btl_chr_flg_set2(GameLib app, int idx, int flg) {
		app.btl_chr_flg2 [idx] |= flg;
		app.attack_hit_flg = true;

		if (app.req_dam_tbl [0] [0] == -1) {
			app.btlaniTime = 0;
			app.btl_pha = 5;
		}
	}
	void btl_chr_flg_set3(GameLib app, int idx, int flg) {
		app.btl_chr_flg3 [idx] |= flg;
		app.attack_hit_flg = true;
		
		if (app.req_dam_tbl [0] [0] == -1) {
			app.btlaniTime = 0;
			app.btl_pha = 5;
		}
	}

	void btl_emy_pos_chg_chk(GameLib app) {
		if (app.back_cnt != 0 && app.forward_cnt == 0) {
			for (int i = app.btl_ply_max; i < app.btl_chr_max; i++) {
				area_data_del(app, i);
				float zPos = 0;
				if (app.btl_chr_hp [i] <= 0) {
					zPos = -7;
				}
				if (app.btl_chr_area [i] >= 7) {
					app.btl_chr_pos [i] = 0;
					app.btl_chr_area [i] -= 3;
					btl_chr_trans_req_set(app, i, new Vector3(emy_pos_get(app, i, app.btl_chr_area [i] - 4, 0), emy_pos_get(app, i, app.btl_chr_area [i] - 4, 1) + zPos, emy_pos_get(app, i, app.btl_chr_area [i] - 4, 2) + app.btl_chr_pos_ofsz [i]), field_of_view, 8, 0);
				} else {
					app.btl_chr_pos [i] = 2;
					app.btl_chr_area [i] += 3;
					btl_chr_trans_req_set(app, i, new Vector3(emy_pos_get(app, i, app.btl_chr_area [i] - 4, 0), emy_pos_get(app, i, app.btl_chr_area [i] - 4, 1) - 7, emy_pos_get(app, i, app.btl_chr_area [i] - 4, 2) + app.btl_chr_pos_ofsz [i]), field_of_view, 8, 0);
					g3d_col_set_chr(app, i, app.btl_chr_col [i, 0], app.btl_chr_col [i, 0], app.btl_chr_col [i, 0], 0, 0);
				}
				if (app.btl_chr_hp [i] > 0) {
					area_emy_idx_set(app, app.btl_chr_area [i], i, app.btl_chr_size [i]);
				}
			}
			app.forward_cnt = app.back_cnt;
			app.back_cnt = 0;
		}
	}

	int emy_pos_sel_get(GameLib app, int mode, int add) {
		int j;
		int area	= 0;
		int ret		= app.area_check -1;
		if (mode == 0) {
			if (add != 1) {
				area = 1;
				if (app.area_check % 3 == 0) {
					area = 2;
				}
				else if(app.area_check % 3 == 1) {
					area = 0;
				}
			}
			else {
				if (app.area_check % 3 == 0) {
					area = 1;
				}
				else if(app.area_check % 3 == 1) {
					area = 2;
				}
			}
			for (j = 0; j < 3; j++) {
				int i;
				for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
					if ((app.btl_chr_area [i] -4) % 3 == area && app.btl_chr_hp [i] > 0) {
						ret = app.btl_chr_area [i] - 4 + add;
						break;
					}
				}
				if (i != app.btl_chr_max) {
					break;
				}
				if (add != 1) {
					if (area % 3 == 0) {
						area = 2;
					}
					else if(area % 3 == 1) {
						area = 0;
					}
					else {
						area = 1;
					}
				}
				else {
					if (area % 3 == 0) {
						area = 1;
					}
					else if(area % 3 == 1) {
						area = 2;
					}
					else {
						area = 0;
					}
				}
			}
		}
		else if (mode == 1) {
			area = 0;
			if (app.area_check / 3 == 0) {
				area = 1;
			}
			for (j = 0; j < 2; j++) {
				int i;
				for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
					if ((app.btl_chr_area [i] -4) / 3 == area && app.btl_chr_hp [i] > 0) {
						ret = app.btl_chr_area [i] - 4 - 1;
						break;
					}
				}
				if (i != app.btl_chr_max) {
					break;
				}
				if (area == 0) {
					area = 1;
				}
				else if (area == 1) {
					area = 0;
				}
			}
		}
		else if (mode == 2) {
			if (add != 1) {
				area = 1;
				if (app.btl_chr_pos [app.selUse] == 0) {
					area = 2;
				}
				else if(app.btl_chr_pos [app.selUse] == 1) {
					area = 0;
				}
			}
			else {
				area = 0;
				if (app.btl_chr_pos [app.selUse] == 0) {
					area = 1;
				}
				else if(app.btl_chr_pos [app.selUse] == 1) {
					area = 2;
				}
			}
			for (j = 0; j < 3; j++) {
				int i;
				for (i = 0; i < app.btl_ply_max; i++) {
					if (app.btl_chr_pos [i] % 3 == area && app.btl_chr_hp [i] > 0) {
						ret = i;
						break;
					}
				}
				if (i != app.btl_ply_max) {
					break;
				}
				if (add != 1) {
					if (area % 3 == 0) {
						area = 2;
					}
					else if(area % 3 == 1) {
						area = 0;
					}
					else {
						area = 1;
					}
				}
				else {
					if (area % 3 == 0) {
						area = 1;
					}
					else if(area % 3 == 1) {
						area = 2;
					}
					else {
						area = 0;
					}
				}
			}
		}
		else {
			if (add != 1) {
				area = 1;
				if (app.btl_chr_pos [app.selUse] == 0) {
					area = 2;
				}
				else if(app.btl_chr_pos [app.selUse] == 1) {
					area = 0;
				}
			}
			else {
				area = 0;
				if (app.btl_chr_pos [app.selUse] == 0) {
					area = 1;
				}
				else if(app.btl_chr_pos [app.selUse] == 1) {
					area = 2;
				}
			}
			for (j = 0; j < 3; j++) {
				int i;
				for (i = 0; i < app.btl_ply_max; i++) {
					if (app.btl_chr_pos [i] % 3 == area && app.btl_chr_hp [i] > 0) {
						ret = i;
						break;
					}
				}
				if (i != app.btl_ply_max) {
					break;
				}
				if (add != 1) {
					if (area % 3 == 0) {
						area = 2;
					}
					else if(area % 3 == 1) {
						area = 0;
					}
					else {
						area = 1;
					}
				}
				else {
					if (area % 3 == 0) {
						area = 1;
					}
					else if(area % 3 == 1) {
						area = 2;
					}
					else {
						area = 0;
					}
				}
			}
		}
		return ret;
	}

	void snd_req_set(GameLib app, int no, int wait) {
		if (app.btl_auto_flg == true) {
			wait /= 4;
		}
		app.req_sound [0] = (sbyte)no;
		app.req_sound [1] = (sbyte)wait;
	}

	void snd_req_chk(GameLib app) {
		if (app.req_sound [0] != -1) {
			if (app.req_sound [1] <= 0) {
				app.req_sound [1] = 0;
				snd_req_sub(app, app.req_sound [0], 1);
				app.req_sound [0] = -1;
			}
			else {
				app.req_sound [1]--;
			}
		}
		if (app.keep_bgm_wait != 0) {
			app.keep_bgm_wait--;
			if (app.keep_bgm_wait == 0) {
				bgm_req(app, app.keep_bgm_no);
			}
		}
		if (app.voice_req_dat != -1 && app.voice_req_wait == 0) {
			voice_req(app.voice_req_dat);
			app.voice_req_dat = -1;
		}
		else if(app.voice_req_wait > 0) {
			app.voice_req_wait--;
		}
	}

	void btl_chr_ptn_chg_chk(GameLib app) {
		for (int idx = 0; idx < app.btl_ply_max; idx++) {
			if ((app.btl_chr_flg [idx] & int.MinValue) != 0) {
				int no = app.btl_chr_ptn [idx];
				int type = get_wep_type(app, app.scr_hensu [269 + idx], 0);
				if (app.btl_chr_ptn_chg [idx] != (no + 4) && app.btl_chr_ptn_chg [idx] != (no + 6)) {
					app.btl_chr_ptn_chg_req [idx] = 5;
				} else {
					app.btl_chr_ptn_chg [idx] = -1;
					app.btl_chr_ptn_chg_req [idx] = -1;
					app.btl_chr_flg [idx] &= int.MaxValue;
					app.other_flg |= SYS_KEY_BUTTON_OFF;
				}
			}
		}
	}

	int damage_counter_stop(GameLib app, int damage, int mode) {
		if (damage > 999999) {
			damage = 999999;
		}
		if (mode != 1) {
			if (damage <= 0) {
				damage = 1;
			}
		}
		return damage;
	}

	void skill_target_name_draw(GameLib app, int target) {
		int i_x;
		int i_y		= 0 - screen_ofy + 2;
		int tmpX	= 0;
		int tmpY	= 0;
		int tmp		= 0;
		string str;
		string tmp2 = string.Empty;
		int layer	= 1;
		i_x			= 0 - screen_ofx;
		if (app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0) {
			tmp	+= KEY_DIR_14;
		}
		i_y += tmpY;
		
		Color req = this.req_col2;
		setColor(0);
		
		fillRect_half(280, 0 - screen_ofy, 400, KEY_DIR_24, 70);
		fillRectGradationRGB(140, 0 - screen_ofy, 140, KEY_DIR_24, 0, 0, 0, 70, 1);
		fillRectGradationRGB(680, 0 - screen_ofy , 140, KEY_DIR_24, 0, 0, 70, 0, 1);
		this.req_col2 = req;

		i_x = 480;
		__setColor(app, 0xFFFFFF);
		if (japan == true) {
			str = "味方";
		}
		else {
			str = "Ally ";
		}
		if (app.btl_pha == 7) {
			if (japan == true) {
				str = "敵";
			}
			else {
				str = "Enemy ";
			}
		}
		if (app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max) {
			target = 0;
			if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl [0], 1) != 0) {
				target = KEY_DIR_SC_UP;
			}
			else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl [0], 0) != 0) {
				target = 7;
			}
			else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl [0], 2) != 0) {
				target = 10;
			}
		}
		if (target == 0 || target == 5 || target == 1) {
			if (app.btl_pha == 6) {
				str = String.Format("{0}{1}", tmp2, get_chr_name(app, app.scr_hensu[269 + app.selUse]));
				drawString_sub(app, str, i_x + tmpX, i_y + tmp, layer);
			} else {
				str = tmp2;
				str += emy_name_get(app, app.selUse + app.btl_ply_max);
				drawString_sub(app, str, i_x + tmpX, i_y + tmp, layer);
			}
		}
		else if (target == KEY_DIR_SC_UP || target == KEY_DIR_SC_DN) {
			if (japan == true) {
				str += "全体";
			}
			else {
				str += "All ";
			}
			drawString_sub(app, str, i_x + tmpX, i_y + tmp, layer);
		}
		else if (target == 14 || target == KEY_DIR_1) {
			if (japan == true) {
				str = String.Format("{0}敵味方全体", tmp2);
			}
			else {
				str = String.Format("{0} All enemies and allies", tmp2);
			}
			drawString_sub(app, str, i_x + tmpX, i_y + tmp, layer);
		}
		else if (target == 4 || target == 6) {
			if (japan == true) {
				str += "前列";
			}
			else {
				str += "Vanguard";
			}
			drawString_sub(app, str, i_x + tmpX, i_y + tmp, layer);
		}
		else if (target == 10 || target == 11) {
			if (japan == true) {
				str += "横列";
			}
			else {
				str += "Row";
			}
			drawString_sub(app, str, i_x + tmpX, i_y + tmp, layer);
		}
		else if (target == 7 || target == 8) {
			if (japan == true) {
				str += "縦列";
			}
			else {
				str += "Column";
			}
			drawString_sub(app, str, i_x + tmpX, i_y + tmp, layer);
		}
	}

	int damage_bunkai_set(GameLib app, int idx, int dam) {
		int data;
		int ret = 0;
		if (dam < 0) {
			dam *= -1;
		}
		while (dam != 0) {
			data = dam % 10;
			dam /= 10;
			app.btl_dam_moji [idx] [ret] [0] = (sbyte)data;
			app.btl_dam_moji [idx] [ret] [1] = 0;
			app.btl_dam_moji [idx] [ret] [2] = (sbyte)(ret - 1);
			if (ret == 0) {
				app.btl_dam_moji [idx] [ret] [1] = 1;
				app.btl_dam_moji [idx] [ret] [2] = 0;
			}
			ret++;
		}
		return ret;
	}

	void draw_btl_kazu_img(GameLib app, int data, int zketa, int psX, int psY, int col, int img_no, int ofs_size) {
		int i;
		psX += (num_size_tbl2 [img_no, 1] * (kazu_keta_get(app, data) - 1) >> 1) - (num_size_tbl2 [img_no, 1] >> 1) - ofs_size * num_size_tbl2 [img_no, 1] / 2 + ofs_size * num_size_tbl2 [img_no, 1] / 2 * (kazu_keta_get(app, data) - 1);
		do {
			i = data % 10;
			data /= 10;
			draw_ptn_sub_rgb(app, 0 + i, psX, psY, num_size_tbl2 [img_no, 0] + ofs_size, num_size_tbl2 [img_no, 0] + ofs_size, 0, ptn_col_tbl [col]);
			psX -= num_size_tbl2 [img_no, 1] + ofs_size * num_size_tbl2 [img_no, 1];
			if (zketa != 0) {
				zketa--;
			}
		}
		while (data != 0 || zketa != 0);
	}

	int kazu_keta_get(GameLib app, int num) {
		int ret = 0;
		if (num < 0) {
			num *= -1;
		}
		while (num != 0) {
			num /= 10;
			ret++;
		}
		return ret;
	}

	int kazu_keta_getL(GameLib app, long num) {

		int ret = 0;
		if (num < 0) {
			num *= -1;
		}
		while (num != 0) {
			num /= 10;
			ret++;
		}
		return ret;
	}

	void btl_kazu_ani_draw(GameLib app, int idx, int psX, int psY, int keta, int col, int img_no) {
		int k = 0;
		int dotV = 0;
		int v = 1;
		psX += (KEY_DIR_18 * (keta - 1) >> 1);
		do {
			if (app.btl_dam_moji [idx] [k] [1] == 0) {
				draw_ptn_sub_rgb(app, 0 + app.btl_dam_moji [idx] [k] [0], psX - KEY_DIR_2, psY - dam_move2 [app.btl_dam_moji [idx] [k] [1]]
								 + dotV, num_size_tbl2 [img_no, 0], num_size_tbl2 [img_no, 0], 0, ptn_col_tbl [col]);
				dotV += v;
				v += v;
			}
			else {
				draw_ptn_sub_rgb(app, 0 + app.btl_dam_moji [idx] [k] [0], psX - KEY_DIR_2, psY - dam_move2 [app.btl_dam_moji [idx] [k] [1]],
								 num_size_tbl2 [img_no, 0], num_size_tbl2 [img_no, 0], 0, ptn_col_tbl [col]);
			}
			if(app.btl_dam_moji [idx] [k] [1] < 14 && app.btl_dam_moji [idx] [k] [1] != -1 && app.btl_dam_moji [idx] [k] [2] <= 0) {
				app.btl_dam_moji [idx] [k] [1]++;
			}
			if (app.btl_dam_moji [idx] [k] [2] > 0) {
				app.btl_dam_moji [idx] [k] [2]--;
			}
			psX -= KEY_DIR_18;
			if (keta != 0) {
				keta--;
			}
			k++;
			if (k == 6) {
				break;
			}
		}
		while (keta != 0);
	}

	void monster_data_copy(GameLib app, int idx, int tag, int mode) {
		int i;
		if (mode == 0) {
			for (i = 0; i < KEY_DIR_8; i++) {
				app.monster_dat_tbl [idx] [i] = app.monster_dat_tbl [tag] [i];
			}
		}
		else {
			for (i = 0; i < KEY_DIR_8; i++) {
				app.monster_dat_tbl [idx] [i] = app.monster_dat_tbl_uni [i];
			}
		}
	}

	int area_chr_idx_get(GameLib app, int area) {
		int ret = -1;
		int i;
		if (area < 4) {
			for (i = 0; i < app.btl_ply_max; i++) {
				if (area == app.btl_chr_area [i]) {
					ret = i;
					break;
				}
			}
		}
		else if (area >= 4) {
			ret = app.area_emy_idx_tbl [area - 4];
		}
		return ret;
	}

	int area_emy_idx_get(GameLib app, int area) {
		if (area >= 4 && area < 10) {
			return app.area_emy_idx_tbl [area - 4];
		}
		if (area < 4 && area < app.btl_ply_max) {
			return area;
		}
		return app.btl_ply_max;
	}

	int area_chr_chk(GameLib app, int area, int mode) {
		int ret = 0;
		if (area >= 4) {
			if (app.area_emy_idx_tbl [area - 4] != -1) {
				ret = 1;
			}
			return ret;
		}
		else {
			return 1;
		}
	}

	int btl_nor_atk_efe_set(GameLib app, int use_idx, int tag_idx, int wait_ofs) {
		int ret = -1;
		int waitV	= 10 + wait_ofs;
		int waitV2	= 10;


		efe_pos_set(app, tag_idx -1, 0);
		if (use_idx < app.btl_ply_max) {
			ret = effect_request(get_btl_atk_efe_no(app, use_idx), app.efe_pos [0], app.efe_pos [1], app.efe_pos [2], tag_idx, app.atk_btl_wait + waitV, btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
		}
		else {
			now_act_ply_obj_idx = (byte)(8 + use_idx - app.btl_ply_max);
			now_act_ply_obj = GSYS.cobj_data_obj [8 + use_idx - app.btl_ply_max];
			ret = effect_request(btl_mon_atk_efe_dat [app.btl_chr_img_no [use_idx] * 2 + 0], app.efe_pos [0], app.efe_pos [1], app.efe_pos [2], tag_idx, waitV2 + btl_mon_atk_efe_dat [app.btl_chr_img_no [use_idx] * 2 + 1], btl_efe_size_get(app, tag_idx-1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx-1));
		}
		return ret;
	}

	int get_btl_atk_efe_no(GameLib app, int ply) {
		int ret = 4;
		if (ply < app.btl_ply_max) {
			int item_no = get_chr_wep_item_no(app, app.scr_hensu [269 + ply], app.use_wep_idx);
			if (item_no == -1) {
				ret = 4;
			}
			else {
				ret = buki_effect_no_tbl [item_dat_tbl [item_no] [1]];
			}
		}
		return ret;
	}
	
	void revival_set(GameLib app, int idx, int dat) {
		if (dat > 0) {
			app.btl_chr_hp [idx] = app.btl_chr_hp_max [idx] * dat / 100;
		}
		else {
			app.btl_chr_hp [idx] = 12000;
			if (app.btl_chr_hp [idx] > app.btl_chr_hp_max [idx]) {
				app.btl_chr_hp [idx] = app.btl_chr_hp_max [idx];
			}
		}
		app.btl_chr_hp_write [idx] = app.btl_chr_hp [idx];
		app.btl_chr_flg [idx] &= 33554432;
		app.btl_chr_flg2 [idx] &= 490734592;
		app.btl_chr_flg3 [idx] &= 65684;
		
		
		app.btl_chr_stat [idx] = 0;
		app.btl_act_que_time_cnt [idx] = app.btl_act_stn_time * KEY_DIR_6;
		app.btl_chr_death--;
		app.btl_act_que_tbl [app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
		if (idx < app.btl_ply_max) {
			//キャラを表向きにして
			if (app.btl_chr_vector [idx] != 0) {
				app.btl_chr_vector [idx] = 0;
				M_postRotate2(0 + app.scr_hensu [269 + idx], 0, 180, 0);
			}
			int j = app.scr_hensu [269 + idx];
			sint_set2(app, app.scr_hensu, 394 + j, 1115 + j, app.btl_chr_hp [idx]);
			
			btl_animation_req(j, 7, 0.05f, 1);
			
			btl_animation_req(j, motion_chg_chk(app, idx, 0), 0, 0);
			
			obj_ani_end_set(app, 9, 0 + j, 5);
			
			app.btl_ply_death--;
		}
		else {
			//敵を表向きにして
			if (app.btl_chr_vector [idx] != 0) {
				app.btl_chr_vector [idx] = 0;
				M_postRotate2(8 + idx - app.btl_ply_max, 0, 180, 0);
			}
			
			app.btl_mst_max++;
			app.btl_chr_death_turn [idx - app.btl_ply_max] = 0;
			app.btl_mst_zoku [idx - app.btl_ply_max] = (sbyte)(app.monster_dat_tbl [idx - app.btl_ply_max] [KEY_DIR_SC_DN]);
			if (app.btl_chr_pos [idx] == 0) {
				app.forward_cnt++;
			}
			else {
				app.back_cnt++;
			}
		}
		act_tbl_copy(app);
		app.btl_act_que_tbl_back [app.btl_chr_max - app.btl_chr_death - 1]	= (short)idx;
		jskill_chk(app, idx);
	}

	/// <summary>
	/// Takes idx out of the fight; revival_set undoes it. HP goes to 0, idx leaves the action
	/// queue and counts in btl_chr_death, and flags and statuses keep only the bits revival_set
	/// keeps. A party member also counts in btl_ply_death, its stored HP becomes 0 and it takes
	/// motion 9, the down pose revival_set stops. An enemy leaves btl_mst_max and its row count,
	/// its death turns restart from 0, and it gets flag KEY_DIR_18, which btl_char_disp draws as
	/// dying until btldeathTime runs out; an eaten one (hoshoku_flg) vanishes at once instead.
	/// Mode 1, used when the short-cut start kills every enemy, sets no motion and no death time.
	/// </summary>
	void btl_death_set(GameLib app, int idx, int mode) {
		app.btl_chr_hp [idx] = 0;
		app.btl_chr_hp_write [idx] = 0;
		btl_que_chr_del(app, idx);
		app.btl_chr_death++;
		app.btl_chr_flg [idx] &= 33554432;
		app.btl_chr_flg2 [idx] &= 490734592;
		app.btl_chr_flg3 [idx] &= 65684;
		app.btl_chr_stat [idx] = 0;
		if (idx < app.btl_ply_max) {
			int j = app.scr_hensu [269 + idx];
			sint_set2(app, app.scr_hensu, 394 + j, 1115 + j, 0);
			if (mode == 0) {
				btl_animation_req(j, 9, 0.05f, 1);
			}
			app.btl_ply_death++;
		}
		else {
			btl_emy_reward_set(app, idx - app.btl_ply_max);
			app.btl_mst_max--;
			app.btl_chr_death_turn [idx - app.btl_ply_max] = 0;
			if (app.btl_chr_pos [idx] == 0) {
				app.forward_cnt--;
			}
			else {
				app.back_cnt--;
			}
			if (app.hoshoku_flg) {
				app.btl_chr_alpha [idx] = 0;
				g3d_col_set_chr(app, idx, app.btl_chr_col [idx, 0], app.btl_chr_col [idx, 1], app.btl_chr_col [idx, 2], 0, 0);
			}
			else {
				app.btl_chr_flg [idx] |= KEY_DIR_18;
				if (mode == 0) {
					app.btldeathTime = app.btldeathTime2 = KEY_DIR_16;
				}
			}
		}
	}

	/// <summary>
	/// What beaten enemy e leaves for the result screen, as the monster book shows it: its
	/// experience (column 14) and gold (15), ten times with bit 11 of column 21, half as much again on
	/// hard and twice on hell, raised by the percentages its burst hits added; and at most one item,
	/// its super rare (18), rare (17) or normal (16) drop, tried in that order at 1, 5 and 30 percent
	/// plus those raises (the rare ones also by rare_percentage_up), one super rare a battle.
	/// </summary>
	void btl_emy_reward_set(GameLib app, int e) {
		int i;
		int exp = app.monster_dat_tbl [e] [14];
		int gold = app.monster_dat_tbl [e] [15];
		int[] rate = {
			1 + app.emy_fever_gr_item_get [e] + app.rare_percentage_up,
			5 + app.emy_fever_r_item_get [e] + app.rare_percentage_up,
			30 + app.emy_fever_item_get [e] };

		if ((app.monster_dat_tbl [e] [21] & (1 << 11)) != 0) {
			exp *= 10;
			gold *= 10;
		}
		if (app.scr_flg [140] == 2) {
			exp = exp * 150 / 100;
			gold = gold * 150 / 100;
		}
		else if (app.scr_flg [140] == 3) {
			exp += exp;
			gold += gold;
		}
		app.btl_get_exp += exp * (100 + app.emy_fever_exp_up [e]) / 100;
		app.btl_get_gold += gold * (100 + app.emy_fever_gold_up [e]) / 100;
		for (i = 0; i < 3; i++) {
			if (app.monster_dat_tbl [e] [18 - i] != -1 && (i != 0 || !app.gr_item_drop_flg) && srnd(app) % 100 < rate [i]) {
				if (i == 0) {
					app.gr_item_drop_flg = true;
				}
				// getItemRareLv is the drop's rarity (0 normal to 2 super rare) btl_wep_get takes.
				app.getItem [app.get_item_cnt] = (short)app.monster_dat_tbl [e] [18 - i];
				app.getItemEmyLv [app.get_item_cnt] = app.btl_emy_lv [e];
				app.getItemRareLv [app.get_item_cnt] = (short)(2 - i);
				app.get_item_cnt++;
				break;
			}
		}
	}

	int skill_use_chk(GameLib app, int chr, int skill_no, int sp, int mode) {
		int ret = 0;
		if (app.btl_skl_use_select != -1 && app.btl_skl_use_select != (short)skill_no) {
			return 1;
		}
		if (skill_no == 9999) {
			return 1;
		}
		if (ret == 0) {
			if (mode == 1) {
				int npos = btl_narabi_idx_get(app, chr);
				int psp = ace_shouhi_sp_get(app, npos, skill_data_tbl [skill_no] [0], skill_no);
				if (sp < psp) {
					ret = 1;
				}
				if (skill_data_tbl [skill_no] [11] == -6 && living_chr_get(app, 0) <= 1) {
					ret = 1;
				}
			}
			else {
				if (skill_data_tbl [skill_no] [2] != 10 && skill_data_tbl [skill_no] [2] != KEY_DIR_SC_UP && skill_data_tbl [skill_no] [8] != 68 && skill_data_tbl [skill_no] [9] != 68 && skill_data_tbl [skill_no] [8] != 250 && skill_data_tbl [skill_no] [9] != 250) {
					ret = 1;
				}
				else if (sp < ace_shouhi_sp_get(app, btl_narabi_idx_get(app, chr), skill_data_tbl [skill_no] [0], skill_no)) {
					ret = 2;
				}
				if (ret != 1 && chr_zoku_chk(app, chr, skill_no) == 0) {
					ret = 3;
				}
			}
		}
		return ret;
	}
}
