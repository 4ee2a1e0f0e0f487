/*
 * Keeps a pool of 100 effect request slots, split between shared_data (effect number, x/y/z,
 * flags) and the efe_buff_* arrays here, and adds integer trig, distance and fixed-point helpers
 * plus thin 2D drawing, font, file and sound wrappers. Requests enter through effect_request_sub,
 * which either fills one slot through efe_req or, for numbers 910 and up, expands a chain table in
 * ani_link_req or ani_link_req2 into several slots. draw_req_effect runs each pass, counts down
 * positive waits and hands ready slots to efe_particle_set_sub, which spawns the efe/efNNN
 * particle through the Particle2 object. A spawned slot keeps its effect number but loses its file
 * number, so it is not spawned again and stays occupied until efe_kill, efe_all_reset, or
 * efe_control (when req_efe_idx is zero or below) frees it. Most drawing wrappers double
 * coordinates when draw_pos_bai_flg is set and then add the shared_data 2D offset.
 */
using UnityEngine;
using System;


public partial class gameSystem{
	/// <summary>
	/// Second-actor state: draw_req_effect copies these into the matching now_act_ply_* fields
	/// while it spawns a slot whose act_mode is nonzero, then puts the saved originals back.
	/// </summary>
	public GameObject now_act_ply_obj2;
	public GameObject now_act_ply_obj;
	/// <summary>
	/// Set by efe_particle_set_sub to the scene object of the 1-based character in the request's
	/// mode.
	/// </summary>
	public GameObject now_tag_obj;
	public Vector3 now_act_ply_pos2;
	public Vector3 now_act_ply_pos;
	/// <summary>
	/// Parallel per-slot data for the same 100 slots whose effect number and position live in
	/// shared_data; every index is a slot number returned by efe_req.
	/// </summary>
	public Vector3[] efe_buff_hatudou_pos = new Vector3[100];
	public Vector3[] efe_buff_target_pos = new Vector3[100];
	public bool efe_cam_idx_off_flg;
	public byte now_act_ply_obj_idx2;
	public byte now_act_ply_obj_idx;
	/// <summary>
	/// 1.0 in the fixed point of fix_mul and of _atan's fix_pi2, so fix_mul(8192, 6144) =
	/// 8192*6144/4096 = 12288, i.e. 2.0 * 1.5 = 3.0.
	/// </summary>
	public const int BFIXED = 4096;
	/// <summary>
	/// Divisor applied to each sine/cosine product in spr_rotate and spr_rotate2.
	/// </summary>
	public const long _KEY_DIR_2 = 1L << 16;
	public float[] efe_buff_data_size = new float[100];
	public int efe_cam_idx;
	/// <summary>
	/// effect_request_sub resets efe_cam_idx to -1, efe_cam_time to 2 and efe_cam_idx_off_flg to
	/// false on every request.
	/// </summary>
	public int efe_cam_time;
	/// <summary>
	/// Last size passed through setFont, used for its 999 (reuse) and negative (relative) size
	/// requests.
	/// </summary>
	public int old_font_size;
	/// <summary>
	/// Count of outstanding requests below 900, raised by efe_req; while it is zero or below,
	/// efe_control frees every occupied slot.
	/// </summary>
	public int req_efe_idx;
	// Pi in the 4096-per-unit fixed point of _atan and _atan2 (their fix_pi).
	public int search_fixpi = 12867;
	/// <summary>
	/// Read from element 2 on: effect at 2+2i, delay at 3+2i, ended by -1 at an effect position,
	/// indexed by request number minus 910.
	/// </summary>
	public int[][] anime_link_tbl2;
	// Chains of effects (efe/efNNN) by number, pairs of effect and delay ended by -1, played from 910 on
	// by draw_2d_req: 80-82 the lottery's reveal of a common, a good and a rare weapon (990 + rarity).
	public int[][] anime_link_tbl = {
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		new int[] { 90, 0, -1 }, new int[] { 91, 0, -1 }, new int[] { 92, 0, -1 } };
	/// <summary>
	/// Rows of { effect number, target kind } looked up by pos_mov_efe_chk; kinds 0 to 3 move the
	/// effect's position, and the first matching row wins.
	/// </summary>
	public int[][] mov_efe_tbl;
	/// <summary>
	/// Nonzero makes draw_req_effect spawn the slot with the second-actor fields; ani_link_req2
	/// stores 1, every other path 0.
	/// </summary>
	public sbyte[] efe_buff_data_act_mode = new sbyte[100];
	/// <summary>
	/// 1-based character index the effect belongs to, 0 for none; draw_req_effect and
	/// efe_particle_set_sub subtract 1 before indexing.
	/// </summary>
	public sbyte[] efe_buff_data_mode = new sbyte[100];
	public short[] efe_buff_data_efe_file_no = new short[100];
	/// <summary>
	/// Positive values are passes still to wait, counted down by draw_req_effect; zero or below
	/// spawns at once with a delay of -value/100.
	/// </summary>
	public short[] efe_buff_data_mk_wait = new short[100];
	public string now_ply_motion_name2;
	public string now_ply_motion_name;
	/// <summary>
	/// Scales x by _KEY_DIR_SC_UP before dividing so integer division keeps the fraction; y must
	/// not be zero.
	/// </summary>
	public int fix_div( int x, int y )
	{
		return ( int )( x * _KEY_DIR_SC_UP / y );
	}
	/// <summary>
	/// The 64-bit product keeps two large fixed-point values from overflowing before the division
	/// by BFIXED.
	/// </summary>
	public int fix_mul( int x, int y )
	{
		return ( int )( (Int64)x * y / BFIXED );
	}
	
