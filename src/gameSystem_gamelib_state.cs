/*
 * Holds the running state of the nested GameLib class as public fields, which the other parts of
 * the partial class read and write directly with no accessors in between. Scalars carry flags,
 * counters, cursor positions and saved copies, while arrays are fixed-size tables. Tables of equal
 * length are indexed in lockstep, so one index selects the matching entry in each. Every field is
 * defaulted or allocated when a GameLib is constructed, and sys_save_first is the only code here
 * that runs. Jagged tables allocate only their outer slots, so each row must be assigned before it
 * is indexed.
 */
using UnityEngine;

public partial class gameSystem{
	public partial class GameLib{
		/// <summary>
		/// Apart from bosWarItemGetNum, the scalar fields from here through zukan_jump_flg have no
		/// initializer. A new instance therefore holds false in every bool, 0 in every number, '\0'
		/// in the char, null in every string and Unity reference, and all-zero components in the
		/// Vector3 and Quaternion fields.
		/// </summary>
		public Vector3 _up;
		public bool act_chr_flg;
		public short act_chr_idx;
		/// <summary>
		/// add_scr_x and add_scr_y each have a _work field of the same short type, so a value
		/// copies between a field and its _work partner with no cast and no loss.
		/// </summary>
		public short add_scr_x;
		public short add_scr_x_work;
		public short add_scr_y;
		public short add_scr_y_work;
		/// <summary>
		/// air_ship_addy and air_ship_ofy are int, while air_ship_obj_x and air_ship_obj_y are
		/// short. Moving an int into one of the short fields needs an explicit cast, and in the
		/// default unchecked context that cast keeps only the low 16 bits, so 40000 becomes -25536.
		/// </summary>
		public int air_ship_addy;
		public short air_ship_obj_x;
		public short air_ship_obj_y;
		public int air_ship_ofy;
		/// <summary>
		/// all_damage_point is int, so it holds totals up to 2,147,483,647. Unchecked addition past
		/// that limit wraps to a negative number rather than throwing.
		/// </summary>
		public int all_damage_point;
		public int ambient_light_chg_tim;
		public int area_check;
		public bool atk_auto_flg;
		public short atk_btl_wait;
		public bool atk_critical_flg;
		public int atk_dam_late;
		public bool atk_hit_draw_flg;
		public bool atk_hit_draw_flg2;
		public bool atk_hit_draw_flg_chk;
		public bool atk_hit_draw_flg_chk2;
		public bool atk_rot_req_flg;
		public bool atk_spd_up_flg;
		public bool atk_tuigeki_flg;
		public int atrCnt_blk_hit;
		public int atrCnt_hedge_hit;
		public int atrCnt_L_hit;
		public short atrWlkStiStart;
		public bool attack_hit_flg;
		public short Attack_Target;
		public bool aura_chk_flg;
		public bool auto_lock_flg;
		public bool auto_moji_non_kasoku_flg;
		/// <summary>
		/// b_menu_act_time and b_menu_act_time_now are both int, so comparing or subtracting them
		/// needs no cast.
		/// </summary>
		public int b_menu_act_time;
		public int b_menu_act_time_now;
		public int back_cnt;
		public bool back_draw;
		public short battle_efe_idx;
		public bool battle_end_flg;
		public bool battle_flg;
		public bool battle_kyousei_end_flg;
		public int bcombo_atk_idx;
		public int bcombo_keizoku_rnd;
		/// <summary>
		/// bcombo_num_idx and bcombo_num_max are sbyte, so both stay within -128..127. A comparison
		/// between them is carried out in int, and only a result stored back needs a cast.
		/// </summary>
		public sbyte bcombo_num_idx;
		public sbyte bcombo_num_max;
		public bool bcombo_ply_flg;
		public int bcombo_wep_idx;
		public short bh_item_list_max;
		public bool big_emy_flg;
		public bool big_emy_flg2;
		/// <summary>
		/// Several bk_ fields have a partner of the same type without the prefix in this class,
		/// such as bk_gamPha and gamPha, bk_selNum and selNum, bk_sftKeyChg and sftKeyChg, and
		/// bk_scr_msg_user_x and scr_msg_user_x. A value copies across in either direction without
		/// a cast. bk_bgm and bk_bgm2 are int, while keep_bgm_no is sbyte.
		/// </summary>
		public int bk_bgm;
		public int bk_bgm2;
		public int bk_gamPha;
		public short bk_HenMsgGamNum;
		public float bk_layer_zoom;
		public int bk_scr_msg_up_flg;
		public int bk_scr_msg_user_x;
		public int bk_scr_msg_user_y;
		public int bk_selLoopMode;
		public int bk_selMax;
		public int bk_selNum;
		public int bk_selVec;
		public int bk_selXlen;
		public int bk_sftKeyChg;
		public int bk_sftKeyChg2;
		public int bk_talk_id;
		public int bom_act_pha;
		public int bomb_chr_idx;
		public int boots_time;
		public bool boss_cam_flg;
		public int boss_job_type;
		public float boss_ring_roll_num;
		public float boss_ring_roll_num2;
		/// <summary>
		/// This is the only scalar here with a starting value. A fresh instance holds -1, so before
		/// any code writes it a test such as &gt;= 0 is false and a test such as != 0 is true.
		/// </summary>
		public short bosWarItemGetNum = -1;
		/// <summary>
		/// bosWarItemGetTim and bosWarItemGetTimMax are both short. Arithmetic between them is
		/// computed in int and needs a cast only when the result is stored back into a short.
		/// </summary>
		public short bosWarItemGetTim;
		public short bosWarItemGetTimMax;
		public bool brave_skill_flg;
		public int break_atk_set_num;
		public int brk_idx_max;
		public int brk_idx_sta;
		public int brkChrIdx;
		public int btl_acm_mov_wait;
		public short btl_act_chr_idx;
		public short btl_act_ring_ico;
		public short btl_act_stn_time;
		public bool btl_all_esc_flg;
		public int btl_all_trun;
		public bool btl_auto_flg;
		public bool btl_auto_flg_chg_chk_flg;
		public bool btl_auto_flg_keep;
		public int btl_chart_draw_cnt;
		public int btl_chr_death;
		/// <summary>
		/// btl_chr_lv_ave is sbyte, like each entry of btl_chr_lv. Adding sbyte values promotes
		/// them to int, so a sum of twelve levels such as 12 × 99 = 1188 does not wrap while it is
		/// computed. Only the value stored back here must fit -128..127.
		/// </summary>
		public sbyte btl_chr_lv_ave;
		public int btl_chr_max;
		public int btl_chr_no_death;
		public int btl_chr_one_death;
		public bool btl_code_msg_draw_flg;
		public int btl_com_dat;
		public int btl_com_pha;
		public int btl_com_roll_idx;
		public int btl_com_roll_time;
		public short btl_counter_use_idx;
		public int btl_damage_max;
		public int btl_damage_point;
		public bool btl_efe_cam_roll_flg;
		public int btl_effect;
		public int btl_emy_efe_idx;
		public int btl_emy_max;
		/// <summary>
		/// btl_emy_max_lv is sbyte, while btl_emy_lv holds short levels. Taking a level from
		/// btl_emy_lv into this field needs a cast, and a level above 127 wraps: (sbyte)150 gives
		/// -106.
		/// </summary>
		public sbyte btl_emy_max_lv;
		public int btl_emy_sum_damage;
		public int btl_end_chr;
		public bool btl_end_flg;
		public bool btl_esc_flg;
		public short btl_eve_target;
		public bool btl_exp_up_flg;
		public int btl_gcam_type;
		public int btl_get_exp;
		public int btl_get_exp_bonus;
		public int btl_get_gold;
		public int btl_get_gold_bonus;
		public int btl_get_kp;
		public short btl_get_skill_point;
		public short btl_get_skill_point_bonus;
		public bool btl_gold_up_flg;
		public int btl_high_total_dam2;
		public bool btl_in_boss_voi_flg;
		public short btl_in_voi_idx;
		public bool btl_in_voi_req_flg;
		public int btl_item_use_cnt;
		public short btl_jinkei_type;
		public sbyte btl_jump;
		public sbyte btl_keep_aura;
		public int btl_keep_bp;
		public int btl_keep_sp;
		public short btl_last_flg;
		public bool btl_menu_flg;
		public bool btl_menu_move_set_flg;
		public int btl_menu_move_set_time;
		public int btl_menu_move_time;
		public int btl_menu_sel_chr;
		public int btl_moji_flg;
		/// <summary>
		/// btl_msg_log_str and btl_msg_log_str2 start null, as do get_cmd, keep_scr_name and
		/// msg_cmd_str. Concatenating with + treats null as empty, but reading Length or calling a
		/// method on one of them before the first write throws NullReferenceException.
		/// </summary>
		public string btl_msg_log_str;
		public string btl_msg_log_str2;
		public int btl_msg_log_time;
		public int btl_msg_log_time2;
		public int btl_mst_max;
		public int btl_over_kill_max;
		public int btl_pause_flg;
		public int btl_pha;
		public int btl_pha_wait;
		public int btl_ply_death;
		public short btl_ply_max;
		public bool btl_ranaway_flg;
		public bool btl_result_flg;
		public int btl_retry_flg;
		public int btl_scr_mode;
		public short btl_short_cut_num;
		public int btl_shouhi_agp_num;
		public int btl_shouhi_ep;
		public int btl_shouhi_hp;
		public int btl_skill_idx_bak;
		public short btl_skl_exe_sel;
		public bool btl_skl_msg_flg;
		public short btl_skl_use_select;
		public bool btl_sp_up_flg;
		public bool btl_start_mov;
		public int btl_start_mov_time;
		public int btl_start_mov_wait;
		public int btl_toki_end_ok;
		public int btl_toppa_klv;
		public int btl_total_dam;
		public int btl_total_dam2;
		public int btl_turn_cnt;
		public short btl_tut_flg;
		public sbyte btl_voi_boss_idx;
		public int btl_warp_flg;
		/// <summary>
		/// btlaniTime, btlemyTime and startbtlaniTime are sbyte, while btlaniTime2, btldeathTime
		/// and btldeathTime2 are int. A count kept in one of the sbyte fields wraps once it passes
		/// 127.
		/// </summary>
		public sbyte btlaniTime;
		public int btlaniTime2;
		public int btldeathTime;
		public int btldeathTime2;
		public sbyte btlemyTime;
		public int bunkai_atk_num;
		public int bunkai_op_num;
		public int bup_active_num;
		public short bup_active_pos;
		public int bup_all_clr_flg;
		public bool bup_not_clr;
		public bool cam_fuyuu_flg;
		public int can_idx;
		/// <summary>
		/// chg_key_flg and chg_key_flgw are long, giving 64 bits for masks. A mask for bit 32 or
		/// higher has to be built from a long operand, such as 1L &lt;&lt; 40.
		/// </summary>
		public long chg_key_flg;
		public long chg_key_flgw;
		public int chgWlkCnt;
		public int chkChrHit;
		public int chr_disp_off_x;
		public int chr_disp_off_y;
		public int chr_eve_fal_siz;
		public int chr_eve_num;
		public int chr_eve_num_sub;
		public short chr_eve_pos_x;
		public short chr_eve_pos_y;
		public bool chr_hanten_reset_flg;
		public sbyte chr_ind_muki;
		public int chr_ind_spd;
		public int chr_make_pos_typ;
		public sbyte chr_mov_cod;
		public short chr_mov_dis;
		public int chr_mov_flg;
		public int chr_mov_idx;
		public sbyte chr_mov_num;
		public int chr_mov_ply;
		public sbyte chr_mov_spd;
		public short chr_mov_x;
		public short chr_mov_y;
		public bool chr_move_flg;
		public bool chrMakChk;
		public int clr_save_flg;
		public int clrDrw;
		public sbyte cock_draw_alpha;
		public int cock_half_wait;
		public int command_ini_wait_time;
		public int con_mst_flg;
		public int continue_flg;
		public int cptDrw;
		public int credit_idx;
		public int credit_img_idx;
		public int credit_img_idx2;
		public int credit_timer;
		public int cur_center_flg;
		public int cur_col;
		public short cur_msg_len;
		public int curTim;
		public int curTim2;
		public int custom_add_exp;
		public short custom_add_lv;
		public int custom_base_exp;
		public short custom_base_lv;
		public int custom_idx_max;
		public int custom_sub_exp;
		public bool cut_cen_data_flg;
		public bool d_dnt_chk;
		/// <summary>
		/// d_light and light_obj start null. Reading a member such as d_light.color before a Light
		/// is assigned throws NullReferenceException.
		/// </summary>
		public Light d_light;
		public sbyte dam_ani_time;
		public int dam_draw_num;
		public short dam_draw_position;
		public bool dam_limit_flg;
		public int dam_ref_cnt;
		public bool dam_ref_flg;
		public int dam_req_idx;
		public short dam_req_idx_max;
		public int dam_req_num;
		public short damage_wait;
		public int data_FlgHalfDrawAlphaAdd;
		public int data_FlgHalfDrawAlphaObj;
		public int data_FlgHalfDrawAlphaWait;
		public int data_FlgHalfDrawAlphaWork;
		public int datIni;
		public int datLodFlg;
		public bool dcounter_chk_flg;
		public bool dcounter_end_flg;
		public bool death_set_flg;
		public int death_voi_wait;
		public int debBtlFlg;
		public int debComIdx;
		public int debExpFlg;
		public int debGldNum;
		public int debSklExpFlg;
		public int def_chr_obj_num;
		public sbyte delFlg;
		public int dia_sub_str_col_num;
		public int dialog_disp_flg;
		public int dialogFlg;
		public int diaTim;
		public int dice_set_num;
		public int dmg_yuka_chk;
		public bool drain_cam_set_flg;
		public bool dram_draw_flg;
		public int draw_chr_line;
		public int draw_chr_zoom;
		public int draw_chr_zoom_idx;
		public int draw_chr_zoom_idx_sub;
		public bool draw_dam_num_chk;
		public int draw_fall_line;
		public int draw_gage_flg;
		public short draw_gage_len;
		public bool draw_name_flg;
		public int draw_req_alpha;
		public int draw_stat_str_chg_tim;
		public int draw_tex_scale;
		public bool drop_item_draw_flg;
		public int drop_item_msg_idx;
		public int eat_keep_max;
		public int efe_chk_cnt;
		public int efe_draw_flg;
		public int efe_draw_key_wait;
		public int efe_draw_next_bg;
		public int efe_draw_spd;
		public int efe_draw_st_time;
		public int efe_draw_time;
		public short efe_end_next_pha;
		public bool efe_req_wait_chk;
		public short efe_tame_lock;
		public int efe_wait_pha;
		public sbyte efe_wait_worp_muki;
		public short efe_wait_worp_x;
		public short efe_wait_worp_y;
		public bool effect_set_flg;
		public bool emy_attack_flg;
		public short emy_draw_add_cnt;
		public int emy_draw_stat_str_chg_tim;
		public bool emy_heni_flg;
		public int emy_iwa_num;
		public int emy_takara_num;
		public bool emy_taru_iwa_flg;
		public int enco_chk_flg;
		public int encount_off_mode;
		public int encounter_init_flg;
		/// <summary>
		/// end_idx is byte, as are kakin_gatya_flg and now_loading_type, so its range is 0..255. In
		/// the unchecked default, end_idx-- on 0 wraps to 255 instead of going negative.
		/// </summary>
		public byte end_idx;
		public int endFlg;
		public int errNum;
		public bool esc_win_flg;
		public bool esto_ret_kyoten_flg;
		public bool ev_atk_flg;
		public short eve_chr_num;
		public int eveChrCnt;
		public bool fa_tuika_dam_flg;
		public short fade_cnt;
		public int fast_emy_num;
		public int first_suberi_flg;
		public bool flash_req_flg;
		public sbyte fldNum;
		public int flo_idx_max;
		public int flo_ply_sub_flg;
		public int flo_start_idx;
		public int fontHeight;
		public int fonty;
		public int forward_cnt;
		public bool fuiuchi_flg;
		public int gage_disp_flg;
		public int game_end_flg;
		public int game_load_flg;
		public int game_think_cnt;
		public bool gamIniFlg;
		public bool gamIniFlg2;
		public int gamMod;
		public int gamModNext;
		public int gamPha;
		public short gatya_rare;
		public int gatya_rare_cnt;
		public int gatya_renzoku_flg;
		public short gatya_renzoku_idx;
		public float gcam_angle;
		public float gcam_angle_add;
		public int gchr_main_sub_flg;
		public int gchr_talk_id;
		public int gchr_up_disp_cnt;
		public int genCnt;
		public sbyte genFlg;
		public int get_bskill_num;
		public string get_cmd;
		public int get_dat;
		public int get_exp_late;
		public int get_exp_late2;
		public int get_gold_late;
		public int get_gold_late2;
		public int get_item_cnt;
		public int get_item_wait;
		public int get_lidx;
		public int get_res_mode;
		public int get_res_mode_idx;
		public int get_w;
		public int get_w2;
		public int gpst_disp_flg;
		public bool gr_item_drop_flg;
		public int hako_nose_cnt;
		public bool half_dam_hit_flg;
		public short have_item_list_max;
		public int heal_auto_pha;
		public sbyte help_idx;
		public int help_idx_ana_spd;
		public int help_idx_ana_y;
		public short help_idx_sta;
		public short help_idx_sta_bk;
		public sbyte help_sub_idx;
		public bool hinshi_hit_flg;
		public short hitX;
		public short hitY;
		public bool hoshoku_flg;
		public int huti_col;
		public bool ijyou_fuyo_flg;
		public bool inferno_flg;
		public int inhala_dis;
		public int iniMesFlg;
		public int init_flg;
		public short input_chr_no;
		public int item_chg_flg;
		public int item_chk_cnt;
		public int item_clr_cnt;
		public int item_clr_flg;
		public int item_col_idx;
		public int item_col_idx2;
		public int item_csr_mode;
		public int item_dust_flg;
		public int item_set_cnt;
		public int item_set_flg;
		public int item_show_mode;
		/// <summary>
		/// item_use_mode is uint, as are not_flip_cnt, shop_sel_wait and use_item_wait_cnt, so none
		/// of them can hold a negative value. Decrementing 0 wraps to 4,294,967,295, which means a
		/// count decremented once too often reads as a huge positive number and still passes a &gt;
		/// 0 test.
		/// </summary>
		public uint item_use_mode;
		public int itemIdx;
		public int itemIdxKeep;
		public int itemIdxSta;
		public int itemIdxStaBk;
		public int jidou_muki;
		/// <summary>
		/// The joy fields are long, so they hold 64-bit masks, except joyCnt_cnt, which is int.
		/// Shifting an int literal does not widen it: C# masks an int shift count to five bits, so
		/// 1 &lt;&lt; 40 yields 256, the same as 1 &lt;&lt; 8, whereas 1L &lt;&lt; 40 sets bit 40.
		/// </summary>
		public long joy;
		public long joy_chk;
		public long joy_mem;
		public long joy_memo;
		public long joy_wait;
		public long joyAdd;
		public long joyAddOld;
		public long joyAddTrg;
		public long joyCnt;
		public int joyCnt_cnt;
		public long joyCntPad;
		public long joyCntPadCnt;
		public long joyKeyOld;
		public long joyNowTrg;
		public long joyOffTrg;
		public long joyOld;
		public long joyPad;
		public long joySripKey;
		public long joyTrg;
		public bool jskl_set_flg;
		public bool jyogai_flg;
		public bool jyoutai_ijyou_kaihi;
		public short k_skl_idx;
		public bool kaiwa_flg;
		public int kaiwa_sel_flg;
		public int kaiwa_time;
		public sbyte kaiwa_time_add;
		public int kajiya_flg;
		public byte kakin_gatya_flg;
		public short kakin_jump_flg;
		public int kakin_save_flg;
		public int kakin_shop_flg;
		public int kakoi_cnt;
		public bool kakure_end_flg;
		public bool kakuri_chk_flg;
		public int kakuri_chr_idx;
		public sbyte keep_act_chr_idx;
		public sbyte keep_atk_wait;
		public sbyte keep_bgm_no;
		public int keep_bgm_wait;
		public short keep_btl_field;
		public int keep_data_chk_start;
		public int keep_get_sp;
		public int keep_kakin_point;
		public string keep_scr_name;
		public sbyte keep_snd_wait;
		public short keep_Target;
		public sbyte keep_tuigeki_idx;
		public int keep_use_item_chr;
		public int keep_use_item_no;
		public int kepp_btl_pha;
		public int key_pad_chg_draw;
		public int key_stat;
		public int key_zero_cnt_time;
		public int kibako_idx;
		public bool kibako_open_flg;
		public bool kibako_set_flg;
		public int kotei_flo_cnt;
		/// <summary>
		/// kp_cam and kp_ye_cam start at (0,0,0), which is an ordinary position. kp_qua also starts
		/// zeroed, but unlike those a zero quaternion is not a unit rotation.
		/// </summary>
		public Vector3 kp_cam;
		public Quaternion kp_qua;
		/// <summary>
		/// kp_tag_lock_idx has the same sbyte type as the entries of tag_lock_idx, so an entry
		/// copies into it and back without a cast.
		/// </summary>
		public sbyte kp_tag_lock_idx;
		public Vector3 kp_ye_cam;
		public int last_cur_col;
		public int last_sepa_cnt;
		/// <summary>
		/// Declared as UnityEngine.Object, the base type of Unity assets and components, so it can
		/// hold any of them. Reaching members of the concrete type needs a cast, and a test such as
		/// "as GameObject" yields null when the held object is of another type.
		/// </summary>
		public UnityEngine.Object lboss_gokou_id;
		public bool leader_emy_flg;
		public int leader_kouka;
		public int lif_idx_max;
		public int lif_thw_flg;
		public GameObject light_obj;
		public int list_camera_cancel;
		public sbyte livera_chr_idx;
		public int livera_draw_idx;
		public int local_map_jmp;
		public int logo_cnt;
		public int logo_idx;
		public short loop_exp_point;
		public int mag_atk_cnt;
		public int magSelFlg;
		public int magTrg;
		public bool mahi_sleep_flg;
		public int makFlgCnt;
		public int makMedalCnt;
		public int makMstCnt;
		public int makObjCnt;
		public int makParCnt;
		public int makWorpCnt;
		public short map_cel_line_x;
		public int map_cel_size;
		public int map_continue_flg;
		public int map_disp_col;
		public int map_disp_col_time;
		public int map_effect_mode;
		public int map_emy_flg;
		public int map_floor_num_flo;
		public int map_floor_num_idx;
		public int map_floor_num_nam;
		public int map_floor_num_typ;
		public int map_full_flg;
		public int map_haba;
		public int map_hit_base;
		public int map_hit_umi;
		public short map_msg_eve;
		public int map_name_alpha;
		public int map_name_cancel;
		public int map_name_cnt;
		public int map_name_floor_flg;
		public int map_name_idx;
		public int map_name_pha;
		public short map_name_pos_x;
		public int map_name_pos_x2;
		public short map_name_x;
		public short map_name_y;
		public bool map_op_del_flg;
		public sbyte map_png_num;
		public short map_put_size_x;
		public short map_put_size_y;
		public int map_reload_flg;
		public short map_rewrite_flg;
		/// <summary>
		/// map_scale_f and map_scale_f2 are float and start at 0, so a multiply by either before it
		/// is written gives 0.
		/// </summary>
		public float map_scale_f;
		public float map_scale_f2;
		public int map_scroll_hosei_flg;
		public short map_size_x;
		public short map_size_y;
		public int map_stop_err_flg;
		public short map_stop_err_ofx;
		public short map_stop_err_sizex;
		public sbyte map_stop_no;
		public int map_tbox_idx;
		public int map_top_obj_make_time;
		public int map_top_obj_make_time_max;
		public int map_top_obj_mode;
		public sbyte map_top_obj_on;
		public int map_top_obj_sub_time;
		public int map_top_obj_type;
		public int map_top_obj_wind;
		public int map_top_obj_wind_flg;
		public sbyte map_worp_cnt;
		public int map_worp_make_flg;
		public short map_write_ofx;
		public short map_write_ofy;
		public int mapEV_clr_cansel;
		public int mapNum;
		public int max_use_flg;
		public int max_use_mode;
		public short mem_scr_btl_field;
		public int menu_act_time;
		public int menu_csr;
		public int menu_flick_jump_csr;
		public int menu_flick_jump_idx;
		public int menu_idx_start;
		public short menu_kaji_mode;
		public int menu_pos_add_x;
		public float menu_pos_spd_x;
		public int menu_sel;
		public int mes_befe_bit;
		public int mes_befe_cnt;
		public int mes_clear_save_flg;
		public int mes_flg_bit;
		public int mes_flg_cnt;
		public int mes_flg_hen_rnd_bit;
		public int mes_flg_hen_rnd_cnt;
		public int mes_fuki_bit;
		public int mes_fuki_cnt;
		public int mes_gold_flg;
		public int mes_hen_bit;
		public int mes_hen_cnt;
		public int mes_kakin_point_flg;
		public int mes_medal_flg;
		public int mes_vib_flg;
		public int mes_worp_flg;
		public bool metal_atk_miss_flg;
		public bool middle_emy_flg;
		public int mini_map_obj_act;
		public short mini_map_obj_px;
		public short mini_map_obj_py;
		public int mini_map_png_act;
		public short mini_map_png_h;
		public int mini_map_png_px;
		public int mini_map_png_py;
		public int mini_map_png_siz;
		public short mini_map_png_w;
		public short mini_map_pos;
		public short mini_map_put_h;
		public int mini_map_put_size_x;
		public int mini_map_put_size_y;
		public short mini_map_put_w;
		public int mini_map_wait;
		public short mini_map_zoom;
		public int mini_scr_put_dot_size_x;
		public int mini_scr_put_dot_size_y;
		public int mini_scr_put_size_x;
		public int mini_scr_put_size_y;
		public int mini_scr_x;
		public int mini_scr_y;
		public int mnuFlg;
		public short mnuMax;
		public sbyte moji_time;
		public int motion_chg_wait;
		public int mov_chk_cnt;
		public int mov_joy_old;
		public bool mov_next_chk;
		public bool mov_next_flg;
		public int mov_vec;
		public int move_act_flg;
		public int move_add_lock;
		public sbyte move_add_muki;
		public int move_aft_eve;
		public int move_chr_cnt;
		public int move_lop_chr;
		public int move_masu_flg;
		public int movKey;
		public int ms_lock_cnt;
		public string msg_cmd_str;
		public int msg_if_jmp_cnt;
		public int msg_if_jyoken;
		public int msg_jmp_flg;
		public int msg_jmp_lavel;
		public int msg_jmp_map;
		public int msg_jmp_muki;
		public int msg_jmp_x;
		public int msg_jmp_y;
		public int msg_null_flg;
		public int msg_num_cnt;
		public short msgFlg;
		public int mst_chr_cnt;
		public int mst_chr_idx;
		public int mst_eve_cnt;
		public int mst_eve_suc;
		public int mst_idx_max;
		public int mst_idx_sta;
		public int mst_lok_fall;
		public bool nakama_kougeki_flg;
		public int name_input_cnt;
		public int name_input_end_chk;
		public int name_input_idx;
		public short name_input_mode;
		public int name_input_on_flg;
		public short name_win_cod;
		public short name_win_idx;
		public bool ncall_flg;
		public int ncall_idx;
		public int next_key_trg;
		public short next_sroll_init;
		public int niku_reset_cancel_flg;
		public bool non_act_flg;
		public bool non_dam_flg;
		public bool non_ep_use_flg;
		public bool non_escape_flg;
		public bool non_pos_reset_flg;
		public bool non_tex_load_flg;
		public int nor_atk_num;
		public uint not_flip_cnt;
		public short not_flip_cnt_w;
		public short not_key_zero_cnt_time;
		public int not_mag_cnt;
		public int not_scr_msg_draw_cnt;
		public int not_srip_cnt;
		public int not_worp_dialog_flg;
		public int now_chr_worp_flg;
		public int now_def_cam_type;
		public int now_hit_chr_num;
		public int now_hit_worp_idx;
		public byte now_loading_type;
		public int now_mov_flg;
		public bool now_not_flip_flg;
		public short now_turn_chr;
		public int now_worp_hit;
		public int npc_eve_req;
		public short null_parts_map_num;
		public int nuru_vec;
		public short nuru_xw;
		public short nuru_yw;
		public int obj_chr_cnt;
		public int obj_chr_idx;
		public int old_ply_act_num;
		public int old_scr_msg_wait;
		public int old_speed;
		public int OldmapNum;
		public int omori_wit;
		public int omori_wit_old;
		public int other_flg;
		public int pad_chg_wait;
		public sbyte plaNum;
		public int play_lock_cnt;
		public sbyte player_max;
		public sbyte player_walk_end_flg;
		public sbyte player_walk_end_flg_bk;
		public int ply_act_ach_cnt;
		public int ply_act_ach_max;
		public int ply_act_flg;
		public int ply_act_num;
		public int ply_act_time_out;
		public int ply_atr_now_eve;
		public bool ply_atr_now_eve_set_flg;
		public int ply_buf_chk;
		public sbyte ply_chg_flg;
		public int ply_efe_cnt;
		public int ply_efe_dis;
		public int ply_efe_level;
		public int ply_efe_num;
		public int ply_efe_vec;
		public sbyte ply_ent_flg;
		public int ply_fal_flg;
		public int ply_fbx_load_idx;
		public int ply_hit_mst;
		public int ply_jmp_cnt;
		public short ply_next_hosei_x;
		public short ply_next_hosei_y;
		public short ply_next_key_dir;
		public int ply_next_key_dir_cnt;
		public int ply_next_move_not_cnt;
		public short ply_next_pos_disp_x;
		public short ply_next_pos_disp_y;
		public long ply_next_pos_key;
		public short ply_next_pos_old_x;
		public short ply_next_pos_old_y;
		public int ply_next_pos_set_wait;
		public short ply_next_pos_start_x;
		public short ply_next_pos_start_y;
		public int ply_next_pos_wait;
		public short ply_next_pos_x;
		public short ply_next_pos_y;
		public short ply_next_talk_id;
		public int ply_nor_skill_button;
		public short ply_now_x;
		public short ply_now_y;
		public short ply_npc_img;
		public sbyte ply_npc_muki;
		public short ply_npc_num;
		public short ply_old_x;
		public short ply_old_y;
		public int ply_plt_cnt;
		public int ply_srp_cnt;
		public sbyte ply_srp_flg;
		public int ply_stat_draw_flg;
		public sbyte ply_sub_jmp_flg;
		public int ply_sub_jmp_flg_wait;
		public sbyte ply_sub_jmp_vec;
		public sbyte ply_sub_mov_flg;
		public short ply_sub_num;
		public int ply_sub_srp_cnt;
		public sbyte ply_sub_srp_flg;
		public int ply_wit_cnt;
		public int plyDth;
		public sbyte plyIdx;
		public short pro_fill_ht;
		public int pro_img_idx;
		public int pro_img_old_idx;
		public int pro_img_pha_idx;
		public int pro_mode;
		public int pro_str_idx;
		public int proPha;
		public int pshChr;
		public int pshCnt;
		public int q_active;
		public short q_active2;
		public bool q_save_flg;
		public sbyte q_selAsk;
		public short que_irekae_lock;
		public int quick_save_cansel;
		public int quick_save_flg;
		public int ran_critical_flash_wait;
		public bool ran_dam_flg;
		public int rand_chrIdx;
		public bool rand_dam_req_flg;
		public int rand_inori_no;
		public int rand_tboxIdx;
		public int rare_percentage_up;
		public int ref_dam_pt;
		public int reflect_cnt;
		public int reflect_cnt_keep;
		public bool repeat_end_flg;
		public bool repeat_flg;
		public bool res_bonus_end_flg;
		public int reset_cnt;
		public bool resist_flg;
		public int result_phase;
		public int result_skill_get_time;
		public bool result_start_flg;
		public int result_wait;
		public int ret_btl_pha_idx;
		public int ret_cnt;
		public int ret_sel_flg;
		public int review_flg;
		public int rireki_disp_flg;
		public int rnd_idx;
		public int rnd_line_end;
		public int rnd_line_sta;
		public short save_item_chr_idx;
		public int scr_bgm_req_flg;
		public short scr_btl_field;
		public int scr_btl_sakusen_lock;
		public int scr_btl_wait_idx;
		public short scr_eve_move_suikomi_chr;
		public short scr_eve_move_suikomi_eve;
		public int scr_font_size;
		public int scr_go_pause_kill;
		public short scr_go_pause_mode;
		public int scr_idx;
		public int scr_idxw;
		public int scr_keep_msg_idx;
		public short scr_keep_msg_idx2;
		public int scr_loop_flg;
		public int scr_max_x;
		public int scr_max_y;
		public int scr_min_x;
		public int scr_min_y;
		public int scr_move_flg;
		public int scr_msg_cnt_add;
		public int scr_msg_cnt_max;
		public sbyte scr_msg_disp_up_flg;
		public short scr_msg_draw_chk;
		public int scr_msg_draw_cnt;
		public int scr_msg_draw_cnt_old;
		public int scr_msg_draw_flg_cnt;
		public int scr_msg_draw_flg_cnt_max;
		public int scr_msg_fuki_cancel_flg;
		public short scr_msg_fuki_pos_x;
		public int scr_msg_idx;
		public int scr_msg_idx_mem;
		public int scr_msg_line;
		public int scr_msg_next_cnt;
		public int scr_msg_put_cnt;
		public int scr_msg_record;
		public int scr_msg_sel_wait;
		public sbyte scr_msg_shop_msg_flg;
		public int scr_msg_spd;
		public int scr_msg_up_flg;
		public int scr_msg_user_x;
		public int scr_msg_user_y;
		public int scr_msg_wait;
		public int scr_msg_wait_cnt;
		public sbyte scr_msg_win_put_flg;
		public int scr_msg_x;
		public int scr_msg_y;
		public int scr_now_chk_msg;
		public int scr_now_x;
		public int scr_now_y;
		public int scr_ofs_x;
		public int scr_ofs_y;
		public int scr_put_dot_size_x;
		public int scr_put_dot_size_y;
		public int scr_put_size_x;
		public int scr_put_size_y;
		public int scr_snd_req_flg;
		public sbyte scr_stop_cnt;
		public int scr_stop_idx;
		public int scr_tbox_msg_flg;
		public int scr_tobi_flg;
		public int scr_tp_add_flg;
		public sbyte scr_unprotect_flg;
		public int scr_voice_req_flg;
		public int scr_voice_req_flg_bk;
		public int scr_work32;
		public int scr_x;
		public int scr_y;
		public int scr_yad_flg;
		public int scut_save_flg;
		public int sel_cnt;
		public int sel_idx;
		public int selAsk;
		public int selBtl;
		public int selBtlBk;
		public short selCurPos;
		public short selCurSubPos;
		public int selEqu;
		public int selGrp;
		public short selItm;
		public int selLoopMode;
		public int selMax;
		public int selMnu;
		public int selNum;
		public int selOdr;
		public int selOpt;
		public int selOptIdx;
		public int selOption;
		public int selOptNum;
		public int selOptSta;
		public short selPos;
		public int selSubMnu;
		public short selSubPos;
		public int selSys;
		public int selUse;
		public int selVec;
		public int selXlen;
		public bool semi_auto_flg;
		public bool sensei_flg;
		public int separate_flg;
		public int set_par_flg;
		public int sftKeyChg;
		public int sftKeyChg2;
		public int sftKeyNum;
		public int sftKeyNum2;
		public int shadow_col;
		public bool shadow_taiou_flg;
		public bool shadow_use_flg;
		public bool she_hit_flg;
		public int ship_btn_ctrl_typ;
		public int ship_chk_cancel;
		public int ship_chr_idx;
		public int ship_ori_idx;
		public int shop_all_price;
		public int shop_mode;
		public int shop_sel_flg;
		public uint shop_sel_wait;
		public sbyte shop_sell_type;
		public sbyte show_chr;
		public int show_chr_sel;
		public int show_equ_sel;
		public int show_item_sel;
		public sbyte show_quest;
		public int show_quest_sel;
		public int show_skill_flg;
		public int show_stat_sel;
		public int sikake_idx_max;
		public bool skill_act_flg;
		public short skill_chg_base;
		public bool skill_dam_up_flg;
		public bool skill_eisyou_flg;
		public int skillIdxSta;
		public int skl_combo_draw_num;
		public int skl_combo_draw_num_max;
		public int skl_combo_draw_num_sub;
		public short skl_combo_num;
		public bool skl_combo_num_flg;
		public bool skl_death_set_flg;
		public bool skl_effect_on;
		public short snd_set_idx_max;
		public bool snow_btl_map_flg;
		public int soft_key_ret_hide;
		public int sp_skill_use_cnt;
		public int spc_key_zero_cnt_time;
		public int spd_mul;
		public int spike_time;
		public int squ_hit_cnt;
		public int stan_button_ani_time;
		public bool stan_button_draw_flg;
		public int stan_button_draw_time;
		public short stan_chk_dam_idx;
		public bool stan_moji_draw_flg;
		public int stan_skill_idx;
		public sbyte startbtlaniTime;
		/// <summary>
		/// startGameTime and suspendTime are long, so a difference between them is computed in 64
		/// bits and does not wrap where an int would pass 2,147,483,647.
		/// </summary>
		public long startGameTime;
		public int steal_msg_draw_idx;
		public bool steal_msg_flg;
		public int steal_msg_idx;
		/// <summary>
		/// str_end_cod starts as '\0', the char with code 0.
		/// </summary>
		public char str_end_cod;
		public int str_num_car;
		public int str_num_dec;
		public int str_num_idx;
		public int sub_cock_draw_cancel_flg;
		public int sub_menu_flg;
		public int sub_win_idx;
		public bool subsuteyu_flg;
		public long suspendTime;
		public int sync_time;
		public int sys_key_req_hosei_flg;
		public int sys_menu_pha;
		public int sysTim;
		public int tag_area_draw_wait;
		public bool tag_chg_flg;
		public int tag_cur_pos_max;
		public bool tag_set_flg;
		public short tag_set_idx_max;
		public int taiken_save_flg;
		public int takara_num;
		public int takara_op_ani_wait;
		public bool takara_op_end;
		public int tate_fast_tag;
		public short tbox_wep_idx;
		public int tboxIdx;
		public int tefe_lock_cnt;
		public int tefe_set_cnt;
		public int tefe_set_flg;
		public int throw_ofs;
		/// <summary>
		/// time_f is the only float among these timing fields. Repeatedly adding a small step to it
		/// builds up rounding error, which the int counters around it do not.
		/// </summary>
		public float time_f;
		public int time_stop_flg;
		public int time_stop_idx_max;
		public short title_bg_add;
		public int title_bg_add_hugo;
		public int title_bg_cnt;
		public int title_bg_cnt2;
		public sbyte title_jump;
		public int title_menu_end_flg;
		public int top_draw_cnt;
		public int top_msg_flg;
		public int top_msg_id;
		public int top_msg_set_cnt;
		public int top_msg_set_flg;
		public int top_msg_tbl_cnt;
		public sbyte top_tag_idx;
		public int trans_action_time;
		public bool trans_berserker_mode;
		public bool trans_chg_flg;
		public short trans_mode;
		public bool trust_skill_flg;
		public int ttlDsp;
		public int tuika_dam_num;
		public int turn_command_idx;
		public int turn_command_ret_flg;
		public int turn_end_flg;
		public int turn_stat_chk_cnt;
		public bool turuhasi_flg;
		public int uin_cnt;
		public int uin_cnt_copy;
		public int uin_cnt_max;
		public int uin_sindo;
		public short unipar_tenmetu_cnt;
		public short unipar_tenmetu_flg;
		public short use_item_chr;
		public int use_item_num;
		public uint use_item_wait_cnt;
		public sbyte use_wep_idx;
		public int use_zoku_max;
		public int v2_scr_chr;
		public int v2_scr_idx;
		public int vib_cnt;
		public int vib_time_cnt;
		public int view_char;
		public int view_object_x;
		public int view_object_y;
		public short view_spd;
		public int view_x;
		public int view_y;
		public bool virus_msg_set;
		public int voice_req_dat;
		public int voice_req_wait;
		public short wep_atk_lv;
		public int wep_set_skill;
		public int wlong_emy_num;
		public sbyte worp_bit_bk;
		public int worp_chr_cnt;
		public int worp_chr_idx;
		public int worp_hit_idx;
		public sbyte worp_name_bk;
		public int worp_on_flg;
		public int worp_ret;
		public int worp_snd_flg;
		public int worpFlg;
		public int worpMap;
		public int worpMuki;
		public int worpMuki2;
		public sbyte worpMukiSub;
		public int worpPosAddX;
		public int worpPosAddY;
		public int worpPosX;
		public short worpPosXSub;
		public int worpPosY;
		public short worpPosYSub;
		public int worpWalk;
		public int worpWalkOld;
		public sbyte yad_plate_flg;
		public bool yell_chr_del_flg;
		public int yell_tag_keep;
		public short yuka_dam_posx;
		public short yuka_dam_posy;
		public short yuka_dam_ptn;
		public bool zenmetu_flg;
		public int zukan_jump_flg;
		/// <summary>
		/// GameLib is partial, so these field names are shared with every other part of the class
		/// and cannot be declared again there.
		/// </summary>
		public sbyte[] local_buff = new sbyte[1024];
		/// <summary>
		/// soft_label holds two strings that start null, like the string tables any_str, steal_msg,
		/// btl_mon_name, scr_msg, top_msg and ply_name_tbl. Among the fields declared here, only
		/// dia_sub_str, diaStr, diaSubStr and menu_title start as empty strings.
		/// </summary>
		public string[] soft_label = new string[2];

