/*
 * Tracks touch and controller input against rectangular on-screen key areas and turns it into
 * per-frame key bitmasks, one bit per area taken from key_idx_flg_tbl. Areas are registered and
 * released through sys_key_req and its variants, which store bounds and handler selectors per
 * area. The touch callbacks sys_key_button_on, sys_key_button_move and sys_key_button_off hit-test
 * a point, notify the handler chosen by sys_key_proc, and set bits in two-entry on, off and up
 * buffers. Each frame sys_key_ctrl folds those buffers into the reported key mask and up mask, and
 * sys_key_ctrl_end must follow it to drop keys whose release was just reported. The Input_*
 * helpers read controller buttons by platform-prefixed names, or keyboard keys when no prefix is
 * available.
 */
using UnityEngine;
 
public partial class gameSystem {
	/// <summary>
	/// Index of the movement area; a touch whose first hit is this area uses touch slot 0, every
	/// other touch uses slot 1.
	/// </summary>
	public const int KEY_DIR_MOVE = 49;
	/// <summary>
	/// State codes stored in sys_button_set_idx and passed to the area handlers; sliding presses
	/// are tested against the bits of SYS_KEY_BUTTON_MOVE.
	/// </summary>
	public const int SYS_KEY_BUTTON_MOVE = 768;
	public const int SYS_KEY_BUTTON_OFF = 512;
	/// <summary>
	/// Number of touch slots, the rows of touch_posi_work.
	/// </summary>
	public const int TOUCH_CTRL_MAX = 2;
	/// <summary>
	/// Bit of the movement area in the key masks, the same value as key_idx_flg_tbl[KEY_DIR_MOVE].
	/// </summary>
	public const long _KEY_DIR_MOVE = 1L << 49;
	public int SysScreenSizeX;
	public int SysScreenSizeY;
	/// <summary>
	/// Per button number, a bit marking an analog trigger held past the threshold; only bit 10 is
	/// used, and it is shared by Input_GetButtonDown and Input_GetButtonUp.
	/// </summary>
	public int l2r2_flg;
	/// <summary>
	/// Which half (0 or 1) of the on/off buffers new presses and releases are written to; toggled
	/// by sys_key_buff_idx_chg.
	/// </summary>
	public int sys_key_buff_idx;
	/// <summary>
	/// While above zero, controller Down queries return false and Up queries return true.
	/// </summary>
	public int sys_key_clr_time;
	/// <summary>
	/// Value of sys_key_old_cnt saved at the previous touch_posi_ctrl call.
	/// </summary>
	public int sys_key_old_cnt_w;
	public int sys_key_req_num;
	public int sys_key_req_tag;
	public int sys_key_spd_x;
	public int sys_key_spd_y;
	public int touch_time;
	/// <summary>
	/// Per area: row 0 is the press point, row 1 the release point, row 2 the latest point, each as
	/// x,y, and -1 when unset.
	/// </summary>
	public int[,,] sys_button_set_move = new int[KEY_ALL_WORK_IDX, 3, 2];
	/// <summary>
	/// Per touch slot: last x, last y, and the area the slot holds pressed, -1 for none.
	/// </summary>
	public int[,] sys_buton_old_posi = new int[2, 3];
	/// <summary>
	/// Analog values given to sys_key_req_ana, kept per area.
	/// </summary>
	public int[,] sys_key_ana = new int[KEY_ALL_WORK_IDX, 2];
	/// <summary>
	/// Per touch slot; column 0 set to -1 marks the slot free, and column 4 is read as the area the
	/// slot was last on.
	/// </summary>
	public int[,] touch_posi_work = new int[TOUCH_CTRL_MAX, 5];
	/// <summary>
	/// Press state of each area: -1 when not pressed, otherwise the last SYS_KEY_BUTTON_* code set
	/// by the touch callbacks.
	/// </summary>
	public int[] sys_button_set_idx = new int[KEY_ALL_WORK_IDX];
	public int[] sys_key_draw_proc = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Handler selector per area: 1 menu handler, 2 plain handler, 3 analog handler, any other
	/// value none.
	/// </summary>
	public int[] sys_key_proc = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Areas marked by sys_key_req_sub with -2 and released together by a later call with -3.
	/// </summary>
	public int[] sys_req_release_req = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Keys pressed and released within one sys_key_ctrl period; they are reported once more, then
	/// removed by sys_key_ctrl_end.
	/// </summary>
	public long end_off_key;
	/// <summary>
	/// Bits of areas hit by probe calls (mode 0) to sys_key_button_on and sys_key_button_move;
	/// out_key_work collects the same for sys_key_button_off.
	/// </summary>
	public long in_key_work;
	public long out_key_work;
	/// <summary>
	/// Per area: columns 0..3 are x, y, width, height for hit tests, with x of -1 meaning
	/// unregistered; 4..7 hold the same values; 8 and 9 how far the left and top edges were
	/// clipped; 11 the key_dir given to the request; 14 is set to 2; the KEY_DIR_SC_UP and
	/// KEY_DIR_SC_DN columns hold request number and tag.
	/// </summary>
	public long[,] sys_button_key = new long[KEY_ALL_WORK_IDX, 15];
	/// <summary>
	/// Per touch slot, the bit of the area that slot last pressed; it is added to the off buffer
	/// when the slot releases.
	/// </summary>
	public long[] last_sys_key_buff = new long[2];
	/// <summary>
	/// Both halves of each buffer are ORed together by sys_key_ctrl; an off bit cancels the
	/// matching on bit.
	/// </summary>
	public long[] sys_off_key_buff = new long[2];
	public long[] sys_on_key_buff = new long[2];
	/// <summary>
	/// Indexed by touch slot rather than by sys_key_buff_idx; marks areas released while the point
	/// was still inside them.
	/// </summary>
	public long[] up_sys_key_buff = new long[2];
	// The key bit of each key area 0..KEY_DIR_MAX-1.
	public static long[] key_idx_flg_tbl = {
		1L << 0, 1L << 1, 1L << 2, 1L << 3, 1L << 4, 1L << 5, 1L << 6, 1L << 7, 1L << 8, 1L << 9, 1L << 10, 1L << 11, 1L << 12, 1L << 13,
		1L << 14, 1L << 15, 1L << 16, 1L << 17, 1L << 18, 1L << 19, 1L << 20, 1L << 21, 1L << 22, 1L << 23, 1L << 24, 1L << 25, 1L << 26, 1L << 27,
		1L << 28, 1L << 29, 1L << 30, 1L << 31, 1L << 32, 1L << 33, 1L << 34, 1L << 35, 1L << 36, 1L << 37, 1L << 38, 1L << 39, 1L << 40, 1L << 41,
		1L << 42, 1L << 43, 1L << 44, 1L << 45, 1L << 46, 1L << 47, 1L << 48, 1L << 49, 1L << 50, 1L << 51, 1L << 52, 1L << 53, 1L << 54, 1L << 55,
	};
	/// <summary>
	/// Prefix put before every controller button or axis name; while GetPlatformPrefix leaves it
	/// null, the keyboard fallback is used.
	/// </summary>
	public string ama_key_str;
	/// <summary>
	/// Button name suffix for each button number from 4 upward.
	/// </summary>
	public string[] ama_key;

