/*
 * Turns raw input into the per-frame key bits that gameLibWork and gameWork expose. Tilt readings
 * become direction bits by comparing angles against a calibrated base pose. Touches on the
 * on-screen stick become one of eight direction bits by angle sector. Buffered touch events are
 * replayed each frame into button handlers. key_ctrl is the per-frame driver: it runs the tilt
 * step, merges the stick flag with the bits from sys_key_ctrl, then calls _key_set before
 * _key_make to derive press, held and release triggers, while back and menu events only queue bits
 * that _key_make fires once.
 */
using UnityEngine;

public partial class gameSystem {
	public GameLib gameLibWork;
	public GameWork gameWork;
	/// <summary>
	/// _sys_katamuki holds the base reading, with x = 9999 as a not-yet-calibrated sentinel plus
	/// the init_wait countdown; _sys_now_katamuki is the reading sys_katamui_sensor_ctrl treats as
	/// current.
	/// </summary>
	public KATAMUKI _sys_katamuki = new KATAMUKI();
	public KATAMUKI _sys_now_katamuki = new KATAMUKI();
	public KATAMUKI_KEY_WORK _katamuki_key_work = new KATAMUKI_KEY_WORK();
	/// <summary>
	/// Float value of pi used to turn Mathf.Atan2 radians into degrees.
	/// </summary>
	public const float PI = 3.14159265f;
	/// <summary>
	/// Width, in 4096-per-turn angle units, of each of the four sectors centred on an axis in the
	/// eight-way stick split; with E_DIR_8DIR, 4 * 607 + 4 * 417 = 4096, so the eight sectors cover
	/// exactly one turn.
	/// </summary>
	public const int E_DIR_4DIR = 607;
	/// <summary>
	/// Width of each diagonal sector, about 36.6 degrees against about 53.4 degrees for an axis
	/// sector, so axis directions cover more of the circle.
	/// </summary>
	public const int E_DIR_8DIR = 417;
	/// <summary>
	/// Set by _key_make for one call when a back bit was queued and backKeyPadFlg had been raised
	/// by onKeyEventBack.
	/// </summary>
	public int backKeyOnFlg;
	public int backKeyPadFlg;
	public int key_ctrl_move_flg;
	public int key_reset_buff_idx;
	public int key_up_down_flg;
	public int sensor_data_in;
	public int sys_touch_now_idx;
	/// <summary>
	/// Each drag_* array has one entry per drag slot, indexed by drag_id 0..2; the *2 arrays hold
	/// the second area given to drag_area_set_sub.
	/// </summary>
	public int[] drag_area_ht2 = new int[3];
	public int[] drag_area_ht = new int[3];
	public int[] drag_area_wh2 = new int[3];
	public int[] drag_area_wh = new int[3];
	public int[] drag_area_x2 = new int[3];
	public int[] drag_area_x = new int[3];
	public int[] drag_area_y2 = new int[3];
	public int[] drag_area_y = new int[3];
	public int[] drag_key_area_height = new int[3];
	public int[] drag_key_area_max = new int[3];
	public int[] drag_key_area_ofx = new int[3];
	public int[] drag_key_area_width = new int[3];
	public int[] drag_reset_flg = new int[3];
	public int[] drag_sub_dist_x = new int[3];
	public int[] drag_sub_dist_y = new int[3];
	public int[] drag_wait = new int[3];
	/// <summary>
	/// One counter per half of the double-buffered touch event queue that sys_touch_ctrl swaps each
	/// frame.
	/// </summary>
	public int[] sys_touch_off_cnt = new int[2];
	/// <summary>
	/// Back bits queued for later; onKeyEventBack moves them into backKeyTrg and clears this.
	/// </summary>
	public long backKeyChk;
	/// <summary>
	/// backKeyTrg and menuKeyTrg are one-shot bits that _key_make ORs into joyTrg and then zeroes,
	/// so each queued event fires once.
	/// </summary>
	public long backKeyTrg;
	public long menuKeyTrg;
	/// <summary>
	/// Last eight-way stick bits; published once more when the touch enters the inner dead zone,
	/// then zeroed, and also zeroed when key_ctrl sees a DEF_KEY_MOVE bit held.
	/// </summary>
	public long old_key;
	/// <summary>
	/// Resets the tilt work area and stores the dead zones: asobix is the threshold on the x angle
	/// offset and asobiy on the z offset, both in whole degrees. Setting x to 9999 and init_wait to
	/// 10 makes the following sensor calls re-take the base pose before any key bits are produced.
	/// </summary>
	public void sys_katamuki_init (int asobix, int asobiy) {
		
		int i;
		
		_sys_katamuki.x = (float) 9999;
		_sys_katamuki.init_wait = 10;
		
		for (i = 0; ((_sys_katamuki.x == 9999) && (i < 5000)); i++) {
			
		}
		
		_katamuki_key_work.now_degx = _katamuki_key_work.now_degy = _katamuki_key_work.now_degz = 0;
		
		_katamuki_key_work.base_degx = _katamuki_key_work.base_degy = _katamuki_key_work.base_degz = 0;
		
		_katamuki_key_work.mv_degx = _katamuki_key_work.mv_degy = _katamuki_key_work.mv_degz = 0;
		
		_katamuki_key_work._katamuki_key = 0;
		
		_katamuki_key_work._key_asobix = asobix;
		_katamuki_key_work._key_asobiy = asobiy;
		
		// 9999 marks a position as not yet known, the same sentinel used for _sys_katamuki.x.
		_katamuki_key_work._katamuki_key_pos.x = _katamuki_key_work._katamuki_key_pos.y = _katamuki_key_work._katamuki_key_pos.z = (float) 9999;
		
		_katamuki_key_work._katamuki_key_pos_old.x = _katamuki_key_work._katamuki_key_pos_old.y = _katamuki_key_work._katamuki_key_pos_old.z = (float) 9999;
		
		_katamuki_key_work._katamuki_key_move_spd.x = _katamuki_key_work._katamuki_key_move_spd.y = _katamuki_key_work._katamuki_key_move_spd.z = (float) 0;
		
		_katamuki_key_work._katamuki_power_right_left = 0;
		_katamuki_key_work._katamuki_power_up_down = 0;
		
		// If sensor_data_in is 0 this call only clears _katamuki_key and returns.
		sys_katamui_sensor_ctrl ();
	}
	