		/// <summary>
		/// menu_return, menu_end and c_menu_return have two sbyte slots each, so the valid indices
		/// are 0 and 1 and every slot starts at 0.
		/// </summary>
		public sbyte[] menu_return = new sbyte[2];
		public sbyte[] menu_end = new sbyte[2];
		public sbyte[] c_menu_return = new sbyte[2];

		/// <summary>
		/// _joyCnterOld has six long slots of the same type as the joy scalars, so a joy value
		/// stores into any slot without a cast.
		/// </summary>
		public long[] _joyCnterOld = new long[6];
		/// <summary>
		/// texture_load_flg has 200 bool slots that start false. _tex_size has 300 outer slots, so
		/// an index of 200..299 fits _tex_size but throws here.
		/// </summary>
		public bool[] texture_load_flg = new bool[200];
		/// <summary>
		/// Starts as five empty strings, so Length and comparisons work before the first write.
		/// now_scr_msg below starts as five nulls instead.
		/// </summary>
		public string[] dia_sub_str = {"","","","",""};

		/// <summary>
		/// Elements are null until assigned. save_now_scr_msg has the same length of 5.
		/// </summary>
		public string[] now_scr_msg = new string[5];
		public string[] save_now_scr_msg = new string[5];
		/// <summary>
		/// scr_keep_msg and scr_keep_name_idx share 50 slots, while scr_keep_msg_line has only 5,
		/// so an index valid for the first two can overrun the third. The scr_keep_msg entries
		/// start null.
		/// </summary>
		public string[] scr_keep_msg = new string[50];
		public int[] scr_keep_msg_line = new int[5];
		public short[] scr_keep_name_idx = new short[50];
		/// <summary>
		/// scr_msg_draw_flg has the same five slots as now_scr_msg and dia_sub_str, so one index in
		/// 0..4 reaches all three.
		/// </summary>
		public int[] scr_msg_draw_flg = new int[5];
		// A first start saves the settings the options' full reset gives (gameSystem_menu_option_ctrl.cs): the three
		// volumes 40, 60 and 80 and the other defaults.
		public sbyte[] sys_save = sys_save_first();
		/// <summary>
		/// Runs once per GameLib instance as the initializer of sys_save. It has to be static
		/// because a field initializer cannot refer to the instance being built. Each call
		/// allocates a new array, so every instance starts with its own sys_save table.
		/// </summary>
		static sbyte[] sys_save_first() {
			// All 256 entries start at 0, and only the indices set on the next two lines differ.
			// Any other index, such as 0, 1 or 4, therefore reads 0 on a first start.
			sbyte[] s = new sbyte[256];
			s[2] = 40; s[26] = 60; s[27] = 80;
			// Eleven more entries get fixed nonzero values here. Each fits sbyte: the largest is
			// 100, below the 127 limit, and a literal above 127 would not compile in an sbyte
			// assignment without a cast.
			s[3] = 1; s[22] = 1; s[29] = 1; s[44] = 100; s[46] = 1; s[54] = 2; s[55] = 1; s[56] = 1; s[61] = 1; s[65] = 1; s[71] = 1;
			// Returns the freshly filled array, which becomes this instance's sys_save.
			return s;
		}