	/// <summary>
	/// Returns whether button no went down; the prefix lookup is retried on every call until it
	/// yields a value.
	/// </summary>
	bool Input_GetButtonDown( int no )
	{
		if( ama_key_str == null )
			ama_key_str = GetPlatformPrefix();

		// Keyboard fallback: each number 0..12 maps to one key, and any other number gives false.
		if( ama_key_str == null ){
			switch( no ){
			case 0:if( Input.GetKeyDown( KeyCode.UpArrow    ) )return true;break;
			case 1:if( Input.GetKeyDown( KeyCode.DownArrow  ) )return true;break;
			case 2:if( Input.GetKeyDown( KeyCode.RightArrow ) )return true;break;
			case 3:if( Input.GetKeyDown( KeyCode.LeftArrow  ) )return true;break;
			case 4:if( Input.GetKeyDown( KeyCode.A          ) )return true;break;
			case 5:if( Input.GetKeyDown( KeyCode.B          ) )return true;break;
			case 6:if( Input.GetKeyDown( KeyCode.X          ) )return true;break;
			case 7:if( Input.GetKeyDown( KeyCode.Y          ) )return true;break;
			case 8:if( Input.GetKeyDown( KeyCode.R          ) )return true;break;
			case 9:if( Input.GetKeyDown( KeyCode.L          ) )return true;break;
			case 10:if( Input.GetKeyDown( KeyCode.P         ) )return true;break;
			case 11:if( Input.GetKeyDown( KeyCode.M         ) )return true;break;
			case 12:if( Input.GetKeyDown( KeyCode.H         ) )return true;break;
			}
			return false;
		}

		if( sys_key_clr_time > 0 )	return	false;

		if( no >= 4 ){
			// With a controller, number 11 never reports, and 10 is read as an analog axis instead
			// of a button.
			if( (( no == 11 || no == 10 ))==false ){
				if( Input.GetButtonDown( ama_key_str + ama_key[no] ) )	return	true;
			}else
			if( no == 10 ){
				// Absolute axis value scaled to percent: 0.25 gives 25 and -0.3 gives 30, both
				// passing the 20 threshold.
				float	pz = Input.GetAxisRaw( ama_key_str + ama_key[no] );
				if( pz < 0 )	pz *= -1;
				pz *= 100;
				if( pz >= 20 )
				if( (l2r2_flg & (1<<no)) == 0 ){
					l2r2_flg |= (1 << (no & 31));
					return	true;
				}
			}
			return	false;
		}

		// D-pad directions come from axes and report true on every call while held, not only when
		// the press starts.
		float x=Input.GetAxisRaw( ama_key_str + "DpadX" );
		float y=Input.GetAxisRaw( ama_key_str + "DpadY" );

		switch( no ){
		case 0: if( y > 0 )	return	true;  break;
		case 1: if( y < 0 )	return	true;  break;
		case 2: if( x > 0 )	return	true;  break;
		case 3: if( x < 0 )	return	true;  break;
		}
		return	false;
	}

	bool Input_GetButtonUp( int no )
	{
		if( ama_key_str == null )
			ama_key_str = GetPlatformPrefix();

		if( ama_key_str == null ){
			switch( no ){
			case 0:if( Input.GetKeyUp( KeyCode.UpArrow    ) )return true;break;
			case 1:if( Input.GetKeyUp( KeyCode.DownArrow  ) )return true;break;
			case 2:if( Input.GetKeyUp( KeyCode.RightArrow ) )return true;break;
			case 3:if( Input.GetKeyUp( KeyCode.LeftArrow  ) )return true;break;
			case 4:if( Input.GetKeyUp( KeyCode.A          ) )return true;break;
			case 5:if( Input.GetKeyUp( KeyCode.B          ) )return true;break;
			case 6:if( Input.GetKeyUp( KeyCode.X          ) )return true;break;
			case 7:if( Input.GetKeyUp( KeyCode.Y          ) )return true;break;
			case 8:if( Input.GetKeyUp( KeyCode.R          ) )return true;break;
			case 9:if( Input.GetKeyUp( KeyCode.L          ) )return true;break;
			case 10:if( Input.GetKeyUp( KeyCode.P         ) )return true;break;
			case 11:if( Input.GetKeyUp( KeyCode.M         ) )return true;break;
			case 12:if( Input.GetKeyUp( KeyCode.H         ) )return true;break;
			}
			return	false;
		}

		// Every button reads as released while the clear timer runs.
		if( sys_key_clr_time > 0 )	return	true;

		if( no >= 4 ){
			if( (( no == 11 || no == 10 ))==false ){
				if( Input.GetButtonUp( ama_key_str + ama_key[no] ) )	return	true;
			}else
			if( no == 10 ){
				float	pz = Input.GetAxisRaw( ama_key_str + ama_key[no] );
				if( pz < 0 )	pz *= -1;
				pz *= 100;
				// Release of the trigger: under 20 percent with the flag set clears the flag, e.g.
				// axis 0.1 gives 10 and returns true once.
				if( pz < 20 )
				if( (l2r2_flg & (1<<no)) != 0 ){
					l2r2_flg &= ~(1 << (no & 31));
					return	true;
				}
			}
			return	false;
		}
		// Direction numbers 0..3 never report a release with a controller.
		return	false;
	}

