using UnityEngine;

public partial class gameSystem{
	public partial class GameLib{
		/// <summary>
		/// GameLib is partial, so these field names are shared with every other part of the class
		/// and cannot be declared again there.
		/// </summary>
		public sbyte[] local_buff = new sbyte[1024];
		public string[] soft_label = new string[2];

		public sbyte[] menu_return = new sbyte[2];
		public sbyte[] menu_end = new sbyte[2];
		public sbyte[] c_menu_return = new sbyte[2];

		public long[] _joyCnterOld = new long[6];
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
		public string[] scr_keep_msg = new string[50];
		public int[] scr_keep_msg_line = new int[5];
		public short[] scr_keep_name_idx = new short[50];
		public int[] scr_msg_draw_flg = new int[5];
		public sbyte[] sys_save = new sbyte[256];

		/// <summary>
		/// The per-combatant tables in this class have 12 slots, and one index names the same
		/// combatant in each, so it must be 0..11. Tables of length 6 or 4 accept a narrower range,
		/// and a combatant index valid here can overrun them.
		/// </summary>
		public short[] btl_act_que_tbl = new short[12];
		public short[] btl_chr_pos = new short[12];
		public short[] btl_chr_area = new short[12];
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

		public short[][] scr_stop = new short[50][];
		public string[] any_str = new string[4];
		/// <summary>
		/// Both start as empty strings, not null.
		/// </summary>
		public string diaStr = "";
		public string diaSubStr = "";

		public short[] all_ptn = new short[4724];
		public short[] all_idx = new short[1181];

		public sbyte[] img_type_tbl = new sbyte[74 ];
		public sbyte[] resDat = new sbyte[1200];
		public short[] efe_draw_slide_x = new short[32];
		public short[] efe_draw_slide_spd = new short[32];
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

		public sbyte[][] map_worp = new sbyte[102][];

		public short[] tmp_hensu = new short[363];
		/// <summary>
		/// Three slots, each null until given an array. sav_tmp_dat_name has the same three.
		/// </summary>
		public short[][] sav_tmp_dat = new short[3][];
		public string[][] sav_tmp_dat_name = new string[3][];

		public short[] bh_item_list = new short[80];
		public sbyte[,] aura_dam_up_num = new sbyte[4, 4];
		public sbyte[] auto_brain_hosei_chk = new sbyte[4];
		public sbyte[] brain_action_time = new sbyte[4];
		public short[] btbg_act_koma = new short[20];
		public string[] ply_name_tbl = new string[8];
		public sbyte[,] job_brain_tbl = new sbyte[6, 14];
		public sbyte[] sort_chr_tbl = new sbyte[4];
		public short[] input_name = new short[10];
		public sbyte[][] map_item_max_keep_tbl = new sbyte[4][];
		public sbyte[] tbox_map_idx_tbl = new sbyte[32];

		public short[][] map_mon_put_dat = new short[6][];
		public short[] map_mon_use_img = new short[3];
		public short[][] map_mon_pat_tbl = new short[3][];
		public short[] btl_emy_lv = new short[6];
		
		public int[][] monster_dat_tbl = new int[6][];
		public int[] monster_dat_tbl_uni = new int[22];
		public short[] now_monster_group_tbl = new short[6];
		public int[] efe_para_fix = new int[4];
		public int[] e_pos = new int[2];

		public short[][] _tex_size = new short[300][];
	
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
		public short[,] keep_wep_tbl = new short[6, 4];
		public short[] keep_amr_tbl = new short[6];
		public short[] keep_ace_tbl = new short[6];
		public int[] ret_btl_pha = new int[5];
		/// <summary>
		/// sbyte caps at 127. C# arithmetic is unchecked by default, so 127 + 1 stored back wraps
		/// to -128.
		/// </summary>
		public sbyte[] atk_minutes = new sbyte[12];
		public sbyte[] atk_second = new sbyte[12];

		public int[][] draw_2d_req_efe_tbl = new int[10][];