		/// <summary>
		/// The per-combatant tables in this class have 12 slots, and one index names the same
		/// combatant in each, so it must be 0..11. Tables of length 6 or 4 accept a narrower range,
		/// and a combatant index valid here can overrun them.
		/// </summary>
		public short[] btl_act_que_tbl = new short[12];
		public short[] btl_chr_pos = new short[12];
		public short[] btl_chr_area = new short[12];
		/// <summary>
		/// btl_chr_down_x, btl_chr_down_y, btl_chr_top_y, btl_chr_cen_x and btl_chr_cen_y hold
		/// short coordinates per combatant. A difference between two of them is computed in int, so
		/// it cannot wrap even at the ends of the short range.
		/// </summary>
		public short[] btl_chr_down_x = new short[12];
		public short[] btl_chr_down_y = new short[12];
		public short[] btl_chr_top_y = new short[12];
		public short[] btl_chr_cen_x = new short[12];
		public short[] btl_chr_cen_y = new short[12];

		/// <summary>
		/// Jagged array. Only the 256 outer slots exist, and each row is null until code assigns an
		/// array, so reading map_emy_data[i][j] before that throws NullReferenceException. The same
		/// holds for every [n][] field in this class.
		/// </summary>
		public sbyte[][] map_emy_data = new sbyte[256][];
		/// <summary>
		/// map_ex_data and map_ex2_data share the 256 outer slots of map_emy_data. map_ex_data_hit
		/// uses short rows, so its values can go beyond the -128..127 of the sbyte rows beside it.
		/// </summary>
		public sbyte[][] map_ex_data = new sbyte[256][];
		public sbyte[][] map_ex2_data = new sbyte[256][];
		public short[][] map_ex_data_hit = new short[256][];