	/// <summary>
	/// Raw left-stick X axis, or 0 when no platform prefix exists; get_ana_key_y does the same for
	/// Y.
	/// </summary>
	float get_ana_key_x()
	{
		if( ama_key_str == null )
			ama_key_str = GetPlatformPrefix();

		if( ama_key_str == null )
		{
			return	0;
		}

		float	pz = Input.GetAxisRaw( ama_key_str + "LeftStickX" );
		return	pz;
	}

	float get_ana_key_y()
	{
		if( ama_key_str == null )
			ama_key_str = GetPlatformPrefix();

		if( ama_key_str == null )
		{
			return	0;
		}

		float	pz = Input.GetAxisRaw( ama_key_str + "LeftStickY" );
		return	pz;
	}

	/// <summary>
	/// Frees every touch slot and clears the touch timer, pending tap bits, the four flick records
	/// and the double-touch state.
	/// </summary>
	public void touch_ctrl_init()
	{
		for( int i = 0; i < TOUCH_CTRL_MAX; i++ )	touch_posi_work[i,0] = -1;
		touch_time = 0;
		end_off_key = 0;
		gameLibWork.next_key_trg = 0;
		for( int i = 0; i < 4; i++ ){
			flick_start_x[i] = -1;
			flick_start_y[i] = -1;
			flick_time[i] = 0;
		}
		double_touch_init( false );
	}

	/// <summary>
	/// Returns the first registered area in index order whose rectangle contains the point, edges
	/// included, or -1; an area at x 100 with width 50 accepts xw 100 through 150.
	/// </summary>
	public int touch_posi_key_chk( int xw, int yw )
	{
		for( int key_idx = 0; key_idx < KEY_ALL_WORK_IDX; key_idx++ ){
			if( sys_button_key[key_idx,0] == -1 )				continue;
			if( sys_button_key[key_idx,0] 					> xw )	continue;
			if( sys_button_key[key_idx,0] + sys_button_key[key_idx,2] < xw )	continue;
			if( sys_button_key[key_idx,1] 					> yw )	continue;
			if( sys_button_key[key_idx,1] + sys_button_key[key_idx,3] < yw )	continue;
			return	key_idx;
		}
		return	-1;
	}

	/// <summary>
	/// Chooses the touch slot: 0 when the point's first hit is the movement area, 1 otherwise, so
	/// the stick and the buttons keep separate last-key and position records.
	/// </summary>
	public int touch_posi_idx_chk( int x, int y, int mode )
	{
		int key_idx;

		key_idx = touch_posi_key_chk( x, y );
		if( key_idx == KEY_DIR_MOVE ) return 0;
		return 1;
	}

	/// <summary>
	/// Frees the slot by setting all five columns to -1.
	/// </summary>
	public void touch_posi_idx_free( int idx )
	{
		touch_posi_work[idx,0] = -1;
		touch_posi_work[idx,1] = -1;
		touch_posi_work[idx,2] = -1;
		touch_posi_work[idx,3] = -1;
		touch_posi_work[idx,4] = -1;
	}

	/// <summary>
	/// Returns 0 only when sys_key_old_cnt is zero now and was zero at the previous call, so one
	/// empty frame alone does not count; touch_time advances on every call.
	/// </summary>
	public int touch_posi_ctrl()
	{
		int ret_num;

		ret_num = 1;

		if( sys_key_old_cnt_w == 0 && sys_key_old_cnt == 0 )
			ret_num = 0;

		sys_key_old_cnt_w = sys_key_old_cnt;

		touch_time++;
		return	ret_num;
	}

	/// <summary>
	/// Returns the current half and switches to the other, e.g. 0 returns 0 and leaves 1.
	/// </summary>
	public int sys_key_buff_idx_chg()
	{
		int	ret;
		ret = sys_key_buff_idx;
		sys_key_buff_idx = (sys_key_buff_idx+1)&1;
		return	ret;
	}

	/// <summary>
	/// Returns 1 while the movement area is registered, else 0.
	/// </summary>
	public int chk_key_req_ana()
	{
		if( sys_button_key[KEY_DIR_MOVE,0] != -1 ){
			return	1;
		}
		return	0;
	}