	/// <summary>
	/// Arctangent of a fixed-point tangent, returned in the same scale as fix_pi.
	/// </summary>
	public int _atan( int x )
	{
		int		i, b, sum_y;
		int		fix_pi = 12867;
		int		fix_pi2 = 4096;
		// For |x| above 1.0 the tangent is replaced by its reciprocal and b remembers the sign, so
		// the series below only sees |x| <= 1 and the end step applies atan(x) = ±π/2 − atan(1/x).
		if( x > fix_pi2 ){				/* first range	*/
			b = 1;
			x = fix_div( fix_pi2, x );
		}
		else if( x < -fix_pi2 ){	/* first range	*/
			b = -1;
			x = fix_div( fix_pi2, x );
		}
		else{
			b = 0;
		}
		sum_y = 0;									/* Set sum_y = 0 */
		// Builds a continued fraction from the inside out: each pass divides a multiple of x*x by
		// a denominator that already holds the previous sum_y, and the final angle is x/(fix_pi2 +
		// sum_y).
		for( i=3; i>=1; i-- ){						/* Taylor */
			int t1;
			t1 = fix_mul( i << KEY_DIR_SC_UP, i << KEY_DIR_SC_UP );
			t1 = fix_mul( t1, x );
			t1 = fix_mul( t1, x );
			int t2 = fix_mul( 8192, i << KEY_DIR_SC_UP ) + 4096 + sum_y;
			sum_y = fix_div( t1, t2 );
		}
		// b restores the range reduction; b = 0 returns the plain series value.
		if( b > 0 ){
			return( fix_div( fix_pi, 8192 )-fix_div( x, fix_pi2+sum_y ) );
		}
		else if( b < 0 ){
			return( -fix_div( fix_pi, 8192 )-fix_div( x, fix_pi2+sum_y ) );
		}
		else{
			return( fix_div( x, fix_pi2+sum_y ) );
		}
	}
	
	/// <summary>
	/// Full-circle arctangent of y/x in the fix_pi scale, in the range -fix_pi to fix_pi, with 0
	/// for the origin.
	/// </summary>
	public int _atan2( int y, int x )
	{
		int d;
		int y2 = y;
		int x2 = x;
		int fix_pi = 12867;

		// Axis cases are handled before fix_div because x = 0 would divide by zero; y = 0 with x >
		// 0 falls through and gives _atan(0) = 0.
		if( x2 == 0 && y2 == 0 ){
			d = 0;
		}
		else if( x2 == 0 ){
			if( y2 > 0 ){
				d = fix_pi/2;
			}
			else{
				d = -fix_pi/2;
			}
		}
		else if( y2 == 0 && x2 < 0 ){
			d = fix_pi;
		}
		else{
			// One tangent is computed and the quadrant picks the correction: e.g. y<0, x<0 gives a
			// positive tan, and -(_atan(-tan) + fix_pi) lands the angle between -fix_pi and
			// -fix_pi/2.
			int tan;
			tan = fix_div( y2, x2 );
			if( y2 > 0 && x2 > 0 ){
				d = _atan( tan );
			}
			else if( y2 > 0 && x2 < 0 ){
				d = _atan( tan )+fix_pi;
			}
			else if( y2 < 0 && x2 < 0 ){
				d = -(_atan( -tan )+fix_pi);
			}
			else{
				d = -_atan( -tan );
			}
		}
		return( d );
	}

//	[search_deg4096]
	public int search_deg4096( int x1, int y1, int x2, int y2 )
	{
		// Converts the direction from (x1,y1) to (x2,y2) into a 0-4095 step angle.
		int		rad;
		int		deg;
		int	d2 = 100;
		// d3 is the size of one angle step in _atan2 units, kept times d2 (100) so the integer
		// division below keeps two extra digits.
		int	d3 = search_fixpi * d2 / 128 / KEY_DIR_2;

		// Multiplying both differences by 10 leaves their ratio, and so the angle, unchanged.
		rad = _atan2( ( y2 - y1 ) * 10, ( x2 - x1 ) * 10 );
		// Folds the negative half of _atan2's range onto 0..2π so the result counts one way round
		// the full circle.
		if( rad < 0 ) {
			rad = search_fixpi*2 + rad;
		}
		// Adding d3/2 rounds to the nearest step instead of truncating.
		deg = ( rad * d2 + d3/2 ) / d3;
		// An angle just below 2π can round up to a full turn; clamping keeps it in 0-4095 instead
		// of wrapping to 0.
		if( deg >= 4096 ) deg = 4095;
		return deg;
	}
	