		/// <summary>
		/// Each v2_ scroll table has exactly two slots, index 0 or 1, and the same index is used
		/// across them.
		/// </summary>
		public int[] v2_scr_x = new int[2];
		public int[] v2_scr_y = new int[2];
		public int[] v2_scr_min_x = new int[2];
		public int[] v2_scr_min_y = new int[2];
		public int[] v2_scr_max_x = new int[2];
		public int[] v2_scr_max_y = new int[2];
		public int[] v2_scr_put_size_x = new int[2];
		public int[] v2_scr_put_size_y = new int[2];
		public int[] v2_scr_ofs_x = new int[2];
		public int[] v2_scr_ofs_y = new int[2];
		public int[] v2_scr_put_dot_size_x = new int[2];
		public int[] v2_scr_put_dot_size_y = new int[2];
		public int[] v2_mini_scr_x = new int[2];
		public int[] v2_mini_scr_y = new int[2];
		public int[] v2_mini_scr_put_size_x = new int[2];
		public int[] v2_mini_scr_put_size_y = new int[2];
		public int[] v2_mini_scr_put_dot_size_x = new int[2];
		public int[] v2_mini_scr_put_dot_size_y = new int[2];

		/// <summary>
		/// scr_stop has 50 outer rows that start null. scr_stop_cnt is sbyte and scr_stop_idx is
		/// int, and a row index taken from either must stay within 0..49.
		/// </summary>
		public short[][] scr_stop = new short[50][];
		/// <summary>
		/// any_str has four string slots, all null at start.
		/// </summary>
		public string[] any_str = new string[4];
		/// <summary>
		/// Both start as empty strings, not null.
		/// </summary>
		public string diaStr = "";
		public string diaSubStr = "";

		/// <summary>
		/// 4724 is exactly 4 × 1181, the length of all_idx. An index of the form 4 * i + k, with i
		/// in 0..1180 and k in 0..3, therefore always falls inside all_ptn.
		/// </summary>
		public short[] all_ptn = new short[4724];
		public short[] all_idx = new short[1181];

		/// <summary>
		/// img_type_tbl has 74 sbyte slots.
		/// </summary>
		public sbyte[] img_type_tbl = new sbyte[74 ];
		public sbyte[] resDat = new sbyte[1200];
		/// <summary>
		/// efe_draw_slide_x and efe_draw_slide_spd share 32 short slots, with one index per entry.
		/// </summary>
		public short[] efe_draw_slide_x = new short[32];
		public short[] efe_draw_slide_spd = new short[32];
		/// <summary>
		/// mov_yuka_x, mov_yuka_y and mov_yuka_chk_chr share two slots, so only indices 0 and 1
		/// exist for each.
		/// </summary>
		public short[] mov_yuka_x = new short[2];
		public short[] mov_yuka_y = new short[2];
		public short[] mov_yuka_chk_chr = new short[2];
		public sbyte[] trwWlk = new sbyte[2];
		/// <summary>
		/// 512 * 1024 = 524,288 one-byte entries, allocated with every GameLib instance.
		/// </summary>
		public sbyte[] any_buff = new sbyte[512 * 1024];
		public sbyte[] pro_img_flg = new sbyte[2];

		/// <summary>
		/// shop_item_list, shop_price_list and shop_buy_num_list share 450 slots, as do
		/// have_item_list and menu_one_page_data.
		/// </summary>
		public short[] shop_item_list = new short[450];
		/// <summary>
		/// Price is int, so it can go past the 32,767 ceiling of the short item and count lists.
		/// </summary>
		public int[] shop_price_list = new int[450];
		public short[] shop_buy_num_list = new short[450];

		/// <summary>
		/// Rectangular [34,3]. Its rows line up with obj_ani_end_req_dat, obj_ani_end_req_name and
		/// btl_obj_ani_req, which all have 34 entries.
		/// </summary>
		public sbyte[,] chr_ani_end_req = new sbyte[34, 3];
		public int[,] obj_ani_end_req_dat = new int[34, 2];
		public string[] obj_ani_end_req_name = new string[34];
		public ObjAniReq[] btl_obj_ani_req = new ObjAniReq[34];

		public short[] have_item_list = new short[450];

		/// <summary>
		/// map_worp has 102 outer rows, not the 120 of worp_flg and the other warp tables. An index
		/// of 102..119 fits those tables but throws IndexOutOfRangeException here.
		/// </summary>
		public sbyte[][] map_worp = new sbyte[102][];

		/// <summary>
		/// tmp_hensu holds 363 shorts, far fewer than the 4000 of scr_hensu. An Array.Copy from
		/// scr_hensu into it must limit its length to 363, or it throws ArgumentException.
		/// </summary>
		public short[] tmp_hensu = new short[363];
		/// <summary>
		/// Three slots, each null until given an array. sav_tmp_dat_name has the same three.
		/// </summary>
		public short[][] sav_tmp_dat = new short[3][];
		public string[][] sav_tmp_dat_name = new string[3][];

		/// <summary>
		/// bh_item_list has 80 slots, so it accepts indices 0..79. The scalar bh_item_list_max
		/// beside it is short.
		/// </summary>
		public short[] bh_item_list = new short[80];
		/// <summary>
		/// aura_dam_up_num, btl_chr_use_wep_flg and btl_efe_obj_wep_aura are all rectangular [4,4].
		/// One index pair with both values in 0..3 reaches each, and GetLength(0) and GetLength(1)
		/// both return 4.
		/// </summary>
		public sbyte[,] aura_dam_up_num = new sbyte[4, 4];
		public sbyte[] auto_brain_hosei_chk = new sbyte[4];
		public sbyte[] brain_action_time = new sbyte[4];
		public short[] btbg_act_koma = new short[20];
		/// <summary>
		/// ply_name_tbl has eight string slots that start null.
		/// </summary>
		public string[] ply_name_tbl = new string[8];
		/// <summary>
		/// job_brain_tbl is rectangular [6,14], 84 sbytes in one block. The first index runs 0..5
		/// and the second 0..13, so job_brain_tbl[6, 0] throws even though 84 elements exist.
		/// </summary>
		public sbyte[,] job_brain_tbl = new sbyte[6, 14];
		public sbyte[] sort_chr_tbl = new sbyte[4];
		/// <summary>
		/// input_name holds ten shorts. name_input_idx is int, so it needs no cast to index the
		/// table but must stay within 0..9.
		/// </summary>
		public short[] input_name = new short[10];
		/// <summary>
		/// map_item_max_keep_tbl has four outer rows that start null, and tbox_map_idx_tbl has 32
		/// flat sbyte slots.
		/// </summary>
		public sbyte[][] map_item_max_keep_tbl = new sbyte[4][];
		public sbyte[] tbox_map_idx_tbl = new sbyte[32];

		/// <summary>
		/// map_mon_put_dat has six outer rows, while map_mon_use_img and map_mon_pat_tbl have
		/// three. An index of 3..5 fits only map_mon_put_dat.
		/// </summary>
		public short[][] map_mon_put_dat = new short[6][];
		public short[] map_mon_use_img = new short[3];
		public short[][] map_mon_pat_tbl = new short[3][];
		/// <summary>
		/// btl_emy_lv holds six short levels, matching the six slots of now_monster_group_tbl,
		/// btl_emy_no and the other enemy tables.
		/// </summary>
		public short[] btl_emy_lv = new short[6];
		
		/// <summary>
		/// monster_dat_tbl has six null rows, while monster_dat_tbl_uni is a flat array of 22 ints
		/// that exists from the start.
		/// </summary>
		public int[][] monster_dat_tbl = new int[6][];
		public int[] monster_dat_tbl_uni = new int[22];
		public short[] now_monster_group_tbl = new short[6];
		/// <summary>
		/// efe_para_fix has four int slots and e_pos has two.
		/// </summary>
		public int[] efe_para_fix = new int[4];
		public int[] e_pos = new int[2];

		/// <summary>
		/// _tex_size has 300 outer rows, each null until assigned.
		/// </summary>
		public short[][] _tex_size = new short[300][];
	
		/// <summary>
		/// The srnd_ tables hold two longs each, so 32-bit unsigned values stay positive in them.
		/// Long arithmetic is unchecked, so a product past 64 bits keeps only its low 64 bits.
		/// </summary>
		public long[] srnd_x = new long[2];
		public long[] srnd_y = new long[2];
		public long[] srnd_z = new long[2];
		public long[] srnd_w = new long[2];
		/// <summary>
		/// 256 entries. long keeps values up to 4,294,967,295 positive, where int would go negative
		/// above 2,147,483,647.
		/// </summary>
		public long[] crc_table = new long[256];

		/// <summary>
		/// The four get-item tables share 14 slots. getWepSetIdx is sbyte, so its values stay
		/// within -128..127.
		/// </summary>
		public short[] getItem = new short[14];
		public short[] getItemEmyLv = new short[14];
		public short[] getItemRareLv = new short[14];
		public sbyte[] getWepSetIdx = new sbyte[14];

		public short[] image_ptn = new short[98];
		/// <summary>
		/// keep_wep_tbl is [6,4], while keep_amr_tbl and keep_ace_tbl are flat with six slots, so
		/// the same first index reaches all three.
		/// </summary>
		public short[,] keep_wep_tbl = new short[6, 4];
		public short[] keep_amr_tbl = new short[6];
		public short[] keep_ace_tbl = new short[6];
		/// <summary>
		/// ret_btl_pha has five slots, and ret_btl_pha_idx is an int scalar. Any index outside 0..4
		/// throws.
		/// </summary>
		public int[] ret_btl_pha = new int[5];
		/// <summary>
		/// sbyte caps at 127. C# arithmetic is unchecked by default, so 127 + 1 stored back wraps
		/// to -128.
		/// </summary>
		public sbyte[] atk_minutes = new sbyte[12];
		public sbyte[] atk_second = new sbyte[12];