	/// <summary>
	/// Builds this frame's key mask from both buffer halves and returns it through the return
	/// value, with released-inside keys through up_key.
	/// </summary>
	public long sys_key_ctrl( int idx, out long up_key )
	{
		long	key;
		long	off_key;
		long	up_key_w;

		// After two touch-free calls, held keys and the analog direction state are dropped.
		if( touch_posi_ctrl() == 0 )
		{
			shared_data.analog_key_dir_flg = 0;
			shared_data.analog_key_dir_flg_old = 0;
			shared_data.analog_key_dir_idx_old = 0;
			for( int i = 0; i < 2; i++ ){
				sys_on_key_buff[i] = 0;
			}
		}
		key     = 0;
		off_key = 0;
		up_key_w = 0;
		for( int i = 0; i < 2; i++ )
		{
			key     |= sys_on_key_buff[i];
			off_key |= sys_off_key_buff[i];
			up_key_w |= up_sys_key_buff[i];
		}
		// Example: on 0b011 and off 0b110 give end_off_key 0b010, off_key 0b100 and key 0b011, so
		// bit 1 is still reported this frame and bit 2 is only cleared.
		end_off_key = key & off_key;
		off_key &= ~end_off_key;
		key     &= ~off_key;

		// An up bit counts only when its key is also in this frame's mask.
		up_key = key & up_key_w;

		// Off bits remove held keys for good; off and up buffers are consumed each call.
		for( int i = 0; i < 2; i++ )
		{
			sys_on_key_buff[i]  &= ~off_key;
			sys_off_key_buff[i] =  0;
			up_sys_key_buff[i]  =  0;
		}

		// While a request wait counts down, -1 (every bit set) is returned, but the buffers above
		// are still consumed.
		if( shared_data.sys_key_req_wait > 0 ){
			shared_data.sys_key_req_wait--;
			return	-1;
		}

		return	key;
	}

	/// <summary>
	/// Must run after sys_key_ctrl in the same frame; it removes the keys sys_key_ctrl reported for
	/// their final frame.
	/// </summary>
	public void sys_key_ctrl_end()
	{
		for( int i = 0; i < 2; i++ )
		{
			sys_on_key_buff[i] &= ~end_off_key;
		}
	}

	/// <summary>
	/// Resets touch slots, key buffers and every area record to unregistered.
	/// </summary>
	public void sys_key_work_init()
	{
		touch_ctrl_init();

		sys_on_key_buff[0] 		= 0;
		// Off buffers start with every bit set, so the first sys_key_ctrl reports no keys and
		// clears any leftover on bits.
		sys_off_key_buff[0] 	= -1;
		sys_on_key_buff[1] 		= 0;
		sys_off_key_buff[1] 	= -1;

		last_sys_key_buff[0] 	= 0;
		last_sys_key_buff[1]	= 0;

		up_sys_key_buff[0]		= 0;
		up_sys_key_buff[1]		= 0;

		sys_key_buff_idx		= 0;

		for( int i = 0; i < KEY_ALL_WORK_IDX; i++ )
		{
			for( int i2 = 0; i2 < 8; i2++ ){
				sys_button_key[i,i2] = -1;
			}
			sys_key_ana[i,0] = 0;
			sys_key_ana[i,1] = 0;
			for( int k = 0; k < 3; k++ ){
				for( int k2 = 0; k2 < 2; k2++ ){
					sys_button_set_move[i,k,k2] = -1;
				}
			}
			sys_key_proc[i] = 0;
			sys_key_draw_proc[i] = 0;
			sys_button_set_idx[i] = -1;
			sys_button_key[i,KEY_DIR_SC_UP] = -1;
		}
		// Called with (-1, 0), as sys_key_req_sub does after each registration.
		sys_key_req_num_tag( -1, 0 );

		check_dim_key_init();
		check_dim_key_csr_init();
	}

	/// <summary>
	/// Stores the screen size and resets the key system, including sys_key_work_init, which calls
	/// touch_ctrl_init again.
	/// </summary>
	public	void	sys_key_init( int sx, int sy )
	{
		dim_key_work_init();
		icade_init();
		touch_ctrl_init();
		SysScreenSizeX = sx;
		SysScreenSizeY = sy;
		sys_key_work_init();
		drag_area_init();

		sys_key_spd_x = sys_key_spd_y = 0;

		sys_katamuki_init( 11, 9 );
	}

	public	void	sys_key_all_draw_proc()
	{
		for( int i = 0; i < KEY_ALL_WORK_IDX; i++ )
		{
			switch( sys_key_draw_proc[i] )
			{
			default:
			case	0:
				break;
			case	1:
				break;
			case	2:	
				break;
		}
		}
	}

	/// <summary>
	/// Registers one area; when sys_key_req_hosei_flg is set, positive sizes below
	/// USER_KEY_BUTTON_MAX grow to that size around the same centre, e.g. a width 20 short of it
	/// moves x left by 10. Sizes of -1 for release are left alone.
	/// </summary>
	public	void	sys_key_req( int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog )
	{
		if( gameLibWork.sys_key_req_hosei_flg != 0 )
		{
			int	uw = USER_KEY_BUTTON_MAX;
			if( szx > 0 && szx < uw ){
				x -= (uw - szx) / 2;
				szx = uw;
			}
			if( szy > 0 && szy < uw ){
				y -= (uw - szy) / 2;
				szy = uw;
			}
		}
		sys_key_req_sub( key_dir, x, y, szx, szy, 0, 0, draw_prog, proc_prog );
	}

	/// <summary>
	/// Doubles every coordinate and size before sys_key_req, e.g. x 10, width 30 becomes x 20,
	/// width 60.
	/// </summary>
	public	void	sys_key_reqS( int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog )
	{
		sys_key_req( key_dir, x*2, y*2, szx*2, szy*2, draw_prog, proc_prog );
	}

	public	void	sys_key_req_ana( int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog )
	{
		sys_key_req_sub( key_dir, x, y, szx, szy, ana_x, ana_y, draw_prog, proc_prog );
	}