		public short[] steal_item_no = new short[6];
		public short[] btl_emy_no = new short[6];
		public short[] takara_spd = new short[6];
		public short[] takara_item_idx = new short[6];
		public short[] takara_item_idx_kp = new short[6];
		public bool[] takara_kara_flg = new bool[6];
		public bool[] takara_kara_flg_kp = new bool[6];
		public short[][] btl_get_skill = new short[4][];
		public short[] get_mon_img_idx = new short[2];

		public short[] mon_set_area_tbl = new short[6];
		public sbyte[] req_sound = new sbyte[2];
		public sbyte[][] lvup_cnt = new sbyte[4][];
		public sbyte[][] lvup_ani = new sbyte[4][];
		public sbyte[] get_skill_tbl_idx = new sbyte[4];
		public sbyte[] kabaware_chr_idx = new sbyte[4];
		public sbyte[] btl_berserker_time = new sbyte[4];
		public sbyte[][] btl_mon_ev_cnt = new sbyte[6][];
		/// <summary>
		/// Two levels start null. Both btl_dam_moji[i] and btl_dam_moji[i][j] need their own
		/// allocation before use. The 900 outer slots match req_dam_tbl_num, req_dam_tbl and
		/// btl_tag_set_tbl.
		/// </summary>
		public sbyte[][][] btl_dam_moji = new sbyte[900][][];
		public sbyte[] eishou_efe_buf_keep = new sbyte[4];
		public sbyte[] btl_emy_atk_tag = new sbyte[6];
		public sbyte[] keep_chr_narabi = new sbyte[4];
		public sbyte[] stat_icon_draw_time = new sbyte[6];

		public bool[][] steal_end_chk = new bool[6][];
		public bool[][] btl_mon_ev_chk = new bool[6][];
		public bool[] death_dam_req_flg = new bool[4];
		public bool[] action_two_flg = new bool[12];
		public bool[] buki_kouka_chk_flg = new bool[12];
		public bool[] dam_bar_write_flg = new bool[6];
		public bool[] dam_tenmetu_flg = new bool[6];
		public sbyte[] tag_lock_idx = new sbyte[6];
		public string[] steal_msg = new string[6];
		public short[] steal_wep_set_idx = new short[6];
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
		public int[] btl_chr_flg = new int[12];
		public int[] btl_chr_flg2 = new int[12];
		public int[] btl_chr_flg3 = new int[12];
		public int[] dam_keep_tbl = new int[12];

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
		public int[] btl_chr_stat = new int[12];
		public short[] btl_chr_size = new short[12];
		public short[] btl_chr_turn = new short[12];
		public short[] btl_chr_skill = new short[12];	// 専門スキル
		public short[] btl_chr_img_no = new short[12];
		public short[] btl_chr_col_no = new short[12];
		public short[] btl_chr_img_idx = new short[12];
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
		public short[] btl_chr_str_keep = new short[12];
		public short[] btl_chr_def_keep = new short[12];
		public short[] btl_chr_mnd_keep = new short[12];
		public short[] btl_chr_mdef_keep = new short[12];
		public short[] btl_chr_agl_keep = new short[12];
		public short[] btl_chr_width = new short[12];
		public short[] btl_chr_height = new short[12];	// サイズの高さ
		public float[] btl_chr_pos_ofsz = new float[12];
		public short[] btl_chr_alpha = new short[12];
		public float[] btl_chr_alpha_now = new float[12];
		public float[,] btl_chr_col = new float[12,3];
		/// <summary>
		/// Rectangular arrays: all 12×3 floats exist from the start, with no null rows. Scale
		/// entries start at 0, which collapses an object to nothing if applied before being set.
		/// </summary>
		public float[,] btl_chr_scale = new float[12,3];
		public float[,] btl_chr_scale_kp = new float[12,3];
		public short[] emy_req_use_item = new short[6];
		public short[] btl_chr_ptn_chg = new short[12];
		public short[] btl_dram_draw_idx = new short[12];
		public GameObject[] btl_efe_obj_id = new GameObject[8];
		public GameObject[] btl_efe_obj_id_emy = new GameObject[6];
		public GameObject[] btl_efe_obj_id_tag = new GameObject[10];
		public GameObject[] btl_efe_obj_id_ijou = new GameObject[8];
		/// <summary>
		/// GameObject slots start null. A Unity object destroyed later also compares equal to null
		/// through Unity's == overload.
		/// </summary>
		public GameObject[,] btl_efe_obj_wep_aura = new GameObject[4,4];
		public sbyte[][] btl_chr_stat_counter = new sbyte[12][];
		public sbyte[][] btl_stat_chk_start_cnt = new sbyte[12][];
		public sbyte[][] btl_stat_chk_max_cnt = new sbyte[12][];
		public sbyte[] btl_chr_skill_tag = new sbyte[12];
		public sbyte[] btl_chr_now_wep_idx = new sbyte[4];
		public short[] btl_chr_brave_skl_pt = new short[12];
		public short[] btl_up_damage = new short[12];
		public sbyte[] btl_chr_lv = new sbyte[12];
		public sbyte[] btl_mst_tag_thk = new sbyte[6];
		public sbyte[] btl_mst_zoku = new sbyte[6];
		public sbyte[] btl_mst_skl_tbl_no = new sbyte[6];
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
		public short[] brave_target_idx = new short[12];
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
		public float[,] btl_chr_pos_dat = new float[6, 6];
		public Vector3[] btl_chr_obj_size = new Vector3[12];
		public short[] btl_wep_trans = new short[30];
		public short[] btl_chr_senjyutu_set = new short[4];
		public short[] btl_chr_ofs_y = new short[4];
		public short[] btl_chr_ofs_x = new short[4];
		public int[] req_dam_tbl_num = new int[900];
		public short[][] req_dam_tbl = new short[900][];
		public short[] btl_tag_set_tbl = new short[900];
		public short[][] btl_emy_skill = new short[6][];
		public sbyte[] btl_chr_death_turn = new sbyte[6];
		public string[] btl_mon_name = new string[6];