		/// <summary>
		/// draw_2d_req_efe_tbl has ten outer rows that start null.
		/// </summary>
		public int[][] draw_2d_req_efe_tbl = new int[10][];

		/// <summary>
		/// steal_item_no through takara_kara_flg_kp share six slots. The _kp tables are separate
		/// arrays: assigning takara_item_idx = takara_item_idx_kp would make both names refer to
		/// one array, while Array.Copy keeps them independent.
		/// </summary>
		public short[] steal_item_no = new short[6];
		public short[] btl_emy_no = new short[6];
		public short[] takara_spd = new short[6];
		public short[] takara_item_idx = new short[6];
		public short[] takara_item_idx_kp = new short[6];
		public bool[] takara_kara_flg = new bool[6];
		public bool[] takara_kara_flg_kp = new bool[6];
		/// <summary>
		/// btl_get_skill has four null rows, like lvup_cnt and lvup_ani.
		/// </summary>
		public short[][] btl_get_skill = new short[4][];
		/// <summary>
		/// get_mon_img_idx has two short slots.
		/// </summary>
		public short[] get_mon_img_idx = new short[2];

		/// <summary>
		/// mon_set_area_tbl has six shorts and req_sound has two sbytes.
		/// </summary>
		public short[] mon_set_area_tbl = new short[6];
		public sbyte[] req_sound = new sbyte[2];
		public sbyte[][] lvup_cnt = new sbyte[4][];
		public sbyte[][] lvup_ani = new sbyte[4][];
		/// <summary>
		/// get_skill_tbl_idx, kabaware_chr_idx and btl_berserker_time have four sbyte slots each.
		/// </summary>
		public sbyte[] get_skill_tbl_idx = new sbyte[4];
		public sbyte[] kabaware_chr_idx = new sbyte[4];
		public sbyte[] btl_berserker_time = new sbyte[4];
		/// <summary>
		/// btl_mon_ev_cnt (sbyte) and btl_mon_ev_chk (bool) both have six null rows, so each
		/// table's rows are allocated separately.
		/// </summary>
		public sbyte[][] btl_mon_ev_cnt = new sbyte[6][];
		/// <summary>
		/// Two levels start null. Both btl_dam_moji[i] and btl_dam_moji[i][j] need their own
		/// allocation before use. The 900 outer slots match req_dam_tbl_num, req_dam_tbl and
		/// btl_tag_set_tbl.
		/// </summary>
		public sbyte[][][] btl_dam_moji = new sbyte[900][][];
		/// <summary>
		/// eishou_efe_buf_keep and keep_chr_narabi have four slots, while btl_emy_atk_tag and
		/// stat_icon_draw_time have six.
		/// </summary>
		public sbyte[] eishou_efe_buf_keep = new sbyte[4];
		public sbyte[] btl_emy_atk_tag = new sbyte[6];
		public sbyte[] keep_chr_narabi = new sbyte[4];
		public sbyte[] stat_icon_draw_time = new sbyte[6];

		public bool[][] steal_end_chk = new bool[6][];
		public bool[][] btl_mon_ev_chk = new bool[6][];
		public bool[] death_dam_req_flg = new bool[4];
		/// <summary>
		/// action_two_flg and buki_kouka_chk_flg have twelve bools each, while dam_bar_write_flg
		/// and dam_tenmetu_flg have six.
		/// </summary>
		public bool[] action_two_flg = new bool[12];
		public bool[] buki_kouka_chk_flg = new bool[12];
		public bool[] dam_bar_write_flg = new bool[6];
		public bool[] dam_tenmetu_flg = new bool[6];
		/// <summary>
		/// tag_lock_idx has six sbyte slots, and steal_msg has six strings that start null.
		/// </summary>
		public sbyte[] tag_lock_idx = new sbyte[6];
		public string[] steal_msg = new string[6];
		public short[] steal_wep_set_idx = new short[6];
		/// <summary>
		/// mst_img_tbl has six shorts, the same count as steal_wep_set_idx.
		/// </summary>
		public short[] mst_img_tbl = new short[6];

		/// <summary>
		/// Same 12-slot indexing as the other btl_chr_ tables. hp, hp_max and the _write copies are
		/// separate arrays, so each must be updated on its own.
		/// </summary>
		public int[] btl_chr_ptn = new int[12];
		public int[] btl_chr_hp = new int[12];
		public int[] btl_chr_hp_write = new int[12];
		public int[] btl_chr_hp_max = new int[12];
		public int[] btl_chr_sp = new int[12];
		public int[] btl_chr_sp_max = new int[12];
		public int[] btl_chr_sp_write = new int[12];
		public int[] btl_chr_bp_write = new int[12];
		/// <summary>
		/// btl_chr_flg, btl_chr_flg2 and btl_chr_flg3 are int, giving 32 bits per combatant for
		/// masks. 1 &lt;&lt; 31 evaluates to int.MinValue, -2,147,483,648, which is still the
		/// single-bit pattern for bit 31.
		/// </summary>
		public int[] btl_chr_flg = new int[12];
		public int[] btl_chr_flg2 = new int[12];
		public int[] btl_chr_flg3 = new int[12];
		/// <summary>
		/// dam_keep_tbl has twelve ints and uses the same indexing as btl_chr_hp.
		/// </summary>
		public int[] dam_keep_tbl = new int[12];

		/// <summary>
		/// The stat tables from here on are short. Adding two of them yields an int, and storing a
		/// sum above 32,767 back needs a cast that wraps: (short)(30000 + 5000) is -30536.
		/// </summary>
		public short[] btl_chr_str = new short[12];
		public short[] btl_chr_str2 = new short[12];
		public short[] btl_chr_atk2 = new short[12];
		public short[] btl_chr_def = new short[12];
		public short[] btl_chr_def2 = new short[12];
		public short[] btl_chr_vit = new short[12];
		public short[] btl_chr_mnd = new short[12];
		public short[] btl_chr_mnd2 = new short[12];
		public short[] btl_chr_mdef = new short[12];
		public short[] btl_chr_mdef2 = new short[12];
		public short[] btl_chr_agl = new short[12];
		public short[] btl_chr_agl2 = new short[12];	// スピード
		/// <summary>
		/// btl_chr_stat is int, unlike the short stat tables around it, so it keeps 32 bits per
		/// combatant.
		/// </summary>
		public int[] btl_chr_stat = new int[12];
		public short[] btl_chr_size = new short[12];
		public short[] btl_chr_turn = new short[12];
		public short[] btl_chr_skill = new short[12];	// 専門スキル
		public short[] btl_chr_img_no = new short[12];
		public short[] btl_chr_col_no = new short[12];
		public short[] btl_chr_img_idx = new short[12];
		/// <summary>
		/// The btl_chr_add_ tables and their 2 variants are five pairs of separate twelve-slot
		/// arrays, so writing to one leaves its partner unchanged.
		/// </summary>
		public short[] btl_chr_add_str = new short[12];
		public short[] btl_chr_add_def = new short[12];
		public short[] btl_chr_add_agl = new short[12];
		public short[] btl_chr_add_mnd = new short[12];
		public short[] btl_chr_add_mdef = new short[12];
		public short[] btl_chr_add_str2 = new short[12];
		public short[] btl_chr_add_def2 = new short[12];
		public short[] btl_chr_add_agl2 = new short[12];
		public short[] btl_chr_add_mnd2 = new short[12];
		public short[] btl_chr_add_mdef2 = new short[12];
		/// <summary>
		/// The _keep tables cover str, def, mnd, mdef and agl. There is no _keep table for vit, so
		/// btl_chr_vit has no partner here.
		/// </summary>
		public short[] btl_chr_str_keep = new short[12];
		public short[] btl_chr_def_keep = new short[12];
		public short[] btl_chr_mnd_keep = new short[12];
		public short[] btl_chr_mdef_keep = new short[12];
		public short[] btl_chr_agl_keep = new short[12];
		public short[] btl_chr_width = new short[12];
		public short[] btl_chr_height = new short[12];	// サイズの高さ
		/// <summary>
		/// btl_chr_pos_ofsz is float and starts at 0 for all twelve entries.
		/// </summary>
		public float[] btl_chr_pos_ofsz = new float[12];
		/// <summary>
		/// btl_chr_alpha stores shorts and btl_chr_alpha_now stores floats. Converting short to
		/// float is implicit, while float to short needs a cast that drops the fraction, so 127.9f
		/// becomes 127.
		/// </summary>
		public short[] btl_chr_alpha = new short[12];
		public float[] btl_chr_alpha_now = new float[12];
		/// <summary>
		/// btl_chr_col is indexed [combatant, component] with the component in 0..2, and
		/// GetLength(1) returns 3.
		/// </summary>
		public float[,] btl_chr_col = new float[12,3];
		/// <summary>
		/// Rectangular arrays: all 12×3 floats exist from the start, with no null rows. Scale
		/// entries start at 0, which collapses an object to nothing if applied before being set.
		/// </summary>
		public float[,] btl_chr_scale = new float[12,3];
		public float[,] btl_chr_scale_kp = new float[12,3];
		/// <summary>
		/// emy_req_use_item has six shorts.
		/// </summary>
		public short[] emy_req_use_item = new short[6];
		/// <summary>
		/// btl_chr_ptn_chg is short while btl_chr_ptn_chg_req is sbyte, so moving a value from the
		/// first into the second needs a cast.
		/// </summary>
		public short[] btl_chr_ptn_chg = new short[12];
		public short[] btl_dram_draw_idx = new short[12];
		/// <summary>
		/// The GameObject tables have lengths 8, 6, 10 and 8, so one index does not cover the same
		/// range in all of them. Only btl_efe_obj_id_tag accepts indices 8 and 9.
		/// </summary>
		public GameObject[] btl_efe_obj_id = new GameObject[8];
		public GameObject[] btl_efe_obj_id_emy = new GameObject[6];
		public GameObject[] btl_efe_obj_id_tag = new GameObject[10];
		public GameObject[] btl_efe_obj_id_ijou = new GameObject[8];
		/// <summary>
		/// GameObject slots start null. A Unity object destroyed later also compares equal to null
		/// through Unity's == overload.
		/// </summary>
		public GameObject[,] btl_efe_obj_wep_aura = new GameObject[4,4];
		/// <summary>
		/// btl_chr_stat_counter, btl_stat_chk_start_cnt and btl_stat_chk_max_cnt each have twelve
		/// null rows. Each row's length is set when it is assigned, and nothing here makes the
		/// three tables' rows match.
		/// </summary>
		public sbyte[][] btl_chr_stat_counter = new sbyte[12][];
		public sbyte[][] btl_stat_chk_start_cnt = new sbyte[12][];
		public sbyte[][] btl_stat_chk_max_cnt = new sbyte[12][];
		public sbyte[] btl_chr_skill_tag = new sbyte[12];
		public sbyte[] btl_chr_now_wep_idx = new sbyte[4];
		/// <summary>
		/// btl_chr_brave_skl_pt and btl_up_damage hold a short per combatant, while btl_chr_lv is
		/// sbyte and stops at 127.
		/// </summary>
		public short[] btl_chr_brave_skl_pt = new short[12];
		public short[] btl_up_damage = new short[12];
		public sbyte[] btl_chr_lv = new sbyte[12];
		/// <summary>
		/// btl_mst_tag_thk, btl_mst_zoku and btl_mst_skl_tbl_no have six sbyte slots, the same
		/// count as btl_mst_thk, which is short.
		/// </summary>
		public sbyte[] btl_mst_tag_thk = new sbyte[6];
		public sbyte[] btl_mst_zoku = new sbyte[6];
		public sbyte[] btl_mst_skl_tbl_no = new sbyte[6];
		/// <summary>
		/// btl_ref_draw_time through now_rev_idx are twelve-slot sbyte tables, and the four bool
		/// tables below them share the same twelve slots.
		/// </summary>
		public sbyte[] btl_ref_draw_time = new sbyte[12];
		public sbyte[] skill_fore_use_flg = new sbyte[6];
		public sbyte[] btl_chr_vector = new sbyte[12];
		public sbyte[] over_kill_num = new sbyte[12];
		public sbyte[] btl_chr_ptn_chg_req = new sbyte[12];
		public sbyte[] renkei_atk_chr_idx = new sbyte[12];
		public sbyte[] skl_count = new sbyte[12];
		public sbyte[] now_rev_idx = new sbyte[12];
		public bool[] nor_atk_hit_flg = new bool[12];
		public bool[] nor_atk_cri_flg = new bool[12];
		public bool[] renkei_atk_hit_flg = new bool[12];
		public bool[] renkei_atk_clr_flg = new bool[12];
		public bool[,] btl_chr_use_wep_flg = new bool[4,4];
		/// <summary>
		/// brave_target_idx holds a short per combatant across twelve slots.
		/// </summary>
		public short[] brave_target_idx = new short[12];
		/// <summary>
		/// use_zoku_tbl has five shorts, and use_zoku_max is an int scalar.
		/// </summary>
		public short[] use_zoku_tbl = new short[5];
		/// <summary>
		/// The request tables below all have 30 rows, so a request index must stay in 0..29 for
		/// every one of them. The column count differs per table and is fixed at these values.
		/// </summary>
		public short[,] btl_chr_alpha_req = new short[30, 5];
		public short[,] btl_chr_color_req = new short[30, 7];
		public short[,] btl_chr_trans_req = new short[30, 6];
		/// <summary>
		/// Vector3 slots start at zero. Rows line up with btl_chr_trans_req, since both have 30
		/// rows.
		/// </summary>
		public Vector3[,] btl_chr_trans_reqf = new Vector3[30, 2];
		public short[,] btl_chr_rotate_req = new short[30, 4];
		/// <summary>
		/// Quaternion is a struct whose default is (0,0,0,0), not Quaternion.identity, so a slot
		/// read before it is written holds a zero quaternion rather than "no rotation".
		/// </summary>
		public Quaternion[,] btl_chr_rotate_reqf = new Quaternion[30, 2];
		public short[,] btl_chr_scale_req = new short[30, 6];
		/// <summary>
		/// btl_chr_pos_dat is rectangular [6,6], 36 floats that start at 0.
		/// </summary>
		public float[,] btl_chr_pos_dat = new float[6, 6];
		/// <summary>
		/// btl_chr_obj_size holds twelve Vector3 values, each (0,0,0) at start.
		/// </summary>
		public Vector3[] btl_chr_obj_size = new Vector3[12];
		/// <summary>
		/// btl_wep_trans has 30 slots, the same row count as the request tables above.
		/// </summary>
		public short[] btl_wep_trans = new short[30];
		/// <summary>
		/// btl_chr_senjyutu_set, btl_chr_ofs_y and btl_chr_ofs_x have four slots each.
		/// </summary>
		public short[] btl_chr_senjyutu_set = new short[4];
		public short[] btl_chr_ofs_y = new short[4];
		public short[] btl_chr_ofs_x = new short[4];
		/// <summary>
		/// req_dam_tbl_num is a flat int table that exists from the start, while the rows of
		/// req_dam_tbl begin null. A count stored here is kept apart from any row's Length.
		/// </summary>
		public int[] req_dam_tbl_num = new int[900];
		public short[][] req_dam_tbl = new short[900][];
		public short[] btl_tag_set_tbl = new short[900];
		/// <summary>
		/// btl_emy_skill has six null rows.
		/// </summary>
		public short[][] btl_emy_skill = new short[6][];
		/// <summary>
		/// btl_chr_death_turn carries the btl_chr_ prefix but has six slots, not twelve.
		/// </summary>
		public sbyte[] btl_chr_death_turn = new sbyte[6];
		public string[] btl_mon_name = new string[6];