	/// <summary>
	/// Stores or releases areas: coordinates all -1 release, other values register. Negative
	/// key_dir applies to every area below KEY_DIR_MAX without adding the draw offset; -2 marks all
	/// for release, -3 releases the marked ones, and -5 releases without touching the key buffers.
	/// </summary>
	public void sys_key_req_sub( int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog )
	{
		int idx;
		int key_dir_s;
		int key_dir_e;

		int	xw = x;
		int	yw = y;
		int	szxw = szx;
		int	szyw = szy;
		int	ana_xw = ana_x;
		int	ana_yw = ana_y;

		if( key_dir < 0 ){
			key_dir_s = 0;
			key_dir_e = KEY_DIR_MAX;
			switch( key_dir ){
			case -5:
			case -1:
				break;
			case -2:
				for( int i = 0; i < key_dir_e; i++ ){
					sys_req_release_req[i] = 1;
				}
				return;
			case -3:
				for( int i = 0; i < key_dir_e; i++ ){
					if( sys_req_release_req[i] != 0 ){
						sys_key_req( i, -1, -1, -1, -1, 0, 0 );
						sys_req_release_req[i] = 0;
					}
				}
				return;
			}
		}else{
			x = x + (int)draw_ofx;
			y = y + (int)draw_ofy;
			xw = x;
			yw = y;
			key_dir_s = key_dir;
			key_dir_e = key_dir+1;
		}

		// Each pass restores the saved inputs, because clipping below changes them.
		for( int k = key_dir_s; k < key_dir_e; k++ )
		{
			int add_x, add_y;
			add_x = add_y = 0;

			x = xw;
			y = yw;
			szx = szxw;
			szy = szyw;
			ana_x = ana_xw;
			ana_y = ana_yw;

			// Registering or releasing an area cancels any pending -2 release mark on it.
			sys_req_release_req[k] = 0;
			idx = 0;
			if( sys_button_key[k,0] == -1 ){
				idx = 1;
			}

			// Clipping to the left and top screen edges: with screen_ofx 0, x -10 and width 50
			// become x 0 and width 40, and column 8 stores 10.
			if( x != -1 || y != -1 || szx != -1 || szy != -1 )
			{
				if( x < -screen_ofx ){
					szx = szx + x - -screen_ofx;
					add_x = x - -screen_ofx;
					x = -screen_ofx;
				}
				if( y < -screen_ofy ){
					szy = szy + y - -screen_ofy;
					add_y = y - -screen_ofy;
					y = -screen_ofy;
				}
			}else{
				// Releasing an analog or movement area also resets its gauge or direction state.
				if( k >= KEY_DIR_ANA_ALL && k <= KEY_DIR_ANA_ALL4 ){
					gameWork.analog_gage_x = 0;
					shared_data.analog_gage_y = 0;
					shared_data.analog_gage_x_w[k-KEY_DIR_ANA_ALL] = 0;
					shared_data.analog_gage_y_w[k-KEY_DIR_ANA_ALL] = 0;
					sys_button_set_move[k,2,0] = -1;
					sys_button_set_move[k,2,1] = -1;
				}else
				if( k == KEY_DIR_MOVE ){
					shared_data.analog_key_dir_flg = 0;
					shared_data.analog_key_dir_flg_old = 0;
					shared_data.analog_key_dir_idx_old = 0;
				}
				// Forcing the off bit and clearing the on bit makes sys_key_ctrl stop reporting
				// the key.
				if( key_dir != -5 )
				{
					sys_off_key_buff[0] |= key_idx_flg_tbl[k];
					sys_off_key_buff[1] |= key_idx_flg_tbl[k];
					sys_on_key_buff[0] &= ~key_idx_flg_tbl[k];
					sys_on_key_buff[1] &= ~key_idx_flg_tbl[k];
				}
			}

			sys_button_key[k,4] = x;
			sys_button_key[k,5] = y;
			sys_button_key[k,6] = szx;
			sys_button_key[k,7] = szy;
			sys_button_key[k,8] = -add_x;
			sys_button_key[k,9] = -add_y;

			// For a release these store -1 in column 0, which marks the area unregistered for
			// every hit test.
			sys_button_key[k,0] = x;
			sys_button_key[k,1] = y;

			sys_key_ana[k,0] = ana_x;
			sys_key_ana[k,1] = ana_y;

			sys_button_key[k,2] = szx;
			sys_button_key[k,3] = szy;

			// An area that was unregistered before this call starts with no press state.
			if( idx != 0 ){
				sys_button_set_idx[k] = -1;
			}

			sys_key_proc[k]		= proc_prog;
			sys_key_draw_proc[k]= draw_prog;

			sys_button_key[k,11] = key_dir;

			sys_button_key[k,KEY_DIR_SC_UP] = sys_key_req_num;
			sys_button_key[k,KEY_DIR_SC_DN] = sys_key_req_tag;

			sys_button_key[k,14] = 2;
		}
		sys_key_req_num_tag( -1, 0 );
	}

	/// <summary>
	/// Sends OFF to the handler of every registered area and clears all buffers and the request
	/// wait, keeping the areas registered.
	/// </summary>
	public	void	sys_key_req_init()
	{
		touch_ctrl_init();

		for( int k = 0; k < KEY_ALL_WORK_IDX; k++ )
		{
			if( sys_button_key[k,0] != -1 )
			{
				switch( sys_key_proc[k] )
				{
				case	0:
				default:
					break;
				case	1:
					key_on_proc_menu( k, SYS_KEY_BUTTON_OFF );
					break;
				case	2:
					key_on_proc( k, SYS_KEY_BUTTON_OFF );
					break;
				case	3:
					key_on_proc_ana( k, SYS_KEY_BUTTON_OFF );
					break;
				}
			}
		}

		sys_on_key_buff[0] 		= 0;
		sys_off_key_buff[0] 	= -1;
		sys_on_key_buff[1] 		= 0;
		sys_off_key_buff[1] 	= -1;

		last_sys_key_buff[0] 	= 0;
		last_sys_key_buff[1]	= 0;

		up_sys_key_buff[0]		= 0;
		up_sys_key_buff[1]		= 0;

		shared_data.sys_key_req_wait = 0;
	}