	public int get_distance( int x1, int y1, int x2, int y2 )
	{
		// Squares are summed in Int64 so differences of a few tens of thousands cannot overflow
		// int before the root is taken.
		return get_sqrt( (Int64)( x1 - x2 ) * ( x1 - x2 ) + (Int64)( y1 - y2 ) * ( y1 - y2 ) );
	}

//	[get_sqrt]
	public int get_sqrt( Int64 r )
	{
		// Integer square root by repeated averaging against a = r-1, stopping once the estimate
		// stops falling; r of 0 or 1 skips the loop and is returned as is.
		Int64 v, v2, a = r - 1;
		if( a > 0 ) {
			// Trace for r=25, a=24: 25, 12, 7, 5, 4, then 5 is not below 4 so the loop ends and 5
			// is returned; for r=24 it settles on 4.
			do {
				v = r;
											// ルートｘの近似値
				v2 = ( a / r + r ) / 2;
				r = v2;
			} while( v > v2 );				// 誤差がなくなるまで回帰
		}
		return (int)r;
	}

//	[btl_chr_work_init]
	void btl_chr_work_init()
	{
		int	i;
		// Clears the per-character layout arrays for indices below KEY_DIR_SC_UP.
		for( i = 0; i < KEY_DIR_SC_UP; i++ ) {
			gameLibWork.btl_chr_pos[i] = 0;
			gameLibWork.btl_chr_down_x[i] = 0;
			gameLibWork.btl_chr_down_y[i] = 0;
			gameLibWork.btl_chr_top_y[i] = 0;
			gameLibWork.btl_chr_cen_x[i] = 0;
			gameLibWork.btl_chr_cen_y[i] = 0;
		}
	}


//	[i3d_flush]
	void i3d_flush(GameLib app)
	{
	}

//	[pos_x_get]
	int pos_x_get( GameLib app, int idx, int x )
	{
		// Only player indices with btl_chr_pos 2 are shifted right by KEY_DIR_29; enemies and
		// other positions keep x.
		if( idx < gameLibWork.btl_ply_max ) {
			if( gameLibWork.btl_chr_pos[idx] == 2 ) {
				x += KEY_DIR_29;
			}
		}
		return x;
	}
	int pos_y_get( GameLib app, int idx, int y )
	{
		return y;
	}


//	[camera_ofs_set]
	void camera_ofs_set( int ofs_x, int spd )
	{
		shared_data.btl_scr_ofs_x_sub= ofs_x	;			// 横移動ずらしの値
		shared_data.btl_scr_ofs_spd  = spd		;			// 移動のスピード

		// 0 ならspd 1 にしとく
		if ( shared_data.btl_scr_ofs_spd == 0 ) {
			shared_data.btl_scr_ofs_spd = 1;
		}
	}






//	[efe_init]
	void efe_init( int buff_no )
	{
		// An effect number of -1 is the free-slot marker tested by efe_req, efe_control and
		// draw_req_effect; a file number of -1 tells draw_req_effect the slot has nothing left to
		// spawn.
		shared_data.efe_buff_data_efe_no[buff_no] = -1;				// ENo
		shared_data.efe_buff_data_x				[buff_no] = 0;				// X
		shared_data.efe_buff_data_y				[buff_no] = 0;				// Y
		shared_data.efe_buff_data_z				[buff_no] = 0;				// Z
		efe_buff_data_mode				[buff_no] = 0;				// Mode
		efe_buff_data_act_mode			[buff_no] = 0;				// Mode
		efe_buff_data_efe_file_no		[buff_no] = -1;				// EfeFileNo
		efe_buff_data_size				[buff_no] = 1f;				// サイズ
	}

//	[efe_all_reset]
	void efe_all_reset( int bmp_st, int cut_st )
	{
		// Frees all 100 slots and rewinds the request counters; req_efe_idx and the one-shot table
		// are left as they are.
		for (int i = 0; i < 100; i++) {
			efe_init(i);
		}
		shared_data.effect_req_cnt = 0;			// エフェクト呼び出し回数
		shared_data.efe_req_idx_start = 0;			// エフェクト呼び出しの始まる位置
	}

//	[efe_req]
	int efe_req( int efe_file_no, int efe_no, int 	x, int 	y, int 	z, int 	mode, int wait,
					int pal, float size, Vector3 tag, Vector3 tag2 )
	{
		int		now_idx	;
		
		// The start index is used once and rewound to 0, so only this call searches from a later
		// slot unless the caller sets it again, as the chain requests do.
		now_idx = shared_data.efe_req_idx_start				;
		shared_data.efe_req_idx_start = 0	;
			
		// First-fit search; with every slot from now_idx to 99 taken the request is dropped and -1
		// is returned.
		for ( int buff_no = now_idx ; buff_no < 100 ; buff_no++ )
		{																							// 空き待機～
			if ( shared_data.efe_buff_data_efe_no [buff_no] == -1 )
			{
				efe_init( buff_no )		;															// ているだ初期化		// システム担当

				// Values are narrowed to short and sbyte, so positions outside the short range
				// wrap.
				shared_data.efe_buff_data_efe_no[buff_no]				= (short)efe_no	;					// ENo
				shared_data.efe_buff_data_x	[buff_no]				= (short)x			;					// X
				shared_data.efe_buff_data_y [buff_no]				= (short)y			;					// Y
				shared_data.efe_buff_data_z [buff_no]				= (short)z			;					// Z
				efe_buff_data_mode		[buff_no]				= (sbyte)mode		;					// 動く単位
				efe_buff_data_efe_file_no[buff_no]				= (short)efe_file_no	;				// エフェクトファイル番号
				// Sign chooses timing in draw_req_effect: positive waits that many passes, zero or
				// below spawns at once with a particle delay.
				efe_buff_data_mk_wait	[buff_no]				= (short)wait		;					// マスターへの待機カウント	// 同じ出し方は同時に出せない
				efe_buff_hatudou_pos	[buff_no]				= tag				;					// 発動位置
				efe_buff_target_pos		[buff_no]				= tag2				;					// 相手位置
				efe_buff_data_size		[buff_no]				= size					;					// サイズ
				efe_buff_data_act_mode	[buff_no]				= (sbyte)pal			;					// 自分の状態	パレット
				shared_data.efe_buff_data_flg [buff_no]				= 0			;					// 初期化
				shared_data.effect_req_cnt++					;															// エフェクト呼び出し回数
				// Requests of 900 and up do not raise req_efe_idx and so do not keep efe_control
				// from freeing slots.
				if( efe_no < 900 ) {																// 一括じゃなければ
					req_efe_idx++;																	// リクエスト残り数
				}
				return buff_no;
			}
		}
		return -1;
	}

	// リクエスト破棄
	void efe_kill(int buff_no)
	{
		// Accepts the -1 that a failed efe_req returns, so callers can pass its result straight
		// in.
		if (buff_no == -1) {return;}
		efe_init(buff_no);
		// The request count stops at zero even when a slot is freed twice.
		if (shared_data.effect_req_cnt > 0) {shared_data.effect_req_cnt--;}
	}
	
	// リクエスト制御( 常に空きがあるようにしておく事 )
	void efe_control()
	{
	  // Both flags are cleared each call; now_effect_draw_flg is set again only if some slot
	  // survives.
	  shared_data.now_effect_draw_flg = 0 ;			// エフェクト呼び出しフラグ
	  shared_data.efe_chr_draw_flg = 0 ;			// エフェクト呼び出しフラグ
	  for ( int buff_no = 0 ; buff_no < 100 ; buff_no++ )
	  {
	       if ( shared_data.efe_buff_data_efe_no[buff_no] != -1 )      	// チケットが空いてなければ
	       {
                // With no outstanding requests every occupied slot is freed, spawned or not, and a
                // negative count is pulled back to 0.
                if( req_efe_idx <= 0 ){
                    efe_kill( buff_no );
                    req_efe_idx = 0;
                }else{
					shared_data.now_effect_draw_flg = 1;			// エフェクト呼び出しフラグ
                }
	       }
	  }
	}


	void spr_rotate( int rt, int cx, int cy, int[] pos )
	{
		int	s;
		int	c;
		int	xx, yy;

		// Brings rt into 0-359 so the negated angle stays within the one correction sin_get and
		// cos_get make.
		while( rt >= 360 ) {
			rt -= 360;
		}
		while( rt < 0 ) {
			rt += 360;
		}
		// Negating the angle turns the point the opposite way to spr_rotate2 for the same rt.
		rt = -rt;

		s =  sin_get( rt ) ;
		c =  cos_get( rt ) ;
		xx = ( pos[0] - cx );
		yy = ( pos[1] - cy );
		// Standard 2D rotation about (cx, cy), writing the result back into pos in place.
		pos[0] = (int)( ( xx * c / _KEY_DIR_2 ) - ( yy * s / _KEY_DIR_2 ) ) + cx;
		pos[1] = (int)( ( xx * s / _KEY_DIR_2 ) + ( yy * c / _KEY_DIR_2 ) ) + cy;
	}
	
	/// <summary>
	/// Same rotation without normalising or negating rt, so rt must stay within one turn of 0-359
	/// for the sine table lookups.
	/// </summary>
	void spr_rotate2( int rt, int cx, int cy, int[] pos )
	{
		int	s;
		int	c;
		int	xx, yy;

		s =  sin_get( rt );
		c =  cos_get( rt );
		xx = ( pos[0] - cx );
		yy = ( pos[1] - cy );
		pos[0] = (int)( ( xx * c / _KEY_DIR_2 ) - ( yy * s / _KEY_DIR_2 ) ) + cx;
		pos[1] = (int)( ( xx * s / _KEY_DIR_2 ) + ( yy * c / _KEY_DIR_2 ) ) + cy;
	}