		/// <summary>
		/// btl_chr_drain_damage holds an int per combatant, while btl_chr_ptn_cancel_cnt has only
		/// four slots.
		/// </summary>
		public int[] btl_chr_drain_damage = new int[12];
		public short[] btl_chr_ptn_cancel_cnt = new short[4];
		public short[] btl_chr_stat_chg_flg = new short[12];
		/// <summary>
		/// btl_chr_rijene_per, btl_chr_mrijene_per and btl_chr_nor_atk_plus are sbyte, so a value
		/// of 100 fits but 128 does not.
		/// </summary>
		public sbyte[] btl_chr_rijene_per = new sbyte[12];
		public sbyte[] btl_chr_mrijene_per = new sbyte[12];
		public sbyte[] btl_chr_nor_atk_plus = new sbyte[12];
		public short[] btl_mst_thk = new short[6];
		public sbyte[] hokaku_chr_idx = new sbyte[6];
		/// <summary>
		/// btl_act_que_time_cnt and btl_act_que_tbl_back match the twelve slots of btl_act_que_tbl,
		/// and keep_act_que_tbl is [12,2], holding two shorts per slot. btl_act_que_tbl_back is a
		/// separate array, so it receives values by Array.Copy, while plain assignment would alias
		/// the two names.
		/// </summary>
		public int[] btl_act_que_time_cnt = new int[12];
		public short[,] keep_act_que_tbl = new short[12,2];
		public short[] btl_act_que_tbl_back = new short[12];
		/// <summary>
		/// rnd_fever_kouka_tbl has four slots, while break_atk_wep_keep and break_wep_kouka_keep
		/// have six.
		/// </summary>
		public sbyte[] rnd_fever_kouka_tbl = new sbyte[4];
		public sbyte[] break_atk_wep_keep = new sbyte[6];
		public sbyte[] break_wep_kouka_keep = new sbyte[6];
		/// <summary>
		/// The emy_fever_ tables have six shorts each, and stan_skill_no has two.
		/// </summary>
		public short[] emy_fever_exp_up = new short[6];
		public short[] emy_fever_gold_up = new short[6];
		public short[] emy_fever_item_get = new short[6];
		public short[] emy_fever_r_item_get = new short[6];
		public short[] emy_fever_gr_item_get = new short[6];
		public short[] stan_skill_no = new short[2];
		/// <summary>
		/// The kp_ enemy flag tables share six bool slots that start false.
		/// </summary>
		public bool[] kp_leader_emy_flg = new bool[6];
		public bool[] kp_kachin_emy_flg = new bool[6];
		public bool[] kp_big_emy_flg = new bool[6];
		public bool[] kp_small_emy_flg = new bool[6];

		/// <summary>
		/// sbyte holds -128..127, so a byte value such as 200 is stored as -56; use &amp; 0xFF to
		/// get 0..255 back. The same applies to resDat, local_buff, any_buff and sys_save. This
		/// table takes 129,950 one-byte entries.
		/// </summary>
		public sbyte[] scr_data = new sbyte[129950];

		/// <summary>
		/// scr_label has 200 int slots, each starting at 0.
		/// </summary>
		public int[] scr_label = new int[200];
		/// <summary>
		/// scr_hensu and the mem_hensu tables all hold 4000 shorts, and the flag tables hold 2000
		/// sbytes each. Array.Copy between tables of the same kind therefore maps index to index
		/// with nothing cut off. short values are limited to -32768..32767.
		/// </summary>
		public short[] scr_hensu = new short[4000];
		public short[] mem_hensu = new short[4000];
		public sbyte[] scr_flg = new sbyte[2000];
		public sbyte[] mem_flg = new sbyte[2000];
		public short[] mem_hensu_q = new short[4000];
		public sbyte[] mem_flg_q = new sbyte[2000];
		public short[] mem_hensu_btl = new short[4000];
		public sbyte[] mem_flg_btl = new sbyte[2000];

		/// <summary>
		/// Movement state for 16 slots. Each [16][] table below needs a row allocated for a slot
		/// before that slot is indexed.
		/// </summary>
		public int[] MoveChr = new int[16];
		public int[] move_pos_idx = new int[16];
		public int[] move_pos_cnt = new int[16];
		public int[] move_lop_flg = new int[16];
		public int[] move_wait_time = new int[16];
		/// <summary>
		/// move_chr_spd_mem is a flat short table. Like MoveChr and the other flat int tables above
		/// it, it needs no row allocation.
		/// </summary>
		public short[] move_chr_spd_mem = new short[16];
		public short[][] move_pos_x = new short[16][];
		public short[][] move_pos_y = new short[16][];
		public short[][] move_spd = new short[16][];
		public short[][] move_wait = new short[16][];
		public sbyte[][] move_muki = new sbyte[16][];
		public sbyte[][] move_jmp = new sbyte[16][];
		public sbyte[][] move_pyon_cnt = new sbyte[16][];
		public int[][] move_flg_set = new int[16][];
		public int[][] move_flg_clr = new int[16][];
		public sbyte[][] move_pyon_rot = new sbyte[16][];
		public sbyte[][] move_ang = new sbyte[16][];
		public sbyte[][] move_ang_cnt = new sbyte[16][];
		public sbyte[][] move_alpha = new sbyte[16][];
		public sbyte[][] move_alpha_time = new sbyte[16][];
		public sbyte[][] move_pyon_rot_frame = new sbyte[16][];
		public sbyte[][] move_draw_ofx = new sbyte[16][];
		public sbyte[][] move_draw_ofy = new sbyte[16][];
		public sbyte[][] move_blend_add = new sbyte[16][];
		public sbyte[][] move_blend_add_cnt = new sbyte[16][];
		public sbyte[][] move_blend_add_time = new sbyte[16][];
		/// <summary>
		/// move_pos_z and move_zspd use int rows, while move_pos_x and move_pos_y use short rows.
		/// </summary>
		public int[][] move_pos_z = new int[16][];
		public int[][] move_zspd = new int[16][];
		/// <summary>
		/// move_alpha_obj through move_blend_add_spd are flat sixteen-slot tables that need no row
		/// allocation. move_blend_add_base is sbyte and the rest are int.
		/// </summary>
		public int[] move_alpha_obj = new int[16];
		public int[] move_alpha_now = new int[16];
		public int[] move_alpha_spd = new int[16];
		public sbyte[] move_blend_add_base = new sbyte[16];
		public int[] move_blend_add_cnt_max = new int[16];
		public int[] move_blend_add_cnt_now = new int[16];
		public int[] move_blend_add_spd = new int[16];

		/// <summary>
		/// The work tables are flat arrays of 20 entries, not jagged.
		/// </summary>
		public short[] wk_move_pos_x = new short[20];
		public short[] wk_move_pos_y = new short[20];
		public short[] wk_move_spd = new short[20];
		public short[] wk_move_wait = new short[20];
		public sbyte[] wk_move_muki = new sbyte[20];
		public sbyte[] wk_move_jmp = new sbyte[20];
		public sbyte[] wk_move_pyon_cnt = new sbyte[20];
		public int[] wk_move_flg_set = new int[20];
		public int[] wk_move_flg_clr = new int[20];
		public sbyte[] wk_move_pyon_rot = new sbyte[20];

		/// <summary>
		/// move_pru_cnt follows the sixteen null rows of the other move_ tables, and
		/// wk_move_pru_cnt follows the twenty flat slots of the wk_ tables.
		/// </summary>
		public sbyte[][] move_pru_cnt = new sbyte[16][];
		public sbyte[] wk_move_pru_cnt = new sbyte[20];

		public sbyte[] wk_move_ang = new sbyte[20];
		public sbyte[] wk_move_ang_cnt = new sbyte[20];
		public sbyte[] wk_move_alpha = new sbyte[20];
		public sbyte[] wk_move_alpha_time = new sbyte[20];
		public sbyte[] wk_move_pyon_rot_frame = new sbyte[20];
		public sbyte[] wk_move_draw_ofx = new sbyte[20];
		public sbyte[] wk_move_draw_ofy = new sbyte[20];
		public sbyte[] wk_move_blend_add = new sbyte[20];
		/// <summary>
		/// wk_move_blend_add_cnt and wk_move_blend_add_time have sixteen slots, not the twenty of
		/// wk_move_blend_add and the other wk_move_ tables. An index of 16..19 works on those
		/// tables but throws here.
		/// </summary>
		public sbyte[] wk_move_blend_add_cnt = new sbyte[16];
		public sbyte[] wk_move_blend_add_time = new sbyte[16];
		/// <summary>
		/// wk_move_pos_z and wk_move_zspd are int, unlike the short wk_move_pos_x and
		/// wk_move_pos_y.
		/// </summary>
		public int[] wk_move_pos_z = new int[20];
		public int[] wk_move_zspd = new int[20];

		/// <summary>
		/// time_stop_data has eight null rows, and time_stop_idx_max is an int scalar.
		/// </summary>
		public short[][] time_stop_data = new short[8][];
		/// <summary>
		/// tag_cur_pos holds 36 shorts, and tag_cur_pos_max is an int scalar.
		/// </summary>
		public short[] tag_cur_pos = new short[36];
		/// <summary>
		/// turn_command_set_chr has four short slots.
		/// </summary>
		public short[] turn_command_set_chr = new short[4];
		/// <summary>
		/// move_efe_para and move_snd_para have three levels with sixteen outer slots, while their
		/// wk_ partners have two levels with twenty. A wk_ row is therefore one level shallower
		/// than a move_ row.
		/// </summary>
		public sbyte[][][] move_efe_para = new sbyte[16][][];
		public sbyte[][] wk_move_efe_para = new sbyte[20][];
		public sbyte[][][] move_snd_para = new sbyte[16][][];
		public sbyte[][] wk_move_snd_para = new sbyte[20][];
		/// <summary>
		/// Three nested levels, each null until allocated. The outer 16 match the other move_
		/// tables, while the wk_move_ tables have 20 entries, so an index of 16..19 fits only the
		/// wk_move_ side.
		/// </summary>
		public short[][][][] move_fset_para = new short[16][][][];
		public short[][][] wk_move_fset_para = new short[20][][];
		public short[][][][] move_hset_para = new short[16][][][];
		public short[][][] wk_move_hset_para = new short[20][][];
		public short[][][][] move_cmd_para = new short[16][][][];
		public short[][][] wk_move_cmd_para = new short[20][][];
		/// <summary>
		/// move_ptn_num has sixteen null short rows, while wk_move_ptn_num is flat with twenty
		/// slots.
		/// </summary>
		public short[][] move_ptn_num = new short[16][];
		public short[] wk_move_ptn_num = new short[20];
		/// <summary>
		/// The four scr_btl_wait tables share four slots. scr_btl_wait and scr_btl_wait_chr are
		/// short, and the dat and label tables are int.
		/// </summary>
		public short[] scr_btl_wait = new short[4];
		public short[] scr_btl_wait_chr = new short[4];
		public int[] scr_btl_wait_dat = new int[4];
		public int[] scr_btl_wait_label = new int[4];

		/// <summary>
		/// scr_msg, bk_scr_msg and bk_a_msg have four slots that start null, the same count as
		/// a_msg and scr_msg_cnt.
		/// </summary>
		public string[] scr_msg = new string[4];
		public string[] bk_scr_msg = new string[4];
		public string[] bk_a_msg = new string[4];

		/// <summary>
		/// ret_idx has eight int slots.
		/// </summary>
		public int[] ret_idx = new int[8];

		/// <summary>
		/// uin_posi has four null short rows, and rnd_msg_tmp has four null strings.
		/// </summary>
		public short[][] uin_posi = new short[4][];
		public string[] rnd_msg_tmp = new string[4];

		/// <summary>
		/// tefe_lock_tbl holds 100 shorts, and tefe_lock_cnt is an int scalar.
		/// </summary>
		public short[] tefe_lock_tbl = new short[100];

		public short[][] top_msg_tbl = new short[30][];
		public string[] top_msg = new string[30];
		/// <summary>
		/// msg_num has ten ints, and msg_num_cnt is an int scalar.
		/// </summary>
		public int[] msg_num = new int[10];
		/// <summary>
		/// The msg_if_jmp_ tables share two slots. msg_if_jmp_lavel is int while
		/// msg_if_jmp_lavel_adr is short, so moving a value from the first to the second needs a
		/// cast.
		/// </summary>
		public int[] msg_if_jmp_map = new int[2];
		public int[] msg_if_jmp_lavel = new int[2];
		public int[] msg_if_jmp_x = new int[2];
		public int[] msg_if_jmp_y = new int[2];
		public int[] msg_if_jmp_muki = new int[2];
		public short[] msg_if_jmp_lavel_adr = new short[2];