	/// <summary>
	/// Unregisters one area; an index outside 0..KEY_ALL_WORK_IDX-1 is ignored, and the key buffers
	/// and press state are left as they are.
	/// </summary>
	public	void	sys_key_release( int key_dir )
	{
		int k;

		k = key_dir;
		if( k >= 0 && k < KEY_ALL_WORK_IDX )
		{
			for( int i = 0; i < 8; i++ ){
				sys_button_key[k,i] = -1;
			}
			for( int i = 0; i < 3; i++ ){
				for( int i2 = 0; i2 < 2; i2++ ){
					sys_button_set_move[k,i,i2] = -1;
				}
			}
			sys_key_proc[k] = 0;
		}
	}

	/// <summary>
	/// Handles a touch-down: mode 0 only records hit areas in in_key_work, any other mode presses
	/// the first hit area.
	/// </summary>
	public void sys_key_button_on( int x, int y, int mode )
	{
		int key_idx;
		int move_posi_idx;
		int	xw, yw;

		move_posi_idx = touch_posi_idx_chk( x, y, mode );
		if( move_posi_idx == -1 )	return;
		if( shared_data.sys_key_req_wait != 0 )	return;

		xw = x;
		yw = y;
		if( move_posi_idx != -1 ){
			if( mode != 0 )
			{
				// The slot's held area is cleared first and set again only when an area is hit.
				sys_buton_old_posi[move_posi_idx,0] = xw;
				sys_buton_old_posi[move_posi_idx,1] = yw;
				sys_buton_old_posi[move_posi_idx,2] = -1;
				if( icade_btn_on_cnt > 2 ){
					icade_btn_on_cnt = 2;
				}
			}
			for( key_idx = 0; key_idx < KEY_ALL_WORK_IDX; key_idx++ ){
				if( sys_button_key[key_idx,0] == -1 )				continue;
				if( sys_button_key[key_idx,0] 					> xw )	continue;
				if( sys_button_key[key_idx,0] + sys_button_key[key_idx,2] < xw )	continue;
				if( sys_button_key[key_idx,1] 					> yw )	continue;
				if( sys_button_key[key_idx,1] + sys_button_key[key_idx,3] < yw )	continue;
				if( mode != 0 )
				{
					sys_buton_old_posi[move_posi_idx,2] = key_idx;
					sys_button_set_move[key_idx,0,0] = x;
					sys_button_set_move[key_idx,0,1] = y;
					sys_button_set_move[key_idx,1,0] = -1;
					sys_button_set_move[key_idx,1,1] = -1;
					// The latest point is reset only for an area not already pressed.
					if( sys_button_set_idx[key_idx] == -1 )
					{
						sys_button_set_move[key_idx,2,0] = x;
						sys_button_set_move[key_idx,2,1] = y;
					}

					switch( sys_key_proc[key_idx] )
					{
					case	0:
					default:
						break;
					case	1:
						key_on_proc_menu( key_idx, SYS_KEY_BUTTON_ON );
						break;
					case	2:
						key_on_proc( key_idx, SYS_KEY_BUTTON_ON );
						break;
					case	3:
						key_on_proc_ana( key_idx, SYS_KEY_BUTTON_ON );
						break;
					}
					// Clearing the bit in both off halves stops a release from this same frame
					// from cancelling the new press.
					sys_off_key_buff[sys_key_buff_idx] &= ~key_idx_flg_tbl[key_idx];
					sys_off_key_buff[(sys_key_buff_idx+1)&1] &= ~key_idx_flg_tbl[key_idx];
					sys_on_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[key_idx];
					last_sys_key_buff[move_posi_idx] = key_idx_flg_tbl[key_idx];
					sys_button_set_idx[key_idx] = SYS_KEY_BUTTON_ON;
					return;
				}
				in_key_work |= key_idx_flg_tbl[key_idx];
			}
		}
	}