		public int[] btl_chr_drain_damage = new int[12];
		public short[] btl_chr_ptn_cancel_cnt = new short[4];
		public short[] btl_chr_stat_chg_flg = new short[12];
		public sbyte[] btl_chr_rijene_per = new sbyte[12];
		public sbyte[] btl_chr_mrijene_per = new sbyte[12];
		public sbyte[] btl_chr_nor_atk_plus = new sbyte[12];
		public short[] btl_mst_thk = new short[6];
		public sbyte[] hokaku_chr_idx = new sbyte[6];
		public int[] btl_act_que_time_cnt = new int[12];
		public short[,] keep_act_que_tbl = new short[12,2];
		public short[] btl_act_que_tbl_back = new short[12];
		public sbyte[] rnd_fever_kouka_tbl = new sbyte[4];
		public sbyte[] break_atk_wep_keep = new sbyte[6];
		public sbyte[] break_wep_kouka_keep = new sbyte[6];
		public short[] emy_fever_exp_up = new short[6];
		public short[] emy_fever_gold_up = new short[6];
		public short[] emy_fever_item_get = new short[6];
		public short[] emy_fever_r_item_get = new short[6];
		public short[] emy_fever_gr_item_get = new short[6];
		public short[] stan_skill_no = new short[2];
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
		public int[][] move_pos_z = new int[16][];
		public int[][] move_zspd = new int[16][];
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
		public sbyte[] wk_move_blend_add_cnt = new sbyte[16];
		public sbyte[] wk_move_blend_add_time = new sbyte[16];
		public int[] wk_move_pos_z = new int[20];
		public int[] wk_move_zspd = new int[20];

		public short[][] time_stop_data = new short[8][];
		public short[] tag_cur_pos = new short[36];
		public short[] turn_command_set_chr = new short[4];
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
		public short[][] move_ptn_num = new short[16][];
		public short[] wk_move_ptn_num = new short[20];
		public short[] scr_btl_wait = new short[4];
		public short[] scr_btl_wait_chr = new short[4];
		public int[] scr_btl_wait_dat = new int[4];
		public int[] scr_btl_wait_label = new int[4];

		public string[] scr_msg = new string[4];
		public string[] bk_scr_msg = new string[4];
		public string[] bk_a_msg = new string[4];

		public int[] ret_idx = new int[8];

		public short[][] uin_posi = new short[4][];
		public string[] rnd_msg_tmp = new string[4];