	/// <summary>
	/// Returns Mathf.Atan2 with ex - sx as its first argument and ey as its second, in radians from
	/// -PI to PI. Every shown caller passes a start of (0, 0), so the result is the angle of (ex,
	/// ey) measured from the ey axis; for example (0, 0, 0, 1000) gives 0.
	/// </summary>
	public float line_rad_get(int sx, int sy, int ex, int ey)
	{
		sx = ex - sx;
		sy = ey - sy;
		
		return Mathf.Atan2((float) sx, (float) ey);
	}
	
	/// <summary>
	/// Converts a tilt vector into three whole-degree angles in 0..359. Components are scaled by
	/// 1000 and truncated to int first, so parts smaller than 0.001 become 0. Each Atan2 result is
	/// turned into degrees, shifted by 180 so -180..180 becomes 0..360, then reduced mod 360 so 360
	/// wraps to 0.
	/// </summary>
	public void sys_katamuki_deg_calc (KATAMUKI katamuki, short[] degxyz) {
		
		int	ax, ay, az, ayw, azw, axw;
		
		ax = (int) (katamuki.x * 1000);
		ay = (int) (katamuki.y * 1000);
		az = (int) (katamuki.z * 1000);
		
		if (ax < 0) {
			axw = -1;
		} else {
			axw = 1;
		}
		
		if (ay < 0) {
			ayw = -1;
		} else {
			ayw = 1;
		}
		
		if (az < 0) {
			azw = -1;
		} else {
			azw = 1;
		}
		
		// The x angle sets ax against the length of the vector in the x/z plane, signed by ay, so
		// the sign of y decides which half of the circle the angle lands in.
		degxyz[0] = (short) ((line_rad_get (0, 0, ax, (int) (ayw * Mathf.Sqrt (ax * ax + az * az))) * 180) / PI);
		degxyz[0] += 180;
		
		for ( ;degxyz[0] < 0; ) {
			degxyz[0] += 360;
		}
		degxyz[0] = (short) (degxyz[0] % 360);
		
		// Angle of ax against az. Example: x = 0, z = 1 gives Atan2(0, 1000) = 0, so degxyz[1] = 0
		// + 180 = 180, which puts this rest pose mid-range rather than at 0.
		degxyz[1] = (short) ((line_rad_get (0, 0, ax, az) * 180) / PI);
		degxyz[1] += 180;
		for ( ;degxyz[1] < 0; ) {
			degxyz[1] += 360;
		}
		
		degxyz[1] = (short) (degxyz[1] % 360);
		
		// Angle of az against ay, with the same shift and wrap.
		degxyz[2] = (short) ((line_rad_get (0, 0, az, ay) * 180) / PI);
		degxyz[2] += 180;
		for ( ;degxyz[2] < 0; ) {
			degxyz[2] += 360;
		}
		degxyz[2] = (short) (degxyz[2] % 360);
	}
	
	/// <summary>
	/// Same scaling and wrap as sys_katamuki_deg_calc, but the x angle uses ax against ay directly
	/// instead of the x/z length; sys_katamui_sensor_ctrl stores these results as the nor angles.
	/// </summary>
	public void sys_katamuki_deg_calc2 (KATAMUKI katamuki, short[] degxyz) {
		
		int	ax, ay, az, ayw, azw, axw;
		
		ax = (int) (katamuki.x * 1000);
		ay = (int) (katamuki.y * 1000);
		az = (int) (katamuki.z * 1000);
		
		if (ax < 0) {
			axw = -1;
		} else {
			axw = 1;
		}
		
		if (ay < 0) {
			ayw = -1;
		} else {
			ayw = 1;
		}
		
		if (az < 0) {
			azw = -1;
		} else {
			azw = 1;
		}
		
		degxyz[0] = (short) ((line_rad_get (0, 0, ax, ay) * 180) / PI);
		degxyz[0] += 180;
		for ( ;degxyz[0] < 0; ) {
			degxyz[0] += 360;
		}
		degxyz[0] = (short) (degxyz[0] % 360);
		
		degxyz[1] = (short) ((line_rad_get (0, 0, ax, az) * 180) / PI);
		degxyz[1] += 180;
		for ( ;degxyz[1] < 0;) {
			degxyz[1] = 360;
		}
		
		degxyz[1] = (short) (degxyz[1] % 360);
		
		degxyz[2] = (short) ((line_rad_get (0, 0, az, ay) * 180) / PI);
		degxyz[2] += 180;
		for ( ;degxyz[2] < 0; ) {
			degxyz[2] += 360;
		}
		degxyz[2] = (short) (degxyz[2] % 360);
	}
	
	/// <summary>
	/// Uses the same three formulas as sys_katamuki_deg_calc2: ax against ay, ax against az and az
	/// against ay, each shifted by 180 and wrapped into 0..359.
	/// </summary>
	public void sys_katamuki_nor_deg_calc (KATAMUKI katamuki, short[] degxyz) {
		
		int	ax, ay, az, ayw, azw, axw;
		
		ax = (int) (katamuki.x * 1000);
		ay = (int) (katamuki.y * 1000);
		az = (int) (katamuki.z * 1000);
		
		if (ax < 0) {
			axw = -1;
		} else {
			axw = 1;
		}
		
		if (ay < 0) {
			ayw = -1;
		} else {
			ayw = 1;
		}
		
		if (az < 0) {
			azw = -1;
		} else {
			azw = 1;
		}
		
		degxyz[0] = (short) ((line_rad_get (0, 0, ax, ay) * 180) / PI);
		degxyz[0] += 180;
		for ( ;degxyz[0] < 0; ) {
			degxyz[0] += 360;
		}
		degxyz[0] = (short) (degxyz[0] % 360);
		
		degxyz[1] = (short) ((line_rad_get (0, 0, ax, az) * 180) / PI);
		degxyz[1] += 180;
		for ( ;degxyz[1] < 0; ) {
			degxyz[1] += 360;
		}
		degxyz[1] = (short) (degxyz[1] % 360);
		
		degxyz[2] = (short) ((line_rad_get (0, 0, az, ay) * 180) / PI);
		degxyz[2] += 180;
		for ( ;degxyz[2] < 0; ) {
			degxyz[2] += 360;
		}
		degxyz[2] = (short) (degxyz[2] % 360);
	}
	