	/// <summary>
	/// Handles a touch moving: releases the area the slot slid off, then presses or updates the
	/// area now under the point.
	/// </summary>
	public void sys_key_button_move( int x, int y, int mode )
	{
		int key_idx, hit_idx;
		int move_posi_idx;
		int	move_idx;
		int	xw, yw;

		move_posi_idx = touch_posi_idx_chk( x, y, mode );
		if( move_posi_idx == -1 )	return;

		if( shared_data.sys_key_req_wait != 0 )	return;

		xw = x;
		yw = y;

		key_idx = 0;
		hit_idx = -1;
		for( ; key_idx < KEY_ALL_WORK_IDX && hit_idx == -1; key_idx++ ){
			if( sys_button_key[key_idx,0] == -1 )				continue;
			if( sys_button_key[key_idx,0] 					> xw )	continue;
			if( sys_button_key[key_idx,0] + sys_button_key[key_idx,2] < xw )	continue;
			if( sys_button_key[key_idx,1] 					> yw )	continue;
			if( sys_button_key[key_idx,1] + sys_button_key[key_idx,3] < yw )	continue;
			hit_idx = key_idx;
		}

		// move_idx is the area from slot column 4 when the point left it, or whenever nothing is
		// hit.
		move_idx = -1;
		if( hit_idx != -1 ){
			if( touch_posi_work[move_posi_idx,4] != hit_idx ){
				move_idx = touch_posi_work[move_posi_idx,4];
			}
		}else{
			move_idx = touch_posi_work[move_posi_idx,4];

			if( move_idx != KEY_DIR_MOVE )
			{
				if( move_idx == -1 )
				{
			key_idx = 0;
					// Areas whose gap from the point is under 320 on both axes are released; a
					// point inside an area's span has gap 0, e.g. area x 100..150 and touch at 400
					// gives 250, which qualifies.
					for( ; key_idx < KEY_ALL_WORK_IDX; key_idx++ ){
						if( sys_button_key[key_idx,0] == -1 )				continue;
						int	wxl = 0;
						int	wyl = 0;
						int	key_x = (int)sys_button_key[key_idx,0];
						int	key_y = (int)sys_button_key[key_idx,1];
						int	key_width = (int)sys_button_key[key_idx,2];
						int	key_height = (int)sys_button_key[key_idx,3];
						{
							if( xw < key_x ){
								wxl = key_x - xw;
							}else
							if( xw > (key_x + key_width) ){
								wxl = xw - (key_x + key_width);
							}
							if( yw < key_y ){
								wyl = key_y - yw;
							}else
							if( yw > (key_y + key_height) ){
								wyl = yw - (key_y + key_height);
							}
						}

						if( (wxl < 320) && (wyl < 320) )
						{
							sys_button_set_move[key_idx,1,0] = x;
							sys_button_set_move[key_idx,1,1] = y;
							sys_button_set_move[key_idx,2,0] = x;
							sys_button_set_move[key_idx,2,1] = y;

							switch( sys_key_proc[key_idx] ){
							default:
							case	0:
								break;
							case	1:
								key_on_proc_menu( key_idx, SYS_KEY_BUTTON_OFF );
								break;
							case	2:
								key_on_proc( key_idx, SYS_KEY_BUTTON_OFF );
								break;
							case	3:
								key_on_proc_ana( key_idx, SYS_KEY_BUTTON_OFF );
								break;
							}
							sys_off_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[key_idx]
																		| last_sys_key_buff[move_posi_idx];
							last_sys_key_buff[move_posi_idx] = 0;
							sys_button_set_idx[key_idx] = -1;
							sys_buton_old_posi[move_posi_idx,2] = -1;
						}
					}
				}
			}
		}

		// A slot last on the movement area is never released by sliding; the move area is used
		// instead of hit_idx, and the bounds recheck below acts on it only if the point lies
		// inside it.
		if( move_idx == KEY_DIR_MOVE ){
			move_idx = -1;
			hit_idx = KEY_DIR_MOVE;
		}

		sys_buton_old_posi[move_posi_idx,0] = xw;
		sys_buton_old_posi[move_posi_idx,1] = yw;
		sys_buton_old_posi[move_posi_idx,2] = -1;

		// Sliding off an area sends OFF and queues its bit plus the slot's last key in the current
		// off buffer.
		if( move_idx != -1 && mode != 0 ){
			key_idx = move_idx;
			sys_button_set_move[key_idx,1,0] = x;
			sys_button_set_move[key_idx,1,1] = y;
			sys_button_set_move[key_idx,2,0] = x;
			sys_button_set_move[key_idx,2,1] = y;
			switch( sys_key_proc[key_idx] ){
			default:
			case	0:
				break;
			case	1:
				key_on_proc_menu( key_idx, SYS_KEY_BUTTON_OFF );
				break;
			case	2:
				key_on_proc( key_idx, SYS_KEY_BUTTON_OFF );
				break;
			case	3:
				key_on_proc_ana( key_idx, SYS_KEY_BUTTON_OFF );
				break;
			}
			sys_off_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[key_idx]
														| last_sys_key_buff[move_posi_idx];
			last_sys_key_buff[move_posi_idx] = 0;
			sys_button_set_idx[key_idx] = -1;
			sys_buton_old_posi[move_posi_idx,2] = -1;
		}

		if( hit_idx != -1 ){

			key_idx = hit_idx;
			if( ((sys_button_key[key_idx,0] <= xw) && (xw <= sys_button_key[key_idx,0] + sys_button_key[key_idx,2])) )
			if( ((sys_button_key[key_idx,1] <= yw) && (yw <= sys_button_key[key_idx,1] + sys_button_key[key_idx,3])) )
			{
				if( mode != 0 ){
					// The movement area, when not in a move state, goes through a full press.
					if( ((key_idx_flg_tbl[key_idx] & _KEY_DIR_MOVE) != 0 )
					&& ( sys_button_set_idx[key_idx] == -1 || ((sys_button_set_idx[key_idx] & SYS_KEY_BUTTON_MOVE) == 0) ) ){
						sys_key_button_on( xw, yw, mode );
					}else
					if( ((key_idx_flg_tbl[key_idx] & _KEY_DIR_MOVE) != 0 )
					||  (sys_button_set_idx[key_idx] != -1 && (sys_button_set_idx[key_idx] & SYS_KEY_BUTTON_MOVE) != 0) ){

						// Areas in a move state stay on and get the MOVE handler call; areas
						// without any bit of SYS_KEY_BUTTON_MOVE get no update here.
						sys_on_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[key_idx];
						last_sys_key_buff[move_posi_idx] = key_idx_flg_tbl[key_idx];
						sys_button_set_idx[key_idx] = SYS_KEY_BUTTON_MOVE;
						sys_button_set_move[key_idx,2,0] = x;
						sys_button_set_move[key_idx,2,1] = y;

						switch( sys_key_proc[key_idx] ){
						default:
						case	0:
							break;
						case	1:
							key_on_proc_menu( key_idx, SYS_KEY_BUTTON_MOVE );
							break;
						case	2:
							key_on_proc( key_idx, SYS_KEY_BUTTON_MOVE );
							break;
						case	3:
							key_on_proc_ana( key_idx, SYS_KEY_BUTTON_MOVE );
							break;
						}
						sys_buton_old_posi[move_posi_idx,2] = key_idx;
					}
				}else{
					in_key_work |= key_idx_flg_tbl[key_idx];
				}
				return;
			}
		}
		if( mode != 0 ){
			sys_buton_old_posi[move_posi_idx,0] = xw;
			sys_buton_old_posi[move_posi_idx,1] = yw;
			sys_buton_old_posi[move_posi_idx,2] = -1;
		}
	}