		public short[] tefe_lock_tbl = new short[100];

		public short[][] top_msg_tbl = new short[30][];
		public string[] top_msg = new string[30];
		public int[] msg_num = new int[10];
		public int[] msg_if_jmp_map = new int[2];
		public int[] msg_if_jmp_lavel = new int[2];
		public int[] msg_if_jmp_x = new int[2];
		public int[] msg_if_jmp_y = new int[2];
		public int[] msg_if_jmp_muki = new int[2];
		public short[] msg_if_jmp_lavel_adr = new short[2];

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
		public short[] gchr_x = new short[200];
		public short[] gchr_y = new short[200];
		public int[] gchr_z = new int[200];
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
		public short[] gchr_hp_max = new short[200];
		public short[] gchr_bas_spd = new short[200];
		public sbyte[] gchr_rot_add_frame = new sbyte[200];
		public sbyte[] gchr_rot_add_frame_add = new sbyte[200];
		public sbyte[] gchr_rot_cnt = new sbyte[200];
		public int[] gchr_add_z = new int[200];
		public int[] gchr_add_zspd = new int[200];
		public sbyte[] gchr_stp_cnt = new sbyte[200];
		/// <summary>
		/// Jagged, so each character's height row is null until assigned, unlike the flat gchr_
		/// arrays around it.
		/// </summary>
		public sbyte[][] gchr_height = new sbyte[200][];
		public short[] gchr_hp = new short[200];
		public sbyte[] gchr_blend_add_cnt = new sbyte[200];
		public sbyte[] gchr_blend_add_num = new sbyte[200];

		public short[] bupNum = new short[3];
		public short[] bupPosX = new short[3];
		public short[] bupPosY = new short[3];
		public sbyte[] bupOldNum = new sbyte[3];
		public sbyte[] bupImg = new sbyte[3];
		public short[] bupCnt = new short[3];
		public short[] bupChr = new short[3];

		public sbyte[] face_type = new sbyte[3];
		public sbyte[] mouth_type = new sbyte[3];
		public sbyte[] face_sub_type = new sbyte[3];
		public sbyte[] mouth_sub_type = new sbyte[3];

		public short[] mimic_idx_tbl = new short[8];
		public sbyte[] tere_type = new sbyte[3];

		/// <summary>
		/// The warp tables share 120 slots, as do worp_x_ofs, worp_y_ofs and makWorpIdx.
		/// </summary>
		public sbyte[] worp_flg = new sbyte[120];
		public short[] worp_x = new short[120];
		public short[] worp_y = new short[120];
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

		public bool[] kibako_open_chr_flg = new bool[6];
		public sbyte[] btl_req_wait_time = new sbyte[12];
		public sbyte[] stan_chk_flg = new sbyte[12];
		public int[] disp_pri_tbl = new int[12];
		public bool[] btl_req_wait_time_chk = new bool[12];

		public string menu_title = "";
		public int[] makFlgIdx =new int[200];
		public int[] makWorpIdx = new int[120];
		public int[] makMstIdx = new int[10];
		public int[] makObjIdx = new int[60];
		public int[] makMedalIdx = new int[1];
		public int[] makParDat = new int[64];

		public int[] scr_msg_cnt = new int[4];
		public int[] code_put_work= new int[10];
		public string[] code_put_work_str = new string[10];
		public string[] menu_one_page_data = new string[450];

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
		public int[] title_bg_x = new int[10];
		public int[] title_bg_y = new int[10];
		public sbyte[] title_bg_use = new sbyte[10];
		public int[] title_bg_spd = new int[10];
		public int[] kakoi_num = new int[5];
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
		public short[] kakin_hensu = new short[20];
		public short[] keep_msg_game = new short[3];
		public int[] menu_move_time = new int[10];