	int effect_request( int efe_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2 )
	{
		return effect_request_sub( efe_no, x, y, z, mode, wait, size, 0, tag, tag2 );
	}
	/// <summary>
	/// Returns the slot of a single effect, or the last slot a chain filled, or -1; effect_data_num
	/// ends up as the number of entries requested.
	/// </summary>
	int effect_request_sub( int efe_no, int x, int y, int z, int mode, int wait, float size, int act_mode, Vector3 tag, Vector3 tag2 )
	{
		efe_cam_idx = -1;
		efe_cam_time = 2;
		efe_cam_idx_off_flg = false;
	    shared_data.effect_data_num = 0;			// 出来たパーティクルのナンバーを返す
		// Numbers 910 and up are chain requests; act_mode chooses between the two chain tables.
		if( efe_no >= 910 ) {
			if( act_mode != 0 ) {
				return ani_link_req2( efe_no, x, y, z, mode, wait, size, tag, tag2 );
			} else {
				return ani_link_req( efe_no, x, y, z, mode, wait, size, tag, tag2 );
			}
		}
		shared_data.effect_data_num++;
		// Single effects always use file number 0 and act_mode 0.
		return efe_req( 0, efe_no, x, y, z, mode, wait, 0, size, tag, tag2 );
	}
	
	
	void draw_req_effect( int mode, int z_mode )
	{
		int i;
		bool wait_f;		// お待ち出力
		// The current actor state is saved once so any slot that swaps in the second actor can
		// restore it afterwards.
		byte		tmp_idx= now_act_ply_obj_idx	;
		GameObject	tmp_obj= now_act_ply_obj		;
		string		tmp_mo = now_ply_motion_name	;
		Vector3		tmp_pos= now_act_ply_pos		;

	    	// 空き待機～
		gameLibWork.efe_req_wait_chk = false;
		for ( i = 0 ; i < 100 ; i++ )
		{
			// Only occupied slots that have not been spawned yet are considered; spawned slots
			// keep their effect number until freed elsewhere.
			if ( shared_data.efe_buff_data_efe_no [i] != -1 && efe_buff_data_efe_file_no[i] != -1 )
			{
				// e.g. a stored wait of -150 spawns now with a particle delay of 1.5, while a wait
				// of 3 is counted down and spawns on the fourth pass.
				if ( efe_buff_data_mk_wait [i] <= 0 )		// カウント
				{
					if( efe_buff_data_act_mode[i] != 0 ) {
						now_act_ply_obj_idx = now_act_ply_obj_idx2;
						now_act_ply_obj     = now_act_ply_obj2;
						now_ply_motion_name = now_ply_motion_name2;
						now_act_ply_pos     = now_act_ply_pos2;
					}
					wait_f = true;
					// wait_f turns false while the owning character still has a nonzero
					// btl_req_wait_time.
					if( efe_buff_data_mode[i] > 0 && gameLibWork.btl_req_wait_time[efe_buff_data_mode[i]-1] != 0 ) {
						wait_f = false;
					}
					// Mode 0 gives -1 and takes this player-side branch; enemy-side effects
					// instead use rotation 180 and a z direction of -1.
					if( efe_buff_data_mode[i]-1 < gameLibWork.btl_ply_max ) {
						efe_particle_set_sub( shared_data.efe_buff_data_efe_no[i]
											, (float)( shared_data.efe_buff_data_x [i] / 100f )
											, (float)( shared_data.efe_buff_data_y [i] / 100f )
											, (float)( shared_data.efe_buff_data_z [i] / 100f )
											, 0, 1f
											, efe_buff_data_size[i], -(efe_buff_data_mk_wait [i]) / 100f
											, efe_buff_hatudou_pos[i], efe_buff_target_pos[i], string.Empty
											, efe_buff_data_mode[i]
											, wait_f );
					} else {
						efe_particle_set_sub( shared_data.efe_buff_data_efe_no[i]
											, (float)( shared_data.efe_buff_data_x [i] / 100f )
											, (float)( shared_data.efe_buff_data_y [i] / 100f )
											, (float)( shared_data.efe_buff_data_z [i] / 100f )
											, 180f, -1f
											, efe_buff_data_size[i], -(efe_buff_data_mk_wait [i]) / 100f
											, efe_buff_hatudou_pos[i], efe_buff_target_pos[i], string.Empty
											, efe_buff_data_mode[i]
											, wait_f );
					}
					if( efe_buff_data_act_mode[i] != 0 ) {
						now_act_ply_obj_idx = tmp_idx;
						now_act_ply_obj     = tmp_obj;
						now_ply_motion_name = tmp_mo;
						now_act_ply_pos     = tmp_pos;
					}
					// Marks the slot spawned so later passes skip it.
					efe_buff_data_efe_file_no[i] = -1;			// 初期化
				}
				else
				{
					// efe_req_wait_chk tells callers that at least one slot is still counting
					// down.
					efe_buff_data_mk_wait[i]--;	// カウンタ更新
					gameLibWork.efe_req_wait_chk = true;	// 待っているエフェクトがまだある
				}
			}
		}
		shared_data.draw_counter = 0;
	}

//	[effect_work_init]
	void effect_work_init()
	{
		efe_all_reset( 0, 0 );					// リクエスト初期化
	}

//	[one_draw_efe_no_set]
	void one_draw_efe_no_set( int no, int wait )
	{
		// Up to five (effect, delay) pairs; a pair is stored in the first entry whose effect is
		// -1, and a sixth distinct pair is silently not stored.
		for( int i = 0; i < 5; i++ ) {
			if( shared_data.one_draw_efe_idx[i*2] == -1 ) {
				shared_data.one_draw_efe_idx[i*2+0] = (short)no;
				shared_data.one_draw_efe_idx[i*2+1] = (short)wait;
				break;
			}
		}
	}
//	[one_draw_efe_chk]
	int one_draw_efe_chk( int no, int wait )
	{
		int ret = 0;
		// Returns 1 only for an exact match of both effect and delay, else 0.
		for( int i = 0; i < 5; i++ ) {
			if( shared_data.one_draw_efe_idx[i*2] == no && shared_data.one_draw_efe_idx[i*2+1] == wait ) {
				ret = 1;
				break;
			}
		}
		return ret;
	}

//	[pos_mov_efe_chk]
	void pos_mov_efe_chk( int efe_idx, int tag, int[] epos )
	{
		// tag is a 1-based character; 0 leaves epos untouched, as does an effect number with no
		// row in mov_efe_tbl.
		if( tag > 0 ) {
			tag--;
			{
				int l, area;
				int 項目数 = mov_efe_tbl.Length;
				for( l = 0; l < 項目数; l++ ) {
					if( mov_efe_tbl[l][0] == efe_idx ) {
						if( mov_efe_tbl[l][1] == 0 ) {						// 敵全体
							if( tag >= gameLibWork.btl_ply_max ) {
								// Enemy areas from 4 up are grouped in threes: area 9 gives
								// (9-4)%3 = 2 here and (9-4)/3*3 = 3 in the row case.
								area = ( gameLibWork.btl_chr_area[tag] - 4 ) % 3;
								// Scene positions are scaled by 100 to match the hundredths that
								// draw_req_effect divides back out.
								epos[0] = (int)( btl_mon_pos_dat[area, 0] * 100 );
								epos[1] = (int)( btl_mon_pos_dat[area, 1] * 100 );
								epos[2] = (int)( btl_mon_pos_dat[area, 2] * 100 );
							}
						} else if( mov_efe_tbl[l][1] == 1 ) {				// 敵列
							if( tag >= gameLibWork.btl_ply_max ) {
								area = ( gameLibWork.btl_chr_area[tag] - 4 ) / 3 * 3;
								epos[0] = (int)( btl_mon_pos_dat[area, 0] * 100 );
								epos[1] = (int)( btl_mon_pos_dat[area, 1] * 100 );
								epos[2] = (int)( btl_mon_pos_dat[area, 2] * 100 );
							} else {
								epos[0] = (int)( gameLibWork.btl_chr_pos_dat[tag,0] * 100 );
								epos[1] = (int)( gameLibWork.btl_chr_pos_dat[tag,1] * 100 );
								epos[2] = (int)( gameLibWork.btl_chr_pos_dat[tag,2] * 100 );
							}
						} else if( mov_efe_tbl[l][1] == 2 ) {				// 奥壁
							epos[0] = 0;
							epos[1] = 0;
							epos[2] = -90;
						} else if( mov_efe_tbl[l][1] == 3 ) {				// 反射
							// Reflection places the effect on the opposite side: behind the player
							// line for player targets, behind the enemies otherwise.
							if( tag < gameLibWork.btl_ply_max ) {
								epos[0] = 0;
								epos[1] = 0;
								epos[2] = 230;
							} else {
								epos[0] = 0;
								epos[1] = 0;
								epos[2] = -220;
							}
						}
						break;
					}
				}
			}
		}
	}


//	[ani_link_req]
	int ani_link_req( int ani_no, int x, int y, int z, int mode, int wait,
						float size, Vector3 tag, Vector3 tag2 )
	{
		int		i , now_idx;
		int		ret =-1;
		int		idx;
		int		[]epos = new int[3];
		int		mode_tmp;
		
		mode_tmp = mode;								// コマンド行の対象キャラ
		// The table is indexed from 0, so request 990 reads row 80.
		ani_no -= 910;
		
		// Saved because every efe_req call below rewinds efe_req_idx_start; restoring it each pass
		// makes all entries of the chain search from the same slot.
		now_idx = shared_data.efe_req_idx_start ;
		
		// Entries are (effect, delay) pairs ended by -1 in the effect position.
		for( i = 0; anime_link_tbl[ani_no][(0+i*2)] != -1; i++ ) {
			// 一括ブロックチェック
			idx = anime_link_tbl[ani_no][(0+i*2)];
			if( idx < 0 ) idx *= -1;
			// A pair already in the one-shot table is skipped entirely but is still counted in
			// effect_data_num.
			if( one_draw_efe_chk( idx, anime_link_tbl[ani_no][(0+i*2)+1] ) == 0 ) {
				// A negative effect number marks a one-shot entry: its pair is recorded so later
				// chains skip it, and the owning character's btl_req_wait_time is zeroed, which
				// requires mode to be 1 or more.
				if( anime_link_tbl[ani_no][(0+i*2)] < 0 ) {
					one_draw_efe_no_set( idx, anime_link_tbl[ani_no][(0+i*2)+1] );
					gameLibWork.btl_req_wait_time[mode-1] = 0;
				}
				mode = mode_tmp;
				epos[0] = x;
				epos[1] = y;
				epos[2] = z;
				pos_mov_efe_chk( idx, mode, epos );
				// Values from SYS_KEY_BUTTON_MOVE_END up carry the real effect number as an offset
				// above that constant.
				if( anime_link_tbl[ani_no][(0+i*2)] >= SYS_KEY_BUTTON_MOVE_END ) {			// 終了点移動
					idx = anime_link_tbl[ani_no][(0+i*2)] - SYS_KEY_BUTTON_MOVE_END;
					if( mode-1 != gameLibWork.btl_act_que_tbl[0] ) {				// 自分自身の時は出さない
						ret = efe_req( 0, idx, epos[0], epos[1], epos[2], mode, ( anime_link_tbl[ani_no][(1+i*2)] + wait * 100 / KEY_DIR_16 ) * -1,
										0, size, tag, tag2 ) ;	//  -> マイナスに・ｂウエイトを足す・毎ループ数で補正
					}
				} else {
					// A negative table delay becomes a positive countdown: delay -3 with wait 2
					// stores 5 passes to wait.
					if(anime_link_tbl[ani_no][(1+i*2)] < 0) {
						ret = efe_req( 0, idx, epos[0], epos[1], epos[2], mode, (anime_link_tbl[ani_no][(1+i*2)])*-1 + wait,
										0, size, tag, tag2 ) ;	// -> マイナスに・ｂウエイトを足す
					} else {
						// A non-negative delay is stored negated, with wait scaled by
						// 100/KEY_DIR_16, so the effect spawns at once with that delay handed to
						// the particle.
						ret = efe_req( 0, idx, epos[0], epos[1], epos[2], mode, (anime_link_tbl[ani_no][(1+i*2)] + wait * 100 / KEY_DIR_16 ) * -1,
										0, size, tag, tag2 ) ;	//  -> マイナスに・ｂウエイトを足す・毎ループ数で補正
					}
				}
			}
			shared_data.efe_req_idx_start = (short)now_idx	;
			shared_data.effect_data_num++				;
		}
		shared_data.efe_req_idx_start = 0				;
		// Returns the slot of the last efe_req that ran, or -1 if none ran or the last one found
		// no free slot.
		return ret;
	}