	/// <summary>
	/// Returns the signed shortest step from sdeg to ddeg, with both inputs in 0..359. The result
	/// is negative when the short way goes downward and positive when it goes upward, so it falls
	/// in -180..180. A tie at 180 returns +180. Example: 350 to 10 gives 20, and 30 to 10 gives
	/// -20.
	/// </summary>
	public int deg_ofs_calc (int sdeg, int ddeg) {
		
		int ok2;
		int ok;
		
		// With sdeg above ddeg, going down costs sdeg - ddeg, while going up through 360 costs 360
		// - sdeg + ddeg.
		if (sdeg > ddeg) {
			ok2 = sdeg - ddeg;
			ok = 360 - sdeg + ddeg;
			
			if (ok2 < ok) {
				return -ok2;
			} else {
				return ok;
			}
		}
		
		// With sdeg at or below ddeg, going down through 0 costs sdeg + 360 - ddeg, while going up
		// costs ddeg - sdeg. Equal inputs give ok2 = 360 and ok = 0, so 0 is returned.
		ok2 = sdeg + (360 - ddeg);
		ok = ddeg - sdeg;
		
		if (ok2 < ok) {
			return -ok2;
		} else {
			return ok;
		}
	}
	
	/// <summary>
	/// Unsigned form of deg_ofs_calc: the length of the shorter way round, which for inputs in
	/// 0..359 lies in 0..180. Example: 10 and 350 give 20.
	/// </summary>
	public int abs_deg_ofs_calc (int sdeg, int ddeg) {
		
		int ok2;
		int ok;
		
		if (sdeg > ddeg) {
			ok2 = sdeg - ddeg;
			ok = 360 - sdeg + ddeg;
			
			if (ok2 < ok) {
				if (ok2 < 0) {
					return -ok2;
				} else {
					return ok2;
				}
			} else {
				if (ok < 0) {
					return -ok;
				} else {
					return ok;
				}
			}
		} else {
			ok2 = sdeg + (360 - ddeg);
			ok = ddeg - sdeg;
			
			if (ok2 < ok) {
				if (ok2 < 0) {
					return -ok2;
				} else {
					return ok2;
				}
			} else {
				if (ok < 0) {
					return -ok;
				} else {
					return ok;
				}
			}
		}
	}
	
	/// <summary>
	/// Clearing sensor_data_in makes sys_katamui_sensor_ctrl return early until sensor data is
	/// flagged again. The 9999 sentinel and an init_wait of 10 then force a new base pose.
	/// </summary>
	public void sys_katamuki_deg_init () {
		
		sensor_data_in = 0;
		
		_sys_katamuki.x = (float) 9999;
		_sys_katamuki.init_wait = 10;
	}
	