		/// <summary>
		/// btl_que_chr_pos_ini, toki_btl_act_ring_ico and toki_btl_skl_use_select have twelve
		/// slots. The two toki_ tables are short, matching the scalars btl_act_ring_ico and
		/// btl_skl_use_select.
		/// </summary>
		public int[] btl_que_chr_pos_ini = new int[12];
		public short[] toki_btl_act_ring_ico = new short[12];
		public short[] toki_btl_skl_use_select = new short[12];

		/// <summary>
		/// The map character tables below share 200 slots. An index 0..199 selects one character
		/// across every gchr_ and mst_ array of length 200 here.
		/// </summary>
		public int[] gchr_atr_size_x = new int[200];
		public int[] gchr_atr_size_y = new int[200];

		public int[] gchr_flg = new int[200];
		public int[] gchr_flg2 = new int[200];
		/// <summary>
		/// gchr_x and gchr_y are short while gchr_z is int, and the same split holds for the old_,
		/// object_, bef_ and make_ positions. A z value past 32,767 fits, but an x or y value that
		/// large does not.
		/// </summary>
		public short[] gchr_x = new short[200];
		public short[] gchr_y = new short[200];
		public int[] gchr_z = new int[200];
		/// <summary>
		/// gchr_spd_x and gchr_spd_y are int, while gchr_spd and gchr_bas_spd are short.
		/// </summary>
		public int[] gchr_spd_x = new int[200];
		public int[] gchr_spd_y = new int[200];
		public short[] gchr_old_x = new short[200];
		public short[] gchr_old_y = new short[200];
		public int[] gchr_old_z = new int[200];
		public short[] gchr_stat_idx = new short[200];
		public short[] gchr_object_x = new short[200];
		public short[] gchr_object_y = new short[200];
		public int[] gchr_object_z = new int[200];

		public short[] gchr_bef_x = new short[200];
		public short[] gchr_bef_y = new short[200];
		public int[] gchr_bef_z = new int[200];

		public short[] gchr_dmg = new short[200];
		public short[] gchr_dam_acm = new short[200];
		public short[] gchr_str = new short[200];
		public short[] gchr_def = new short[200];
		public short[] gchr_change = new short[200];
		public short[] gchr_wait_cnt = new short[200];
		public short[] gchr_add_pru = new short[200];
		public short[] mst_mov_par1 = new short[200];
		public short[] mst_mov_par2 = new short[200];
		public short[] gchr_think_val = new short[200];
		public sbyte[] gchr_add_pru_cnt = new sbyte[200];
		public sbyte[] gchr_rot_add = new sbyte[200];
		public sbyte[] gchr_rot_muki = new sbyte[200];
		public sbyte[] gchr_image_num = new sbyte[200];
		public sbyte[] gchr_char_type = new sbyte[200];
		/// <summary>
		/// gchr_muki, gchr_move_muki, gchr_make_muki and gchr_muki_chg are all sbyte, so a value
		/// copies from one into another without a cast.
		/// </summary>
		public sbyte[] gchr_muki = new sbyte[200];
		public sbyte[] gchr_move_muki = new sbyte[200];
		public sbyte[] gchr_move_type = new sbyte[200];
		public sbyte[] gchr_bur_chr = new sbyte[200];
		public sbyte[] gchr_talk_flg = new sbyte[200];
		public sbyte[] gchr_spc = new sbyte[200];
		public sbyte[] gchr_atr_type = new sbyte[200];
		public sbyte[] gchr_alpha = new sbyte[200];
		public sbyte[] gchr_ofs_x = new sbyte[200];
		public sbyte[] gchr_ofs_y = new sbyte[200];
		public short[] gchr_make_x = new short[200];
		public short[] gchr_make_y = new short[200];
		public int[] gchr_make_z = new int[200];
		public short[] gchr_spd = new short[200];
		public sbyte[] gchr_ptn_cnt = new sbyte[200];
		public sbyte[] gchr_make_muki = new sbyte[200];
		public sbyte[] gchr_old_move = new sbyte[200];
		public sbyte[] gchr_think_cnt = new sbyte[200];
		public sbyte[] gchr_think_dat = new sbyte[200];
		public sbyte[] gchr_act_cnt = new sbyte[200];
		public sbyte[] gchr_muki_chg = new sbyte[200];
		public sbyte[] gchr_eve = new sbyte[200];
		public sbyte[] gchr_dam_cnt = new sbyte[200];
		public sbyte[] gchr_mtk_cnt = new sbyte[200];
		public sbyte[] gchr_atk_cnt = new sbyte[200];
		public sbyte[] gchr_out_cnt = new sbyte[200];
		public sbyte[] gchr_dam_sub = new sbyte[200];
		public sbyte[] gchr_weight = new sbyte[200];
		public sbyte[] gchr_dam_atb = new sbyte[200];
		public sbyte[] mst_nxt_stp = new sbyte[200];
		public sbyte[] mst_mov_typ = new sbyte[200];
		public sbyte[] mst_mov_tim = new sbyte[200];
		public sbyte[] gchr_fuk = new sbyte[200];
		public sbyte[] gchr_fuk_mode = new sbyte[200];
		public sbyte[] gchr_fuk_move_cnt = new sbyte[200];
		public sbyte[] gchr_ang_cnt = new sbyte[200];
		public sbyte[] gchr_ang_idx = new sbyte[200];
		public sbyte[] gchr_ang = new sbyte[200];
		public sbyte[] gchr_make_ang = new sbyte[200];
		/// <summary>
		/// gchr_hp_max and gchr_hp are both short, so comparing them needs no cast. A sum above
		/// 32,767 computed from gchr_hp wraps when it is cast back.
		/// </summary>
		public short[] gchr_hp_max = new short[200];
		public short[] gchr_bas_spd = new short[200];
		public sbyte[] gchr_rot_add_frame = new sbyte[200];
		public sbyte[] gchr_rot_add_frame_add = new sbyte[200];
		public sbyte[] gchr_rot_cnt = new sbyte[200];
		/// <summary>
		/// gchr_add_z and gchr_add_zspd are int, matching gchr_z.
		/// </summary>
		public int[] gchr_add_z = new int[200];
		public int[] gchr_add_zspd = new int[200];
		public sbyte[] gchr_stp_cnt = new sbyte[200];
		/// <summary>
		/// Jagged, so each character's height row is null until assigned, unlike the flat gchr_
		/// arrays around it.
		/// </summary>
		public sbyte[][] gchr_height = new sbyte[200][];
		public short[] gchr_hp = new short[200];
		/// <summary>
		/// gchr_blend_add_cnt and gchr_blend_add_num are sbyte, like gchr_alpha.
		/// </summary>
		public sbyte[] gchr_blend_add_cnt = new sbyte[200];
		public sbyte[] gchr_blend_add_num = new sbyte[200];

		/// <summary>
		/// The bup tables share three slots. bupOldNum is sbyte while bupNum is short, so copying
		/// across needs a cast, and (sbyte)300 gives 44.
		/// </summary>
		public short[] bupNum = new short[3];
		public short[] bupPosX = new short[3];
		public short[] bupPosY = new short[3];
		public sbyte[] bupOldNum = new sbyte[3];
		public sbyte[] bupImg = new sbyte[3];
		public short[] bupCnt = new short[3];
		public short[] bupChr = new short[3];

		/// <summary>
		/// face_type, mouth_type and their _sub tables share three sbyte slots, as does tere_type.
		/// </summary>
		public sbyte[] face_type = new sbyte[3];
		public sbyte[] mouth_type = new sbyte[3];
		public sbyte[] face_sub_type = new sbyte[3];
		public sbyte[] mouth_sub_type = new sbyte[3];

		/// <summary>
		/// mimic_idx_tbl has eight short slots.
		/// </summary>
		public short[] mimic_idx_tbl = new short[8];
		public sbyte[] tere_type = new sbyte[3];

		/// <summary>
		/// The warp tables share 120 slots, as do worp_x_ofs, worp_y_ofs and makWorpIdx.
		/// </summary>
		public sbyte[] worp_flg = new sbyte[120];
		/// <summary>
		/// worp_x and worp_y are short, while worp_x_ofs and worp_y_ofs are int. An offset added to
		/// a position is computed in int and needs a cast to be stored back into worp_x.
		/// </summary>
		public short[] worp_x = new short[120];
		public short[] worp_y = new short[120];
		/// <summary>
		/// worp_atr_size_x and worp_atr_size_y are int, the same type as worp_target_atr_size_x and
		/// worp_target_atr_size_y, so values move between them without a cast.
		/// </summary>
		public int[] worp_atr_size_x = new int[120];
		public int[] worp_atr_size_y = new int[120];
		public sbyte[] worp_image_num = new sbyte[120];
		public sbyte[] worp_muki = new sbyte[120];
		public sbyte[] worp_height = new sbyte[120];
		public sbyte[] worp_para_cnt = new sbyte[120];
		/// <summary>
		/// Per-warp parameter rows start null. worp_para_cnt is stored separately from the row, so
		/// nothing here ties a count to the row's Length.
		/// </summary>
		public int[][] worp_para = new int[120][];
		public sbyte[] worp_map_name = new sbyte[120];
		public sbyte[] worp_bit_num = new sbyte[120];
		public int[] worp_target_atr_size_x = new int[120];
		public int[] worp_target_atr_size_y = new int[120];

		/// <summary>
		/// kibako_open_chr_flg has six bools, while btl_req_wait_time, stan_chk_flg, disp_pri_tbl
		/// and btl_req_wait_time_chk have twelve slots.
		/// </summary>
		public bool[] kibako_open_chr_flg = new bool[6];
		public sbyte[] btl_req_wait_time = new sbyte[12];
		public sbyte[] stan_chk_flg = new sbyte[12];
		public int[] disp_pri_tbl = new int[12];
		public bool[] btl_req_wait_time_chk = new bool[12];

		/// <summary>
		/// menu_title starts as an empty string, so its Length is 0 before any write.
		/// </summary>
		public string menu_title = "";
		/// <summary>
		/// Each mak index table has an int scalar of matching name: makFlgIdx (200) has makFlgCnt,
		/// makWorpIdx (120) has makWorpCnt, makMstIdx (10) has makMstCnt, makObjIdx (60) has
		/// makObjCnt and makMedalIdx (1) has makMedalCnt. makParDat has 64 slots beside makParCnt.
		/// Indexing with a value equal to the table length throws.
		/// </summary>
		public int[] makFlgIdx =new int[200];
		public int[] makWorpIdx = new int[120];
		public int[] makMstIdx = new int[10];
		public int[] makObjIdx = new int[60];
		public int[] makMedalIdx = new int[1];
		public int[] makParDat = new int[64];

		/// <summary>
		/// scr_msg_cnt has four ints, the same count as scr_msg.
		/// </summary>
		public int[] scr_msg_cnt = new int[4];
		/// <summary>
		/// code_put_work and code_put_work_str share ten slots, and the strings start null.
		/// </summary>
		public int[] code_put_work= new int[10];
		public string[] code_put_work_str = new string[10];
		/// <summary>
		/// menu_one_page_data starts with 450 null strings.
		/// </summary>
		public string[] menu_one_page_data = new string[450];

		/// <summary>
		/// tenparasansa_flg has four bools.
		/// </summary>
		public bool[] tenparasansa_flg = new bool[4];

		/// <summary>
		/// This table is byte, unlike the sbyte tables around it, so values run 0..255 and never
		/// read as negative.
		/// </summary>
		public byte[] boost_num_tbl = new byte[20];
		/// <summary>
		/// The efe_buff_ tables share 100 slots, with one index per entry across all of them.
		/// </summary>
		public short[] efe_buff_data_efe_no = new short[100];
		public short[] efe_buff_data_efe_file_no = new short[100];
		public sbyte[] efe_buff_data_wait_cnt = new sbyte[100];
		public sbyte[] efe_buff_data_end_flg = new sbyte[100];
		public sbyte[] efe_buff_data_efe_ani_end_idx = new sbyte[100];
		public sbyte[] efe_buff_data_mode = new sbyte[100];
		public sbyte[] efe_buff_data_act_mode = new sbyte[100];
		public short[] efe_buff_data_mk_wait = new short[100];
		public Vector3[] efe_buff_hatudou_pos = new Vector3[100];
		public Vector3[] efe_buff_target_pos = new Vector3[100];

		/// <summary>
		/// area_emy_idx_tbl has six sbyte slots.
		/// </summary>
		public sbyte[] area_emy_idx_tbl = new sbyte[6];

		/// <summary>
		/// Each slot already holds a StringBuilder, so Append works at once without a null check.
		/// </summary>
		public System.Text.StringBuilder[] a_msg = {
			new System.Text.StringBuilder(),
			new System.Text.StringBuilder(),
			new System.Text.StringBuilder(),
			new System.Text.StringBuilder()
		};