	//	[ani_link_req2]
	int ani_link_req2( int ani_no, int x, int y, int z, int mode, int wait,
						float size, Vector3 tag, Vector3 tag2 )
	{
		int		i , now_idx;
		int		ret =-1;
		int		idx;
		int		[]epos = new int[3];
		int		mode_tmp;
		
		mode_tmp = mode;								// コマンド行の対象キャラ
		ani_no -= 910;
		
		now_idx = shared_data.efe_req_idx_start ;
		
		// Same expansion as ani_link_req over anime_link_tbl2, with the one-shot check keyed on
		// element i*2+1 and every slot stored with act_mode 1.
		for( i = 0; anime_link_tbl2[ani_no][(0+i*2+2)] != -1; i++ ) {
			// 一括ブロックチェック
			idx = anime_link_tbl2[ani_no][(0+i*2+2)];
			if( idx < 0 ) idx *= -1;
			if( one_draw_efe_chk( idx, anime_link_tbl2[ani_no][(0+i*2+1)] ) == 0 ) {
				if( anime_link_tbl2[ani_no][(0+i*2+2)] < 0 ) {
					one_draw_efe_no_set( idx, anime_link_tbl2[ani_no][(0+i*2+1)] );
					gameLibWork.btl_req_wait_time[mode-1] = 0;
				}
				mode = mode_tmp;
				epos[0] = x;
				epos[1] = y;
				epos[2] = z;
				pos_mov_efe_chk( idx, mode, epos );
				if( anime_link_tbl2[ani_no][(0+i*2+2)] >= SYS_KEY_BUTTON_MOVE_END ) {			// 終了点移動
					idx = anime_link_tbl2[ani_no][(0+i*2+2)] - SYS_KEY_BUTTON_MOVE_END;
					if( mode-1 != gameLibWork.btl_act_que_tbl[0] ) {				// 自分自身の時は出さない
						ret = efe_req( 0, idx, epos[0], epos[1], epos[2], mode, ( anime_link_tbl2[ani_no][(1+i*2+2)] + wait * 100 / KEY_DIR_16 ) * -1,
										1, size, tag, tag2 ) ;	//  -> マイナスに・ｂウエイトを足す・毎ループ数で補正
					}
				} else {
					if(anime_link_tbl2[ani_no][(1+i*2+2)] < 0) {
						ret = efe_req( 0, idx, epos[0], epos[1], epos[2], mode, (anime_link_tbl2[ani_no][(1+i*2+2)])*-1 + wait, 1, size, tag, tag2 ) ;	// -> マイナスに・ｂウエイトを足す
					} else {
						ret = efe_req( 0, idx, epos[0], epos[1], epos[2], mode, (anime_link_tbl2[ani_no][(1+i*2+2)] + wait * 100 / KEY_DIR_16 ) * -1,
										1, size, tag, tag2 ) ;	//  -> マイナスに・ｂウエイトを足す・毎ループ数で補正
					}
				}
			}
			shared_data.efe_req_idx_start = (short)now_idx	;
			shared_data.effect_data_num++				;
		}
		shared_data.efe_req_idx_start = 0				;
		return ret;
	}


//	[efe_particle_set]
	void efe_particle_set( int no, float x, float y, float z, float rot_y
							, float z_vec, float size, float wait
							, Vector3 tag, Vector3 tag2, string par_name	)
	{
		// Spawns without an owning character and with mo_flg true.
		efe_particle_set_sub( no, x, y, z, rot_y, z_vec, size, wait, tag, tag2, par_name, 0, true );
	}
	void efe_particle_set_sub( int no, float x, float y, float z, float rot_y
							, float z_vec, float size, float wait
							, Vector3 tag, Vector3 tag2, string par_name, int mode, bool mo_flg )
	{
		// The request parameters are passed through the req_efe_speed, req_efe_delay and
		// req_efe_size fields.
		req_efe_speed = 1f;
		req_efe_delay = wait;
		req_efe_size = 1f * size;
		// For a character effect, now_tag_pos and now_tag_obj are set from that character before
		// the particle is made.
		if( mode > 0 ) {
			Glb.Wk.game_system.efe_pos_set( gameLibWork, mode-1, 0 );
			now_tag_pos = new Vector3( gameLibWork.efe_pos[0]/100f, gameLibWork.efe_pos[1]/100f, gameLibWork.efe_pos[2]/100f );
			if( mode-1 < gameLibWork.btl_ply_max ) {
				// Players map through scr_hensu[269 + index] into cobj_data_obj; enemies follow
				// from entry 8 on, counted from btl_ply_max.
				now_tag_obj = GSYS.cobj_data_obj[0 + gameLibWork.scr_hensu[269 + (mode-1)]];
			} else {
				now_tag_obj = GSYS.cobj_data_obj[8 + (mode-1) - gameLibWork.btl_ply_max];
			}
			// With bit 0x10000000 set in btl_chr_flg2 the particle is made with mode 0, detached
			// from the character.
			if( ( gameLibWork.btl_chr_flg2[mode-1] & 0x10000000 ) != 0 ) {
				mode = 0;
			}
		}
		
		// The Particle2 object is looked up by name on every call.
		ParticleScript2  ps2   = (ParticleScript2)(GameObject.Find( "Particle2" ).GetComponent(typeof(ParticleScript2) ) ) ;
		tag.x = tag.x;
		tag.y = tag.y;
		tag.z = tag.z;
		tag2.x = tag2.x;
		tag2.y = tag2.y;
		tag2.z = tag2.z;
		// The resource name pads the number to three digits, so effect 7 loads efe/ef007.
		ps2.make_particle2( "efe/ef"+string.Format("{0:D3}", no), x, y, z, 1f*size, 1f*size, 1f*size, rot_y, z_vec, tag, tag2, gameLibWork.sys_save[KEY_DIR_12]/100f, par_name, mode, mo_flg );
		particle_req_cnt++;		// パーティクルプリセット名記事用
	}







//	[_setColor]
	void _setColor( int col )
	{
		setColor( col );
	}

//	[java__drawImageNum]
	void java__drawImageNum(int idx,int x,int y){
		// Doubling is applied before the 2D offset, so the offset itself is never doubled.
		if (draw_pos_bai_flg != 0) {
			x <<= 1;
			y <<= 1;
	  	}
	  	x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		// An all_img entry of -1 means no texture and nothing is drawn; otherwise the whole
		// texture is drawn untinted.
		if(shared_data.all_img[idx]!= -1){
			Color col = new Color(1f,1f,1f,1f);
			drawImage( shared_data.all_img[idx], x,y, 0,0,tex_getWidth(shared_data.all_img[idx]),tex_getHeight(shared_data.all_img[idx]),
						1f,1f,0,0,0, col,col,col,col, 0, shared_data.sprite_hanten_flg );
		}
	}
//	[fillRoundRect]
	void fillRoundRect(int x,int y,int sx,int sy,int aw,int ah){
	}
//	[fillRect]
	void fillRect( int x1, int y1, int sx, int dankai_sz )
	{
		// Calls __fillRect directly, so unlike _fillRect it applies no doubling, offset or
		// full-screen widening.
		__fillRect(x1,y1,sx,dankai_sz);
	}

//	[cos_get]
	int cos_get( int ang )
	{
		// Cosine as the sine of 90 - ang; e.g. cos_get(300) becomes sin_get(150), which reads
		// sin90_tbl[30].
		ang = 90 - ang        	;
		if( ang < 0 ) ang += 360 	;
		return( sin_get( ang ));
	}
//	[sin_get]
	int sin_get( int ang ){
		int		ret = 1;
		// Only one turn is added or removed, so ang must lie within one turn of 0-359.
		if( ang <     0 ) ang += 360	;
		else if( ang >= 360 ) ang -= 360	;
		// The lower half-turn mirrors the upper with a negative sign: 250 becomes -sin90_tbl[70].
		if( ang >  180 ){
			ret = -1;
			ang -= 180	;
		}
		// The quarter table covers 0-90; 91-180 reads it mirrored as 180 - ang.
		if( ang <= 90 ){
			ret *= sin90_tbl[ang];
		} else if( ang <= 180 ) {
			ret *= sin90_tbl[180 - ang];
		}
		return ret;
	}

//	[_fillRect]
	void _fillRect( int x, int y, int sx, int sy )
	{
		// A request for exactly the 960x640 full screen is widened to the real screen size from
		// -screen_ofx/-screen_ofy, so fills also cover the margins; this is checked before
		// doubling changes the numbers.
		if( x == 0 && y == 0 && sx == 960 && sy == 640 ) {
			if( screen_ofx != 0 ) {
				x = -screen_ofx;
				sx = screen_width;
			}
			if( screen_ofy != 0 ) {
				y = -screen_ofy;
				sy = screen_height;
			}
		}
		
		// Doubling applies to size as well as position here.
		if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		__fillRect(x,y,sx,sy);
	}

//	[_drawLine]
	void _drawLine( int sx, int sy, int ex, int ey )
	{
		drawLine(sx, sy, ex, ey );
	}


//	[file_read]
	int file_read(String fname, sbyte[] data, int sta_idx, int data_size) {
		int	size	;
		// The whole file is read, then at most data_size bytes are copied into data starting at
		// sta_idx.
		byte[] all_data = sysFile.fread_buff( fname, out size, japan )	;
		// An empty or unreadable file (size 0) returns -1 and leaves data untouched.
		if(size == 0)	return -1;
		if(data_size > size) data_size = size;
		Buffer.BlockCopy( (System.Array)all_data, 0, (System.Array)data, sta_idx, data_size );
		all_data = null;
		return data_size;
	}

//	[_drawStringWidthCenter]
	int _drawStringWidthCenter( String str, int x, int y )
	{
		if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		_drawStringCenter(str, x, y );
		// Always returns 0.
		return 0;
	}

//	[_drawStringWidth]
	void _drawStringWidth( String str, int x, int y )
	{
		if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString( str, x, y);
	}

//	[drawAtPointMapBuff_Write]
	void drawAtPointMapBuff_Write( int tex_idx, int x, int y,
									int wx, int wy, int szx, int szy,
									int mode )
	{
		if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		// draw_cut_bai_flg doubles the source rectangle in the texture independently of the screen
		// position doubling.
		if (draw_cut_bai_flg != 0) {
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		// Mode 0 draws at raw coordinates; any other mode adds the 2D offset plus
		// offwidth/offheight.
		if( mode != 0 ) {
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if (tex_idx != -1) {
			Color col = new Color( 1f, 1f, 1f, 1f );
			drawImage( tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0, 0, 0, col, col, col, col, 0, 0 );
		}
	}

//	[drawAtPointMapBuff_WriteScale]
	void drawAtPointMapBuff_WriteScale( int tex_idx, int x, int y,
										int wx, int wy, int szx, int szy,
										int dsx, int dsy, int mode )
	{
		float	mw, mh;
		if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0) {
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if( mode != 0 ) {
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if (tex_idx != -1) {
			Color col;
			mw = mh = 1f;
			// The scale compares the source size after cut doubling with the undoubled
			// destination: szx 32 and dsx 64 give 2.0, but with draw_cut_bai_flg set szx becomes
			// 64 and the scale is 1.0.
			if( szx != dsx || szy != dsy ) {
				mw = (float)dsx / (float)szx;
				mh = (float)dsy / (float)szy;
			}
			col = new Color( 1f, 1f, 1f, 1f );
			drawImage( tex_idx, x, y, wx, wy, szx, szy, mw, mh, 0, 0, 0, col, col, col, col, 0, 0 );
		}
	}

//	[drawRoundRect]
	void drawRoundRect(int x,int y,int sx,int sy,int aw,int ah){
  		// Drawn in the current colour shared_data.now_col with the arguments reordered for
  		// drawRoundRectPoly.
  		drawRoundRectPoly(sx,sy,aw,ah,x,y,0,shared_data.now_col,1)	;
	}

//	[fillRectPolyAng]
	void fillRectPolyAng(int x,int y,int z,int wh,int ht,int color,int flg,int ang) {
		// flg 1 sets the top byte to 0x80 and draws normally; flg 2 sets it to 0xFF with additive
		// blending; any other flg draws nothing.
		if( flg == 1 ) {
			fillRectRGB( x, y,wh,ht,(color&0xFF&0xFF) | ((color>>8)&0xFF&0xFF)<<8 | ((color>>KEY_DIR_2)&0xFF&0xFF)<<KEY_DIR_2 | unchecked( (int)0x80000000 ) ,0,1);
		} else if( flg == 2 ) {
			// alpha_mode is reset straight after the fill so later fillRectRGB calls blend
			// normally.
			shared_data.alpha_mode = 1;
			fillRectRGB( x, y,wh,ht,(color&0xFF&0xFF) | ((color>>8)&0xFF&0xFF)<<8 | ((color>>KEY_DIR_2)&0xFF&0xFF)<<KEY_DIR_2 | unchecked( (int)0xFF000000 ) ,0,1);
			shared_data.alpha_mode = 0;
		}
	}

//	[drawPoly_col]
	void drawPoly_col( int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode ) {
		if( blend_mode == 1 ) {		// 通常
			// Only col[0] is used, with the same two blend choices as fillRectPolyAng.
			fillRectRGB( x, y, szx, szy, (col[0]&0xFF&0xFF) | ((col[0]>>8)&0xFF&0xFF)<<8 | ((col[0]>>KEY_DIR_2)&0xFF&0xFF)<<KEY_DIR_2 | unchecked( (int)0x80000000 ) ,0,1);
		} else if( blend_mode == 2 ) {
			shared_data.alpha_mode = 1;
			fillRectRGB( x, y, szx, szy, (col[0]&0xFF&0xFF) | ((col[0]>>8)&0xFF&0xFF)<<8 | ((col[0]>>KEY_DIR_2)&0xFF&0xFF)<<KEY_DIR_2 | unchecked( (int)0xFF000000 ) ,0,1);
			shared_data.alpha_mode = 0;
		}
	}
//	[drawTriangle_col]
	void drawTriangle_col( int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode ) {
		int i;
		int color_rate = 100;
		int blend_mode2 = Glb.Def.SPR_BLEND_NORMAL;
		// Doubles the caller's point array in place, so the caller sees the changed values
		// afterwards.
		if (draw_pos_bai_flg != 0) {
			for( i = 0; i < point_cnt; i++ ) {
				point[i] *= 2;
			}
		}
		// Mode 1 sets opacity to KEY_DIR_ANA_ALL percent; mode 2 draws additively at full opacity;
		// other modes draw normally at full opacity.
		if( blend_mode == 1 ) {		// 通常
			color_rate = KEY_DIR_ANA_ALL;
		} else if( blend_mode == 2 ) {
			blend_mode2 = Glb.Def.SPR_BLEND_ADD;	//	通常　加算
		}
		// Colour bytes are unpacked from col[0], with blue in the lowest byte and green in the
		// next.
		Color b_col = new Color( (col[0]>>KEY_DIR_2 & 255)/255f, (col[0]>>8 & 255)/255f, (col[0] & 255)/255f, color_rate/100f );
		fillTriangle( point[0], point[1], point[2], point[3], point[4], point[5], blend_mode2,b_col,b_col,b_col );
	}
//	[setColor( int, int, int, int )]
	void setColor( int r, int g, int b, int a) {
		// Packs red, green and blue into one int for the single-argument setColor.
		setColor( (r&255)<<KEY_DIR_2 | (g&255)<<8 | b&255 );
	}
	/// <summary>
	/// Milliseconds of real time since startup, which Unity does not scale with Time.timeScale.
	/// </summary>
	public long currentTimeMillis() {
		return (long)(Time.realtimeSinceStartup*1000);
	}
	int setFont( int fno, int size ) {
		int	ret;
		// 999 reuses the previous size and a negative size is relative: with 24 stored, -4 gives
		// 20.
		if( size == 999 ) {
			size = old_font_size;
		} else if( size < 0 ) {
			size = old_font_size+size;
		}
		// The previous size is returned so the caller can restore it with a later setFont.
		ret = old_font_size;
		old_font_size = size;
		set_font_type2( size );
		return ret;
	}
	void _setSoftLabel( GameLib app, int mode, string msg ) {
		int		i;
		// Mode 0 sets the first soft label and any other mode the second; the matching soft key
		// index goes into c_menu_return.
		if( mode == 0 ) {
			app.soft_label[0] = msg;
			if( japan ){
				for( i = 0; i < KEY_DIR_28; i++ ) {
					// Strings are compared by content; with no match c_menu_return keeps its old
					// value.
					if( msg == sftKeyTbl[i] ) {
						app.c_menu_return[0] = (sbyte)i;
						break;
					}
				}
			} else {
				for( i = 0; i < KEY_DIR_28; i++ ) {
					if( msg == e_sftKeyTbl[i] ) {
						app.c_menu_return[0] = (sbyte)i;
						break;
					}
				}
			}
		} else {
			app.soft_label[1] = msg;
			if( japan ){
				for( i = 0; i < KEY_DIR_28; i++ ) {
					if( msg == sftKeyTbl[i] ) {
						app.c_menu_return[1] = (sbyte)i;
						break;
					}
				}
			} else {
				for( i = 0; i < KEY_DIR_28; i++ ) {
					if( msg == e_sftKeyTbl[i] ) {
						app.c_menu_return[1] = (sbyte)i;
						break;
					}
				}
			}
		}
	}
	void snd_req_sub( GameLib app, int no, int ch = 1 ) {
		int		idx;
		idx = 2;
		// BGM checks sys_save[2]; every other channel checks sys_save[KEY_DIR_12].
		if( ch != Slb.AudioTable.CH_BGM ) idx = KEY_DIR_12;
		// The sound plays only when that setting is nonzero and sys_save[KEY_DIR_6] is zero.
		if( app.sys_save[idx] != 0 && app.sys_save[KEY_DIR_6] == 0 ) {
			Slb.SndDrv.se_req( no, ch );
		}
	}
	public void fillRectRGB(int sx,int sy,int szx,int szy,int col,int pri,int buff_mode) {
		// Same full-screen widening as _fillRect, checked before doubling.
		if( sx == 0 && sy == 0 && szx == 960 && szy == 640 ) {
			if( screen_ofx != 0 ) {
				sx = -screen_ofx;
				szx = screen_width;
			}
			if( screen_ofy != 0 ) {
				sy = -screen_ofy;
				szy = screen_height;
			}
		}
		if (draw_pos_bai_flg != 0) {
			sx*=2;
			sy*=2;
			szx*=2;
			szy*=2;
	  	}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;
		// alpha_mode 1 switches the fill to additive blending; the byte read with col>>KEY_DIR_10
		// is passed through as the blend amount.
		if( shared_data.alpha_mode == 1 ) {
			fillRect_halfRGB( sx, sy, szx, szy, col&0xFFFFFF, col>>KEY_DIR_10&0xFF, Glb.Def.SPR_BLEND_ADD );
		} else {
			fillRect_halfRGB( sx, sy, szx, szy, col&0xFFFFFF, col>>KEY_DIR_10&0xFF, Glb.Def.SPR_BLEND_NORMAL );
		}
	}
}