	/// <summary>
	/// Returns 1 while the calibration countdown is still running, 0 once it has reached 0.
	/// </summary>
	public int sys_katamui_sensor_init_chk () {
		
		if (_sys_katamuki.init_wait > 0) {
			return 1;
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// Returns 1 only when all three angles are in a window around the rest pose: x at most 90 or
	/// at least 270, y at most KEY_DIR_31 or at least 295, and z from KEY_DIR_16 to 70; otherwise
	/// 0.
	/// </summary>
	public int chk_sensor_deg (int degx, int degy, int degz) {
		
		if (degx <= 90 || degx >= 270) {
			if (degy <= KEY_DIR_31 || degy >= 295) {
				if (degz >= KEY_DIR_16 && degz <= 70) {
					return 1;
				}
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Turns the current tilt into direction bits in _katamuki_key on each call. The bits are
	/// cleared first, so an early return or a calibration call leaves no tilt key. Calibration
	/// calls store the current reading as the base; later calls take each angle's signed shortest
	/// offset from the base and set a bit once the offset reaches its dead zone.
	/// </summary>
	public void sys_katamui_sensor_ctrl () {
		
		int	ok, ok2, ok3;
		int	ok4, ok5, ok6;
		int	ok7;
		int	ok9, ok10;
		int	ok11;
		long tmp_katamuki = 0;
		
		short[]	degxyz	= new short[3];
		
		_katamuki_key_work._katamuki_key = 0;
		
		if (sensor_data_in == 0) {
			return;
		}
		
		// While the sentinel is set or the wait has not run out, the current reading becomes the
		// base, so tilt is measured from the pose held on the last such call; the now and mv
		// angles start equal to it.
		if ((_sys_katamuki.x == 9999) || (_sys_katamuki.init_wait > 0)) {
			
			_sys_katamuki = _sys_now_katamuki;
			sys_katamuki_deg_calc (_sys_katamuki, degxyz);
			_katamuki_key_work.base_degx = degxyz[0];
			_katamuki_key_work.base_degy = degxyz[1];
			_katamuki_key_work.base_degz = degxyz[2];
			
			sys_katamuki_deg_calc (_sys_now_katamuki, degxyz);
			_katamuki_key_work.now_degx = degxyz[0];
			_katamuki_key_work.now_degy = degxyz[1];
			_katamuki_key_work.now_degz = degxyz[2];
			
			_katamuki_key_work.mv_degx = _katamuki_key_work.now_degx;
			_katamuki_key_work.mv_degy = _katamuki_key_work.now_degy;
			_katamuki_key_work.mv_degz = _katamuki_key_work.now_degz;
			
			sys_katamuki_deg_calc2 (_sys_now_katamuki, degxyz);
			_katamuki_key_work.nor_degx = degxyz[0];
			_katamuki_key_work.nor_degy = degxyz[1];
			_katamuki_key_work.nor_degz = degxyz[2];
			
			chk_sensor_deg (_katamuki_key_work.nor_degx, _katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz);
		}
		
		// Each calibration call uses up one step of the wait, and no key bits are set until the
		// wait reaches 0.
		if (_sys_katamuki.init_wait > 0) {
			_sys_katamuki.init_wait--;
		} else if (_sys_katamuki.x != 9999) {
			
			sys_katamuki_deg_calc (_sys_now_katamuki, degxyz);
			_katamuki_key_work.now_degx = degxyz[0];
			_katamuki_key_work.now_degy = degxyz[1];
			_katamuki_key_work.now_degz = degxyz[2];
			
			// deg_ofs_calc(now, base) is the signed step from the current angle back to the base.
			// ok2, ok3 and ok become magnitudes below, while ok9, ok10 and ok11 keep the sign.
			// Example: base 180 and now 200 give -20, magnitude 20.
			ok2 = ok4 = ok9 = deg_ofs_calc (_katamuki_key_work.now_degx, _katamuki_key_work.base_degx);
			ok3 = ok5 = ok10 = deg_ofs_calc (_katamuki_key_work.now_degy, _katamuki_key_work.base_degy);
			ok = ok6 = ok11 = deg_ofs_calc (_katamuki_key_work.now_degz, _katamuki_key_work.base_degz);
			
			if (ok2 < 0) {
				ok2 *= -1;
			}
			if (ok3 < 0) {
				ok3 *= -1;
			}
			if (ok < 0) {
				ok *= -1;
			}
			
			_katamuki_key_work._katamuki_key = tmp_katamuki;
			// The z offset drives bits 1 and 8: once its magnitude reaches _key_asobiy, a negative
			// step sets 1 and any other sets 8. The magnitude is kept in _katamuki_power_up_down.
			if (ok >= _katamuki_key_work._key_asobiy) {
				
				if (ok11 < 0) {
						_katamuki_key_work._katamuki_key |= 1L;
					} else {
						_katamuki_key_work._katamuki_key |= 8L;
					}
				if (ok11 < 0) {
						_katamuki_key_work._katamuki_key |= 1L;
					} else {
						_katamuki_key_work._katamuki_key |= 8L;
				}
				_katamuki_key_work._katamuki_power_up_down = (short) ok;
			}
			
			// When a z bit is already set (9 is 1 | 8), the x dead zone is scaled by
			// KEY_ALL_WORK_IDX / 100. Multiplying before dividing keeps the integer percentage
			// from truncating early.
			ok7 = _katamuki_key_work._key_asobix;
			if ((_katamuki_key_work._katamuki_key & 9L) != 0) {
				ok7 = ok7 * KEY_ALL_WORK_IDX / 100;
			}
			
			// The x offset sets 128 when the step back to the base is negative and 64 otherwise,
			// the same bit values the on-screen stick produces.
			if (ok2 >= ok7) {
				if (ok9 < 0) {
					_katamuki_key_work._katamuki_key |= 128L;
				} else {
					_katamuki_key_work._katamuki_key |= 64L;
				}
				_katamuki_key_work._katamuki_power_right_left = (short) ok2;
			}
		} else {
			// The sentinel is still set after the wait has ended, so no tilt key is produced.
			_katamuki_key_work._katamuki_key = tmp_katamuki;
		}
	}
	
	/// <summary>
	/// For key_mode 256 or 768 on an analog button (key_idx from KEY_DIR_ANA_ALL to
	/// KEY_DIR_ANA_ALL4), copies move slot 2 of that button into gauge entry key_idx -
	/// KEY_DIR_ANA_ALL; otherwise only gameWork.msg is cleared. Example: KEY_DIR_ANA_ALL + 1 writes
	/// entry 1.
	/// </summary>
	public void key_on_proc (int key_idx, int key_mode) {
		
		int	type = 0, key_pos = 0;
		
		gameWork.msg = "";
		
		type = 0;	// normal 
		
		switch (key_mode) {
			
			default:
				break;
			
			case 256:
				if (key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4) {
					type = 1;	// ana
					key_pos = key_idx - KEY_DIR_ANA_ALL;
				}
				break;
				
			case 512:
			case 1024:
				break;
				
			case 768:
				if (key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4) {
					type = 1;	// ana
					key_pos = key_idx - KEY_DIR_ANA_ALL;
				}
				break;
		}
		
		if(type != 0)
		{
			shared_data.analog_gage_x_w[key_pos] = sys_button_set_move[key_idx,2,0];
			shared_data.analog_gage_y_w[key_pos] = sys_button_set_move[key_idx,2,1];	
		}
	}
	
	public void key_on_proc_menu (int key_idx, int key_mode) {
		
	}
	
	/// <summary>
	/// Maps a touch on the stick button to eight-way direction bits in
	/// shared_data.analog_key_dir_flg. _KEY_DIR_SOFT1 reads move slot 0 and 768 reads slot 2.
	/// _KEY_DIR_SELECT or 512 clears the stick state, and other modes change nothing.
	/// </summary>
	public void key_on_proc_ana (int key_idx, int key_mode) {
		
		int	type;
		int	key_pos = 0;
		long	key_flg;
		int	key_work_idx;
		int	ofsx, ofsy;
		int	dx, dy;
		int	dist;
		int	dir;
		int	i, j;
		int key_work_dir_max;
		
		type = 0;
		
		switch ((long) key_mode) {
			
			default:
				break;
			
			case _KEY_DIR_SOFT1:
				type = 1;		// ana on
				key_pos = 0;
				break;
				
			case 768:
				type = 2;		// ana on - move
				key_pos = 2;
				break;
				
			case _KEY_DIR_SELECT:
			case 512:
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
				break;
		}
		
		if(type != 0)
		{
			// Stick centre is x - m + (w + m) / 2, with x, w and m taken from columns 4, 6 and 8;
			// the y side uses 5, 7 and 9. Example: x = 100, w = 200, m = 20 gives 100 - 20 + 110 =
			// 190.
			ofsx = (int) (sys_button_key[key_idx,4] - sys_button_key[key_idx,8] + ((sys_button_key[key_idx,6] + sys_button_key[key_idx,8]) / 2));
			ofsy = (int) (sys_button_key[key_idx,5] - sys_button_key[key_idx,9] + ((sys_button_key[key_idx,7] + sys_button_key[key_idx,9]) / 2));
			
			dx = sys_button_set_move[key_idx, key_pos, 0] - ofsx;
			
			if (dx < 0) {
				dx *= -1;
			}
			
			dy = sys_button_set_move[key_idx, key_pos, 1] - ofsy;
			
			if (dy < 0) {
				dy *= -1;
			}
			
			dist = (int) Mathf.Sqrt ((dx * dx) + (dy * dy));
			
			// A touch further from the centre than column 6, the button width, drops the stick:
			// the flags are zeroed, old_key is cleared and idx_old is set to -1.
			if (dist < 0 || dist > sys_button_key[key_idx,6]) {
				if (shared_data.analog_key_dir_idx_old != -1) {
					shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
				}
				old_key = 0;
				shared_data.analog_key_dir_idx_old = -1;
	
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				
				return;
			}
			
			key_flg = 0;
			
			dir = 8;
			
			dist = get_distance (ofsx, ofsy, sys_button_set_move[key_idx, key_pos, 0], sys_button_set_move[key_idx, key_pos, 1]);
			
			// Inner dead zone, with radius KEY_DIR_6 when japan is set and KEY_DIR_8 otherwise.
			// The previous direction is published once more and old_key is cleared, so a second
			// call inside the zone publishes 0.
			if (japan) {
				if (dist < KEY_DIR_6) {
					shared_data.analog_key_dir_flg = old_key;
					shared_data.analog_key_dir_flg_old = old_key;
					old_key = 0;
					return;
				}
			} else {
				if (dist < KEY_DIR_8) {
					shared_data.analog_key_dir_flg = old_key;
					shared_data.analog_key_dir_flg_old = old_key;
					old_key = 0;
					return;
				}
			}
			
			// search_deg4096 gives the touch angle around the centre in units of 4096 per turn;
			// the raw value is also exposed as shared_data.key_deg.
			key_work_idx = search_deg4096 (ofsx, ofsy, sys_button_set_move[key_idx, key_pos, 0], sys_button_set_move[key_idx, key_pos, 1]);
			shared_data.key_deg = key_work_idx;
			gameWork.key_dis = 1000;
			
			if (dir == 4) {
				key_work_idx += 4096 / dir / 2;
				for ( ;key_work_idx < 0; ) {
					key_work_idx += 4096;
				}
				
				for ( ;key_work_idx >= 4096; ) {
					key_work_idx -= 4096;
				}
				
				key_work_dir_max = key_work_idx % (4096 / dir);
				key_work_idx /= 4096 / dir;
				
				if (dir == 4) {
					key_work_idx *= 2;
				}
				
				switch (key_work_idx) {
					
					case 0:
						key_flg |= 64L;
						break;
					
					case 1:
						key_flg |= 72L;
						break;
					
					case 2:
						key_flg |= 8L;
						break;
					
					case 3:
						key_flg |= 136L;
						break;
						
					case 4:
						key_flg |= 128L;
						break;
						
					case 5:
						key_flg |= 129L;
						break;
						
					case 6:
						key_flg |= 1L;
						break;
					
					case 7:
						key_flg |= 65L;
						break;
				}
			}
			else {
				i = E_DIR_8DIR;
				j = E_DIR_4DIR;
				// Shifting by half an axis sector (303) places the axis sector around angle 0 at
				// 0..606 after the wrap, so each test below is a running sum of sector widths.
				// Example: a raw value of 1024 becomes 1327, which lies in 1024..1630 and sets 8.
				key_work_idx += j / 2;
				
				for ( ;key_work_idx < 0; ) {
					key_work_idx += 4096;
				}
				
				for ( ;key_work_idx >= 4096; ) {
					key_work_idx -= 4096;
				}
				
				// Sector boundaries are 607, 1024, 1631, 2048, 2655, 3072 and 3679. Each diagonal
				// sector ORs the bits of its two neighbours, e.g. 72 = 64 | 8.
				if (key_work_idx < j) {
					key_flg |= 64L;
				} else if (key_work_idx < j + i) {
					key_flg |= 72L;
				} else if (key_work_idx < j + i + j) {
					key_flg |= 8L;
				} else if (key_work_idx < j + i + j + i) {
					key_flg |= 136L;
				} else if (key_work_idx < j + i + j + i + j) {
					key_flg |= 128L;
				} else if (key_work_idx < j + i + j + i + j + i) {
					key_flg |= 129L;
				} else if (key_work_idx < j + i + j + i + j + i + j) {
					key_flg |= 1L;
				} else {
					key_flg |= 65L;
				}
			}
			
			// The result becomes the dead-zone hold-over and is published as both the current and
			// previous stick flags; idx_old keeps the shifted angle.
			old_key = key_flg;
			
			shared_data.analog_key_dir_flg = key_flg;
			shared_data.analog_key_dir_flg_old = key_flg;
			shared_data.analog_key_dir_idx_old = key_work_idx;
		}
	}
	
	/// <summary>
	/// Returns 1 if any active tracked pointer (old_mv_x not -1) has its old_mv_x2 / old_mv_y2
	/// point inside the rectangle, with start edges inclusive and end edges exclusive; otherwise
	/// returns 0.
	/// </summary>
	private int last_move_chk (int sx, int sy, int ex, int ey) {
		
		int	i;
		int	tmp	= 0;
		
		for (i = 0; i < 3; i++) {
			if(old_mv_x[i] != -1 && sx <= old_mv_x2[i] && ex > old_mv_x2[i] && sy <= old_mv_y2[i] && ey > old_mv_y2[i]){
				return 1;
			}
		}
		return (tmp);
	}
	
	/// <summary>
	/// Picks a pointer slot 0..2 for a touch. An occupied slot within ofs + ofs_add on both axes is
	/// returned at once; otherwise the first free slot is preferred and the nearest occupied slot
	/// by dx + dy is the fallback. Example: with ofs 10, ofs_add 5 and slot 0 at (100, 100), a
	/// touch at (110, 112) returns 0.
	/// </summary>
	private int getPointerId (int x, int y, int ofs, int ofs_add) {
		
		// (0, 0) counts as no touch.
		if (x == 0 && y == 0) return -1;
		
		int		i, pi;
		int		ptr		= 9999;
		int		pk		= -1;
		int		add_idx	= -1;
		int sub_dist;
		int sub_dist2;
		int calc_ofs	= ofs + ofs_add;
		
		add_idx = -1;
		
		for (i = 0; i < 3; i++) {
			
			if (old_mv_x[i] == -1) {
				if (add_idx == -1) {
					add_idx = i;
				}
			} else {
				sub_dist = old_mv_x[i] - x;
			
				if (sub_dist < 0) {
					sub_dist *= -1;
				}
				
				sub_dist2 = old_mv_y[i] - y;
			
				if (sub_dist2 < 0) {
					sub_dist2 *= -1;
				}
				
				if (sub_dist <= calc_ofs && sub_dist2 <= calc_ofs) {
					return i;
				} else {
					pi = (sub_dist + sub_dist2);
					if (ptr > pi) {
						pk		= i;
						ptr		= pi;
					}
				}
			}
		}
		
		// With ofs 0, only an existing pointer is matched: the nearest one, or -1 if no slot is in
		// use.
		if (ofs == 0) {
			return pk;
		}
		
		// With all three slots busy, the nearest pointer is used instead.
		if (add_idx == -1) {
			return pk;
		}
		
		return add_idx;
	}
	
	/// <summary>
	/// Replays the touch events buffered since the last frame into the button handlers, then
	/// releases the stick if no tracked pointer remains on the move button.
	/// </summary>
	private void sys_touch_ctrl () {
		
		old_ev_time++;
		
		int		i;
		
		key_up_down_flg = 0;
		key_ctrl_move_flg = 1;
		
		// Double buffer: the half filled since the last call becomes sys_touch_now_idx and is
		// replayed, while the other half is emptied to collect new events. Example: with swap 0,
		// half 0 is replayed and swap becomes 1.
		sys_touch_now_idx = sys_touch_swap;
		sys_touch_swap = ((sys_touch_swap + 1) & 0x0001);
		sys_touch_on_cnt[sys_touch_swap] = 0;
		sys_touch_off_cnt[sys_touch_swap] = 0;
		
		in_key_work = out_key_work = 0;
		key_reset_buff_idx = 0;
		
		// Type 0 rows go to sys_key_button_on, 1 to sys_key_button_move and 2 to
		// sys_key_button_off, in buffered order; other types are ignored.
		for (i = 0; i < sys_touch_on_cnt[sys_touch_now_idx]; i++) {
			
			if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 0) {
				sys_key_button_on (sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
			} else if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 1) {
				
				sys_key_button_move (sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
				
			} else if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 2) {
				
				sys_key_button_off (sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
				
			}
		}
		
		// If the move button is placed (x not -1), no tracked pointer lies inside it and the stick
		// flag is set, the stick state and both sys_on_key_buff entries are cleared.
		if (sys_button_key[KEY_DIR_MOVE, 4] != -1) {
			
			int x, y, endx, endy;
			x = (int) sys_button_key[KEY_DIR_MOVE, 4];
			y = (int) sys_button_key[KEY_DIR_MOVE, 5];
			endx = x + (int) sys_button_key[KEY_DIR_MOVE, 6];
			endy = y + (int) sys_button_key[KEY_DIR_MOVE, 7];
			
			int r = last_move_chk (x, y, endx, endy);
			
			if (r == -1 || (r == 0 && shared_data.analog_key_dir_flg != 0)) {
				
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
				
				for (i = 0; i < 2; i++) {
					sys_on_key_buff[i] = 0;
				}
			}
		}
		
		// key_ctrl_move_flg is 1 only while the replay above is running.
		key_ctrl_move_flg = 0;
	}
	
	/// <summary>
	/// Per-frame key step. The order matters: soft-label flags first, then the buffer switch, tilt,
	/// sys_key_ctrl, and finally _key_set before _key_make.
	/// </summary>
	private void key_ctrl () {
		
		gameLibWork.menu_return[0]		= 0;
		gameLibWork.menu_return[1]		= 0;
		gameLibWork.menu_end[0]			= 0;
		gameLibWork.menu_end[1]			= 0;
		
		shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];
		
		// Slot 0 counts as return for 戻る, やめる or BACK and as end for 終了 or EXIT; slot 1 accepts
		// the same labels except やめる.
		if (gameLibWork.soft_label[0] != null) {
			if (gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる") {
				gameLibWork.menu_return[0] = 1;
			}
			
			if (gameLibWork.soft_label[0] == "終了") {
				gameLibWork.menu_end[0] = 1;
			}
			
			if (gameLibWork.soft_label[0] == "BACK") {
				gameLibWork.menu_return[0] = 1;
			}
			
			if (gameLibWork.soft_label[0] == "EXIT") {
				gameLibWork.menu_end[0] = 1;
			}
		}
		
		if (gameLibWork.soft_label[1] != null) {
			if (gameLibWork.soft_label[1] == "戻る") {
				gameLibWork.menu_return[1] = 1;
			}
			
			if (gameLibWork.soft_label[1] == "終了") {
				gameLibWork.menu_end[1] = 1;
			}
			
			if (gameLibWork.soft_label[1] == "BACK") {
				gameLibWork.menu_return[1] = 1;
			}
			
			if (gameLibWork.soft_label[1] == "EXIT") {
				gameLibWork.menu_end[1] = 1;
			}
		}
		
		int		d0_w = sys_key_buff_idx_chg ();
		
		if (chk_key_req_ana () == 0) {
			shared_data.analog_key_dir_flg = 0;
		}
		
		long		d5, d6;
		
		sys_katamui_sensor_ctrl ();
		gameWork.key = shared_data.analog_key_dir_flg;
		
		d6 = sys_key_ctrl (d0_w, out d5);
		
		// A result of -1 from sys_key_ctrl discards all input this frame, including the stick flag
		// and the triggers.
		if (d6 == -1) {
			shared_data.analog_key_dir_flg = 0;
			gameWork.key = 0;
			gameWork.key_trg = 0;
			gameLibWork.joyTrg = 0;
			gameLibWork.joyNowTrg = 0;
			
			d6 = 0;
			d5 = 0;
		}
		
		gameWork.key |= d6;
		gameWork.up_key = d5;
		
		// _key_set must run first, because _key_make reads the joy and joyOffTrg it stores.
		_key_set (gameLibWork, gameWork.key, gameWork.up_key);
		_key_make (gameLibWork);
		
		gameWork.key_trg = gameLibWork.joyTrg;
		
		if (shared_data.not_sel_cnt > 0) {
			shared_data.not_sel_cnt--;
			
		}
		
		// Holding any DEF_KEY_MOVE bit drops the dead-zone hold-over kept in old_key.
		if ((gameLibWork.joy & DEF_KEY_MOVE) != 0) {
			old_key = 0;
		}
		
	}
	
	/// <summary>
	/// Moves the last joy into joyKeyOld, then stores this frame's held bits and release bits.
	/// </summary>
	public void _key_set (GameLib app, long now_key, long up_key) {
		
		app.joyKeyOld = app.joy;
		
		app.joy = now_key;
		app.joyOffTrg = up_key;
	}
	
	/// <summary>
	/// Derives the edge and held triggers from joy and the value saved on the previous call, merges
	/// the queued back and menu bits, and mutes everything while the flip counters or joy_wait
	/// require it.
	/// </summary>
	public void _key_make (GameLib app) {
		
		long	key;
		long	key2;
		long	key3;
		long	key4;
		
		key		= app.joy;
		key2	= app.joyTrg;
		
		// Press edge: bits held now but not on the previous call. Example: joyOld = 64 and joy =
		// 72 give 8.
		app.joyTrg	= (key ^ app.joyOld) & key;
		key3		= app.joyTrg;
		
		// joyAdd holds bits held now or on the previous call, and joyAddTrg is its rising edge.
		app.joyAdd		= key | app.joyOld;
		app.joyAddTrg	= (app.joyAdd ^ app.joyAddOld) & app.joyAdd;
		key4			= app.joyAddTrg;
		
		
		backKeyOnFlg = 0;
		// backKeyPadFlg is cleared on every call, so backKeyOnFlg is set only if onKeyEventBack
		// ran since the previous call and a back bit is queued.
		if (backKeyTrg != 0 && backKeyPadFlg != 0) {
			backKeyOnFlg = 1;
		}
		backKeyPadFlg = 0;
		
		app.joyNowTrg = app.joyTrg;
		
		// From here joyTrg is rebuilt as the release bits that are also in joy, plus the one-shot
		// back and menu bits; the press edge stays in joyNowTrg.
		app.joyTrg = app.joyOffTrg & app.joy;
		
		app.joyTrg = app.joyTrg | backKeyTrg;
		backKeyTrg = 0;
		
		app.joyTrg = app.joyTrg | menuKeyTrg;
		menuKeyTrg = 0;
		
		// While either flip counter is non-zero, all outputs are zeroed and joy_wait is set to 2.
		// After the counters clear, the next call counts down to 1 and is still muted, and the
		// call after that passes input. Example: joy_wait = 3 from onKeyEventBack mutes two calls.
		if (gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0) {
			app.joyTrg = 0;
			app.joy = 0;
			app.joy_wait = 2;
			app.joyAdd = 0;
			app.joyAddTrg = 0;
			app.joyNowTrg = 0;
		} else if (app.joy_wait > 0) {
			app.joy_wait--;
			
			if (app.joy_wait > 0) {
				app.joyTrg = 0;
				app.joy = 0;
				app.joyAdd = 0;
				app.joyAddTrg = 0;
				app.joyNowTrg = 0;
			}
		}
		
		app.joyAddOld = app.joyAdd;
		
		// joyOld takes the raw key read at the start, not the muted value, so a key held through a
		// muted period gives no press edge when muting ends.
		app.joyOld	= key;
		return;
	}
	
	/// <summary>
	/// Handles a back event by taking the first matching case in priority order. The cases are an
	/// open return menu, a dialog or selection, the stan button display in phase KEY_DIR_20, a
	/// queued backKeyChk, and then, only in mode 0, the end-of-game flow.
	/// </summary>
	public void onKeyEventBack (int mode) {
		
		int	chk = 0;
		int back2 = 0;
		
		if (gameLibWork.menu_return[0] == 1) {
			backKeyTrg |= _KEY_DIR_SOFT1;
			
			chk = 1;
		} else if (gameLibWork.menu_return[1] == 1) {
			backKeyTrg |= 512L;
			chk = 1;
		} else if (gameLibWork.dialogFlg != 0 || gameLibWork.ret_sel_flg != 0) {
			backKeyTrg |= _KEY_DIR_SELECT;
			chk = 1;
		} else if(gameLibWork.stan_button_draw_time != 0 && gameLibWork.gamPha == KEY_DIR_20){
			
			gameLibWork.stan_button_draw_time = 0;
			gameLibWork.stan_button_ani_time = 0;
			chk = 1;
		} else if (backKeyChk != 0) {
			backKeyTrg |= backKeyChk;
			backKeyChk = 0;
			chk = 1;
		} else if (mode == 0) {
			
			back2 = 0;
			
			if (twitter_req_stat != 0) {
				backKeyTrg |= _KEY_DIR_SOFT1;
				back2 = 1;
			}
			
			if (back2 == 0) {
				// A first back press with back_enable_flg set starts the end flow (game_end_flg 1)
				// and mutes keys with joy_wait 3. States above 2 other than 5 move to 4, and in
				// phase 7 the key work and cursor are also reset.
				if (gameLibWork.game_end_flg == 0 && back_enable_flg != 0) {
					gameLibWork.game_end_flg = 1;
					gameLibWork.joy_wait = 3;
				} else if (gameLibWork.game_end_flg > 2 && gameLibWork.game_end_flg != 5 ) {
					
					gameLibWork.game_end_flg = 4;
					if(gameLibWork.gamPha == 7){
						sys_key_work_init ();
						check_dem_key_csr_pos_set(gameLibWork.selNum, -1);
					}
				}
			}
		}
		
		// Raised on every call, so _key_make can pair it with a queued back bit.
		backKeyPadFlg = 1;
	}
	
	/// <summary>
	/// Moves a pending shared menu bit into menuKeyTrg so that _key_make fires it once.
	/// </summary>
	public void onKeyEventMenu () {
		
		if (shared_data.menuKeyChk != 0) {
			menuKeyTrg |= shared_data.menuKeyChk;
			shared_data.menuKeyChk = 0;
		}
	}
	
	/// <summary>
	/// Resets every drag slot to unset, with start, end and touch index at -1 and a wait of 5.
	/// </summary>
	public void drag_area_init () {
		for (int i = 0; i < 3; i++) {
			drag_set_flg[i] = 0;
			drag_reset_flg[i] = 0;
			
			drag_start_x[i] = -1;
			drag_start_y[i] = -1;
			drag_end_x[i] = -1;
			drag_end_y[i] = -1;
			drag_idx[i] = -1;
			
			drag_mode[i] = 0;
			drag_time[i] = 0;
			drag_key_area_max[i] = 0;
			drag_wait[i] = 5;
			drag_sub_dist_x[i] = 0;
			drag_sub_dist_y[i] = 0;
		}
	}
	
	/// <summary>
	/// Only marks the slots; drag_area_clr does the clearing, and a slot set again by
	/// drag_area_set_sub in between loses its mark and survives.
	/// </summary>
	public void drag_area_reset () {
		for (int i = 0; i < 3; i++) {
			drag_reset_flg[i] = 1;
		}
	}
	
	public void drag_area_clr () {
		for (int i = 0; i < 3; i++) {
			if (drag_set_flg[i] == 1 && drag_reset_flg[i] == 1) {
				drag_set_flg[i] = 0;
				
				drag_start_x[i] = -1;
				drag_start_y[i] = -1;
				drag_end_x[i] = -1;
				drag_end_y[i] = -1;
				drag_idx[i] = -1;
				
				drag_mode[i] = 0;
				drag_time[i] = 0;
				drag_key_area_max[i] = 0;
				drag_wait[i] = 5;
				drag_sub_dist_x[i] = 0;
				drag_sub_dist_y[i] = 0;
			}
		}
	}
	
	/// <summary>
	/// drag_id must be in 0..2.
	/// </summary>
	public void drag_ctrl_wait_set (int drag_id, int wait) {
		drag_wait[drag_id] = wait;
	}
	
	/// <summary>
	/// For a drag already under way, finds the touch that is new this frame for this slot and moves
	/// the drag start to it plus an offset. A large enough offset switches the slot into drag_mode
	/// 1.
	/// </summary>
	public void drag_ctrl_start_pos_set (int drag_id, int ofx, int ofy) {
		
		if (drag_start_x[drag_id] != -1) {
			
			int i;
			
			int drag_set_x = drag_area_x[drag_id];
			int drag_set_y = drag_area_y[drag_id];
			int drag_set_r = drag_area_wh[drag_id];
			int drag_set_b = drag_area_ht[drag_id];
			
			for (i = 0; i < 3; i++) {
				
				if (touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1) {
					
					// The combined test passes only when drag_idx[drag_id] equals i and the new
					// touch lies strictly inside the slot's first area.
					if ((drag_idx[drag_id] == -1 || drag_idx[drag_id] == i) && ((drag_idx[drag_id] != -1) && (touch_pos_x[i] > drag_set_x && touch_pos_x[i] < drag_set_x + drag_set_r && touch_pos_y[i] > drag_set_y && touch_pos_y[i] < drag_set_y + drag_set_b))) {
						break;
					}
					
				}
				
			}
			
			if (i < 3) {
				
				drag_start_x[drag_id] = touch_pos_x[i] + ofx;
				drag_start_y[drag_id] = touch_pos_y[i] + ofy;
				drag_sub_dist_x[drag_id] = 0;
				drag_sub_dist_y[drag_id] = 0;
				
				// A non-zero offset enters drag_mode 1 when get_distance reports at least 5, and
				// the offset sizes are kept. Example: ofx = -8 and ofy = 0 store drag_sub_dist_x =
				// 8.
				if (ofx != 0 || ofy != 0) {
					if (get_distance (drag_start_x[drag_id], drag_start_y[drag_id], touch_pos_x[i], touch_pos_y[i]) >= 5) {
						drag_mode[drag_id] = 1;
						drag_sub_dist_x[drag_id] = ofx;
						
						if (drag_sub_dist_x[drag_id] < 0) {
							drag_sub_dist_x[drag_id] *= -1;
						}
						
						drag_sub_dist_y[drag_id] = ofy;
						
						if (drag_sub_dist_y[drag_id] < 0) {
							drag_sub_dist_y[drag_id] *= -1;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Uses one rectangle for both the first and the second area.
	/// </summary>
	public void drag_area_set (int drag_id, int x, int y, int wh, int ht, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy) {
		
		drag_area_set_sub (drag_id, x, y, wh, ht, x, y, wh, ht, key_area_ofx, key_area_ofy, key_area_max, key_area_xlen, key_area_width, key_area_height, key_area_addx, key_area_addy);
	}
	
	/// <summary>
	/// x and y are shifted by screen_ofx / screen_ofy, while widths and heights are not. Clearing
	/// drag_reset_flg keeps the slot from being wiped by a pending drag_area_clr.
	/// </summary>
	public void drag_area_set_sub (int drag_id, int x, int y, int wh, int ht, int x2, int y2, int wh2, int ht2, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy) {
		
		drag_set_flg[drag_id] = 1;
		drag_reset_flg[drag_id] = 0;
		
		drag_area_x[drag_id] = x + screen_ofx;
		drag_area_y[drag_id] = y + screen_ofy;
		drag_area_wh[drag_id] = wh;
		drag_area_ht[drag_id] = ht;
		
		drag_area_x2[drag_id] = x2 + screen_ofx;
		drag_area_y2[drag_id] = y2 + screen_ofy;
		drag_area_wh2[drag_id] = wh2;
		drag_area_ht2[drag_id] = ht2;
				
		drag_key_area_max[drag_id] = key_area_max;
		drag_key_area_xlen[drag_id] = key_area_xlen;
		drag_key_area_addx[drag_id] = key_area_addx;
		drag_key_area_addy[drag_id] = key_area_addy;
		drag_key_area_width[drag_id] = key_area_width;
		drag_key_area_height[drag_id] = key_area_height;
		drag_key_area_ofx[drag_id] = key_area_ofx;
		drag_key_area_ofy[drag_id] = key_area_ofy;
	}
}