		/// <summary>
		/// tokkou_exec_idx has six shorts, and opt_sound_chg_flg has three sbytes.
		/// </summary>
		public short[] tokkou_exec_idx = new short[6];
		public sbyte[] opt_sound_chg_flg = new sbyte[3];
		/// <summary>
		/// The map_top_obj_ tables share 400 slots.
		/// </summary>
		public sbyte[] map_top_obj_use = new sbyte[400];
		public int[] map_top_obj_x = new int[400];
		public int[] map_top_obj_y = new int[400];
		public int[] map_top_obj_ptn = new int[400];
		public int[] map_top_obj_spdx = new int[400];
		public int[] map_top_obj_spdy = new int[400];
		public int[] map_top_obj_time = new int[400];
		public short[] map_top_obj_alpha = new short[400];
		public short[] map_top_obj_work = new short[400];
		/// <summary>
		/// The title_bg_ tables share ten slots. title_bg_use is sbyte and the rest are int.
		/// </summary>
		public int[] title_bg_x = new int[10];
		public int[] title_bg_y = new int[10];
		public sbyte[] title_bg_use = new sbyte[10];
		public int[] title_bg_spd = new int[10];
		/// <summary>
		/// kakoi_num has five ints, beside the int scalar kakoi_cnt.
		/// </summary>
		public int[] kakoi_num = new int[5];
		/// <summary>
		/// The kotei_flo_ tables share sixteen short slots, and kotei_flo_cnt is the int scalar
		/// beside them.
		/// </summary>
		public short[] kotei_flo_num = new short[16];
		public short[] kotei_flo_x = new short[16];
		public short[] kotei_flo_y = new short[16];
		public short[] kotei_flo_sx = new short[16];
		public short[] kotei_flo_sy = new short[16];
		/// <summary>
		/// The top_draw_ tables share 30 slots, as do top_msg and top_msg_tbl.
		/// </summary>
		public int[] top_draw_idx = new int[30];
		public int[] top_draw_x = new int[30];
		public int[] top_draw_y = new int[30];
		public short[] top_draw_pat = new short[30];
		public int[] top_draw_alpha = new int[30];
		public int[] top_draw_rgb_alpha = new int[30];
		public int[] top_draw_kage = new int[30];
		public short[] top_draw_mode = new short[30];
		public short[] top_draw_img_mode = new short[30];
		/// <summary>
		/// kakin_hensu holds twenty shorts, with the same -32768..32767 limit as scr_hensu.
		/// </summary>
		public short[] kakin_hensu = new short[20];
		/// <summary>
		/// keep_msg_game has three shorts, and menu_move_time has ten ints.
		/// </summary>
		public short[] keep_msg_game = new short[3];
		public int[] menu_move_time = new int[10];

		/// <summary>
		/// eat_keep_data is [6,2], two ints per row across six rows, and eat_keep_max is an int
		/// scalar.
		/// </summary>
		public int[,] eat_keep_data = new int[6, 2];
		/// <summary>
		/// custom_idx_list has three shorts while custom_exp_list has 96 ints. slot_param_mode and
		/// slot_param_lv share two slots.
		/// </summary>
		public short[] custom_idx_list = new short[3];
		public short[] slot_param_mode = new short[2];
		public short[] slot_param_lv = new short[2];
		public int[] custom_exp_list = new int[96];
		/// <summary>
		/// tbox_wep_param has seven slots, efe_pos three, mst_no_keep_tbl six and
		/// sel_window_enable_tbl fifteen.
		/// </summary>
		public short[] tbox_wep_param = new short[7];
		public int[] efe_pos = new int[3];
		public short[] mst_no_keep_tbl = new short[6];
		public sbyte[] sel_window_enable_tbl = new sbyte[15];
		/// <summary>
		/// skill_gousei has two slots and generate_data has seven.
		/// </summary>
		public short[] skill_gousei = new short[2];
		public short[] generate_data = new short[7];
		/// <summary>
		/// renzoku_wep_rare_save (short) and renzoku_wep_idx_save (int) share eleven slots.
		/// </summary>
		public short[] renzoku_wep_rare_save = new short[11];
		public int[] renzoku_wep_idx_save = new int[11];
		/// <summary>
		/// bunkai_item_no and bunkai_item_num share 14 slots, the same count as the getItem tables.
		/// </summary>
		public short[] bunkai_item_no = new short[14];
		public short[] bunkai_item_num = new short[14];
		/// <summary>
		/// kantei_data has three short slots.
		/// </summary>
		public short[] kantei_data = new short[3];

		/// <summary>
		/// map_data and map_data_put have 256 null int rows, and map_atr_cnt and map_dat_height
		/// have 256 null sbyte rows, the same outer count as map_emy_data.
		/// </summary>
		public int[][] map_data = new int[256][];
		public int[][] map_data_put = new int[256][];
		public sbyte[][] map_atr_cnt = new sbyte[256][];
		public sbyte[][] map_dat_height = new sbyte[256][];

		/// <summary>
		/// The ply_fmov_ tables share two slots. ply_fmov_muki is sbyte and the rest are int.
		/// </summary>
		public int[] ply_fmov_x = new int[2];
		public int[] ply_fmov_y = new int[2];
		public int[] ply_fmov_spd = new int[2];
		public int[] ply_fmov_spd_x = new int[2];
		public int[] ply_fmov_spd_y = new int[2];
		public sbyte[] ply_fmov_muki = new sbyte[2];
		/// <summary>
		/// suberi_key and chr_ptn_lock are long like the joy fields, so a joy mask stores into a
		/// slot without a cast.
		/// </summary>
		public long[] suberi_key = new long[2];
		public long[] chr_ptn_lock = new long[2];
		/// <summary>
		/// chr_ptn_lock_wait, ply_spd_chg and ply_dam have two short slots each.
		/// </summary>
		public short[] chr_ptn_lock_wait = new short[2];
		public short[] ply_spd_chg = new short[2];
		public short[] ply_dam = new short[2];
		/// <summary>
		/// ply_pos_buf and bk_ply_pos_buf each have twelve null rows. Because the elements are
		/// references, Array.Copy of the outer array copies only the row references, after which
		/// both tables share the same rows.
		/// </summary>
		public short[][] ply_pos_buf = new short[12][];
		public short[][] bk_ply_pos_buf = new short[12][];
		/// <summary>
		/// ply_sub_jmp_pos has six short slots.
		/// </summary>
		public short[] ply_sub_jmp_pos = new short[6];
		/// <summary>
		/// v2_scr_now_x through v2_old_scr_y use the same two-slot index as the other v2_ tables.
		/// </summary>
		public int[] v2_scr_now_x = new int[2];
		public int[] v2_scr_now_y = new int[2];
		public int[] v2_add_scr_x = new int[2];
		public int[] v2_add_scr_y = new int[2];
		public int[] v2_old_scr_x = new int[2];
		public int[] v2_old_scr_y = new int[2];
		public int[] worp_x_ofs = new int[120];
		public int[] worp_y_ofs = new int[120];
		/// <summary>
		/// lift_chr_num and lift_chr_flg share ten int slots.
		/// </summary>
		public int[] lift_chr_num = new int[10];
		public int[] lift_chr_flg = new int[10];
		/// <summary>
		/// The gchr_up_disp_ tables share eight short slots and sit beside the int scalar
		/// gchr_up_disp_cnt.
		/// </summary>
		public short[] gchr_up_disp_img = new short[8];
		public short[] gchr_up_disp_pat = new short[8];
		public short[] gchr_up_disp_x = new short[8];
		public short[] gchr_up_disp_y = new short[8];
		public short[] gchr_up_disp_pri = new short[8];
		public short[] gchr_up_disp_alp = new short[8];
		public short[] gchr_up_disp_zom = new short[8];
		/// <summary>
		/// bom_act_mov_pos, bom_act_mov_sub, throw_chk_pos and the ply_efe_zan_ tables have two
		/// slots each.
		/// </summary>
		public short[] bom_act_mov_pos = new short[2];
		public short[] bom_act_mov_sub = new short[2];
		public short[] throw_chk_pos = new short[2];
		public short[] ply_efe_zan_x = new short[2];
		public short[] ply_efe_zan_y = new short[2];
		public sbyte[] ply_efe_zan_vec = new sbyte[2];
		/// <summary>
		/// ply_rec_hp through ply_fsh_mpCnt share two slots. The hp and mp amounts are short, and
		/// the Cnt tables are sbyte.
		/// </summary>
		public short[] ply_rec_hp = new short[2];
		public short[] ply_rec_mp = new short[2];
		public short[] ply_rec_hpDec = new short[2];
		public short[] ply_rec_mpDec = new short[2];
		public sbyte[] ply_rec_hpCnt = new sbyte[2];
		public sbyte[] ply_rec_mpCnt = new sbyte[2];
		public sbyte[] ply_fsh_hpCnt = new sbyte[2];
		public sbyte[] ply_fsh_mpCnt = new sbyte[2];

		/// <summary>
		/// chr_eve_pos_fall_x and chr_eve_pos_fall_y have two short slots, matching the short type
		/// of chr_eve_pos_x and chr_eve_pos_y.
		/// </summary>
		public short[] chr_eve_pos_fall_x = new short[2];
		public short[] chr_eve_pos_fall_y = new short[2];
		/// <summary>
		/// ply_act_mov_pos and ply_act_mov_sub have six shorts, while oldMapX and oldMapY have two
		/// ints.
		/// </summary>
		public short[] ply_act_mov_pos = new short[6];
		public short[] ply_act_mov_sub = new short[6];
		public int[] oldMapX = new int[2];
		public int[] oldMapY = new int[2];
		/// <summary>
		/// mst_eve_thk (sbyte), mst_eve_num (int) and mst_eve_pat (int) share twenty slots.
		/// </summary>
		public sbyte[] mst_eve_thk = new sbyte[20];
		public int[] mst_eve_num = new int[20];
		public int[] mst_eve_pat = new int[20];
		/// <summary>
		/// The brk_ tables share ten slots. brk_hit_atr and brk_hit_cnt are sbyte, and brk_chr_x
		/// and brk_chr_y are short.
		/// </summary>
		public sbyte[] brk_hit_atr = new sbyte[10];
		public sbyte[] brk_hit_cnt = new sbyte[10];
		public short[] brk_chr_x = new short[10];
		public short[] brk_chr_y = new short[10];
		/// <summary>
		/// ply_slw_efe_cnt, ply_slw_cnt and ply_rep_pos_flg have two slots each.
		/// </summary>
		public sbyte[] ply_slw_efe_cnt = new sbyte[2];
		public int[] ply_slw_cnt = new int[2];
		public short[] ply_rep_pos_flg = new short[2];
		/// <summary>
		/// sikake_num and sikake_chk_y have two slots, and hako_nose_chr has two null rows.
		/// </summary>
		public sbyte[] sikake_num = new sbyte[2];
		public short[] sikake_chk_y = new short[2];
		public sbyte[][] hako_nose_chr = new sbyte[2][];
		/// <summary>
		/// The itemDsp tables share 8 slots.
		/// </summary>
		public sbyte[] itemDspTch = new sbyte[8];
		public short[] itemDspCnt = new short[8];
		public short[] itemDspEfe = new short[8];
		public short[] itemDspIdx = new short[8];
		public int[] itemDspPosX = new int[8];
		public int[] itemDspPosY = new int[8];
		public int[] itemDspBseX = new int[8];
		public int[] itemDspBseY = new int[8];
		public short[] itemDspSpdX = new short[8];
		public short[] itemDspSpdY = new short[8];
		/// <summary>
		/// atrWlk, atrWlkCnt and chgWlk share 600 slots.
		/// </summary>
		public short[] atrWlk = new short[600];
		public short[] atrWlkCnt = new short[600];
		public short[] chgWlk = new short[600];
		/// <summary>
		/// The four _fall tables have two int slots each, beside the int scalars draw_chr_line,
		/// draw_chr_zoom, draw_chr_zoom_idx and draw_fall_line.
		/// </summary>
		public int[] draw_chr_line_fall = new int[2];
		public int[] draw_chr_zoom_fall = new int[2];
		public int[] draw_chr_zoom_idx_fall = new int[2];
		public int[] draw_fall_line_fall = new int[2];
		/// <summary>
		/// Every tama_ table has a single slot, so 0 is the only valid index.
		/// </summary>
		public int[] tama_sch = new int[1];
		public int[] tama_ofs_chr = new int[1];
		public int[] tama_flg = new int[1];
		public int[] tama_x = new int[1];
		public int[] tama_y = new int[1];
		public int[] tama_spd = new int[1];
		public int[] tama_spd_x = new int[1];
		public int[] tama_spd_y = new int[1];
		public int[] tama_spd_add = new int[1];
		public int[] tama_han = new int[1];
		public int[] tama_han_add = new int[1];
		public int[] tama_zan_x = new int[1];
		public int[] tama_zan_y = new int[1];
		public int[] tama_zan2_x = new int[1];
		public int[] tama_zan2_y = new int[1];
		public int[] tama_bef_zan_x = new int[1];
		public int[] tama_bef_zan_y = new int[1];
		public int[] tama_bef_zan2_x = new int[1];
		public int[] tama_bef_zan2_y = new int[1];
		/// <summary>
		/// tama_zof_x through tama_data are short, while tama_x, tama_y and the speed fields are
		/// int. Storing an int value into one of the short tables needs a cast that keeps only 16
		/// bits.
		/// </summary>
		public short[] tama_zof_x = new short[1];
		public short[] tama_zof_y = new short[1];
		public short[] tama_size_x = new short[1];
		public short[] tama_size_y = new short[1];
		public short[] tama_str = new short[1];
		public short[] tama_tim = new short[1];
		public short[] tama_deg = new short[1];
		public short[] tama_deg_add = new short[1];
		public short[] tama_near_search_deg = new short[1];
		public short[] tama_img = new short[1];
		public short[] tama_img_pat = new short[1];
		public short[] tama_img_pat_base = new short[1];
		public short[] tama_zan_pat = new short[1];
		public short[] tama_zan_pat2 = new short[1];
		public short[] tama_next_spd = new short[1];
		public short[] tama_next_deg = new short[1];
		public short[] tama_wait = new short[1];
		public short[] tama_life_cnt = new short[1];
		public short[] tama_make_chr = new short[1];
		public short[] tama_alpha = new short[1];
		public short[] tama_zoom = new short[1];
		public short[] tama_search_wait = new short[1];
		public short[] tama_search_dis = new short[1];
		public short[] tama_think_wait = new short[1];
		public short[] tama_data = new short[1];
		/// <summary>
		/// tama_map_not_hit_cnt through tama_next_fre are sbyte, each with its single slot.
		/// </summary>
		public sbyte[] tama_map_not_hit_cnt = new sbyte[1];
		public sbyte[] tama_cnt = new sbyte[1];
		public sbyte[] tama_near_search_cnt = new sbyte[1];
		public sbyte[] tama_lv = new sbyte[1];
		public sbyte[] tama_efe = new sbyte[1];
		public sbyte[] tama_blink = new sbyte[1];
		public sbyte[] tama_height = new sbyte[1];
		public sbyte[] tama_ani_cnt = new sbyte[1];
		public sbyte[] tama_next = new sbyte[1];
		public sbyte[] tama_next_cnt = new sbyte[1];
		/// <summary>
		/// An index of 1 or -1 on any tama_ table throws IndexOutOfRangeException.
		/// </summary>
		public sbyte[] tama_next_fre = new sbyte[1];
	}
}