	/// <summary>
	/// Handles a touch lift: releases the hit area, or the area the slot held when nothing is hit,
	/// or nearby areas when neither exists.
	/// </summary>
	public	void	sys_key_button_off( int x, int y, int mode )
	{
		int key_idx;
		int move_posi_idx;
		int	hit_idx,keepoutedge_sita;
		int	xw, yw;

		move_posi_idx = touch_posi_idx_chk( x, y, mode );
		if( move_posi_idx == -1 )	return;
		if( shared_data.sys_key_req_wait != 0 )	return;

		xw = x;
		yw = y;

		if( mode != 0 )
		{
			sys_buton_old_posi[move_posi_idx,0] = xw;
			sys_buton_old_posi[move_posi_idx,1] = yw;
		}

		key_idx = 0;
		hit_idx = -1;
		keepoutedge_sita = -1;
		for( ; key_idx < KEY_ALL_WORK_IDX && hit_idx == -1; key_idx++ ){
			if( sys_button_key[key_idx,0] == -1 )				continue;
			if( sys_button_key[key_idx,0] 					> xw )	continue;
			if( sys_button_key[key_idx,0] + sys_button_key[key_idx,2] < xw )	continue;
			if( sys_button_key[key_idx,1] 					> yw )	continue;
			if( sys_button_key[key_idx,1] + sys_button_key[key_idx,3] < yw )	continue;
			hit_idx = key_idx;
			// Remembers that the lift happened inside an area, which decides the up bit below.
			keepoutedge_sita = key_idx;
		}

		if( hit_idx == -1 ){
			hit_idx = sys_buton_old_posi[move_posi_idx,2];
		}

		if( hit_idx == -1 ){

			key_idx = 0;
			for( ; key_idx < KEY_ALL_WORK_IDX; key_idx++ ){
				if( sys_button_key[key_idx,0] == -1 )				continue;
				// Gaps start at 9999 and change only when the point lies beyond a side, so an area
				// qualifies only when the point misses it on both axes by less than 160 each, e.g.
				// 100 right and 50 below.
				int	wxl = 9999;
				int	wyl = 9999;
				int	key_x = (int)sys_button_key[key_idx,0];
				int	key_y = (int)sys_button_key[key_idx,1];
				int	key_width = (int)sys_button_key[key_idx,2];
				int	key_height = (int)sys_button_key[key_idx,3];
				{
					if( xw < key_x ){
						wxl = key_x - xw;
					}else
					if( xw > (key_x + key_width) ){
						wxl = xw - (key_x + key_width);
					}
					if( yw < key_y ){
						wyl = key_y - yw;
					}else
					if( yw > (key_y + key_height) ){
						wyl = yw - (key_y + key_height);
					}
				}

				if( (wxl < 160) && (wyl < 160) )
				{
					sys_button_set_move[key_idx,1,0] = x;
					sys_button_set_move[key_idx,1,1] = y;
					sys_button_set_move[key_idx,2,0] = x;
					sys_button_set_move[key_idx,2,1] = y;

					switch( sys_key_proc[key_idx] ){
					default:
					case	0:
						break;
					case	1:
						key_on_proc_menu( key_idx, SYS_KEY_BUTTON_OFF );
						break;
					case	2:
						key_on_proc( key_idx, SYS_KEY_BUTTON_OFF );
						break;
					case	3:
						key_on_proc_ana( key_idx, SYS_KEY_BUTTON_OFF );
						break;
					}
					sys_off_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[key_idx]
																| last_sys_key_buff[move_posi_idx];
					last_sys_key_buff[move_posi_idx] = 0;
					sys_button_set_idx[key_idx] = -1;
					sys_buton_old_posi[move_posi_idx,2] = -1;
				}
			}
			// This path returns without freeing the touch slot.
			return;
		}

		if( hit_idx != -1 )
		{
			key_idx = hit_idx;

			if( move_posi_idx != -1 ){
				// The slot is freed even for probe calls with mode 0.
				touch_posi_idx_free( move_posi_idx );
			}

			if( mode != 0 ){
				sys_button_set_move[key_idx,1,0] = x;
				sys_button_set_move[key_idx,1,1] = y;
				sys_button_set_move[key_idx,2,0] = x;
				sys_button_set_move[key_idx,2,1] = y;
				switch( sys_key_proc[key_idx] ){
				default:
				case	0:
					break;
				case	1:
					key_on_proc_menu( key_idx, SYS_KEY_BUTTON_OFF );
					break;
				case	2:
					key_on_proc( key_idx, SYS_KEY_BUTTON_OFF );
					break;
				case	3:
					key_on_proc_ana( key_idx, SYS_KEY_BUTTON_OFF );
					break;
				}
				sys_off_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[key_idx]
															| last_sys_key_buff[move_posi_idx];
				last_sys_key_buff[move_posi_idx] = 0;
				sys_button_set_idx[key_idx] = -1;
				sys_buton_old_posi[move_posi_idx,2] = -1;
				// Only a lift inside the area sets its up bit, which sys_key_ctrl returns as
				// up_key.
				if( keepoutedge_sita >= 0 )
				{
					up_sys_key_buff[move_posi_idx] |= key_idx_flg_tbl[key_idx];
				}
				return;
			}
			// Probe lifts only collect the area bit in out_key_work.
			out_key_work |= key_idx_flg_tbl[hit_idx];
			return;
		}
	}

}