		public int[,] eat_keep_data = new int[6, 2];
		public short[] custom_idx_list = new short[3];
		public short[] slot_param_mode = new short[2];
		public short[] slot_param_lv = new short[2];
		public int[] custom_exp_list = new int[96];
		public short[] tbox_wep_param = new short[7];
		public int[] efe_pos = new int[3];
		public short[] mst_no_keep_tbl = new short[6];
		public sbyte[] sel_window_enable_tbl = new sbyte[15];
		public short[] skill_gousei = new short[2];
		public short[] generate_data = new short[7];
		public short[] renzoku_wep_rare_save = new short[11];
		public int[] renzoku_wep_idx_save = new int[11];
		public short[] bunkai_item_no = new short[14];
		public short[] bunkai_item_num = new short[14];
		public short[] kantei_data = new short[3];

		public int[][] map_data = new int[256][];
		public int[][] map_data_put = new int[256][];
		public sbyte[][] map_atr_cnt = new sbyte[256][];
		public sbyte[][] map_dat_height = new sbyte[256][];

		public int[] ply_fmov_x = new int[2];
		public int[] ply_fmov_y = new int[2];
		public int[] ply_fmov_spd = new int[2];
		public int[] ply_fmov_spd_x = new int[2];
		public int[] ply_fmov_spd_y = new int[2];
		public sbyte[] ply_fmov_muki = new sbyte[2];
		public long[] suberi_key = new long[2];
		public long[] chr_ptn_lock = new long[2];
		public short[] chr_ptn_lock_wait = new short[2];
		public short[] ply_spd_chg = new short[2];
		public short[] ply_dam = new short[2];
		public short[][] ply_pos_buf = new short[12][];
		public short[][] bk_ply_pos_buf = new short[12][];
		public short[] ply_sub_jmp_pos = new short[6];
		public int[] v2_scr_now_x = new int[2];
		public int[] v2_scr_now_y = new int[2];
		public int[] v2_add_scr_x = new int[2];
		public int[] v2_add_scr_y = new int[2];
		public int[] v2_old_scr_x = new int[2];
		public int[] v2_old_scr_y = new int[2];
		public int[] worp_x_ofs = new int[120];
		public int[] worp_y_ofs = new int[120];
		public int[] lift_chr_num = new int[10];
		public int[] lift_chr_flg = new int[10];
		public short[] gchr_up_disp_img = new short[8];
		public short[] gchr_up_disp_pat = new short[8];
		public short[] gchr_up_disp_x = new short[8];
		public short[] gchr_up_disp_y = new short[8];
		public short[] gchr_up_disp_pri = new short[8];
		public short[] gchr_up_disp_alp = new short[8];
		public short[] gchr_up_disp_zom = new short[8];
		public short[] bom_act_mov_pos = new short[2];
		public short[] bom_act_mov_sub = new short[2];
		public short[] throw_chk_pos = new short[2];
		public short[] ply_efe_zan_x = new short[2];
		public short[] ply_efe_zan_y = new short[2];
		public sbyte[] ply_efe_zan_vec = new sbyte[2];
		public short[] ply_rec_hp = new short[2];
		public short[] ply_rec_mp = new short[2];
		public short[] ply_rec_hpDec = new short[2];
		public short[] ply_rec_mpDec = new short[2];
		public sbyte[] ply_rec_hpCnt = new sbyte[2];
		public sbyte[] ply_rec_mpCnt = new sbyte[2];
		public sbyte[] ply_fsh_hpCnt = new sbyte[2];
		public sbyte[] ply_fsh_mpCnt = new sbyte[2];

		public short[] chr_eve_pos_fall_x = new short[2];
		public short[] chr_eve_pos_fall_y = new short[2];
		public short[] ply_act_mov_pos = new short[6];
		public short[] ply_act_mov_sub = new short[6];
		public int[] oldMapX = new int[2];
		public int[] oldMapY = new int[2];
		public sbyte[] mst_eve_thk = new sbyte[20];
		public int[] mst_eve_num = new int[20];
		public int[] mst_eve_pat = new int[20];
		public sbyte[] brk_hit_atr = new sbyte[10];
		public sbyte[] brk_hit_cnt = new sbyte[10];
		public short[] brk_chr_x = new short[10];
		public short[] brk_chr_y = new short[10];
		public sbyte[] ply_slw_efe_cnt = new sbyte[2];
		public int[] ply_slw_cnt = new int[2];
		public short[] ply_rep_pos_flg = new short[2];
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
		public sbyte[] tama_next_fre = new sbyte[1];
	}
}
