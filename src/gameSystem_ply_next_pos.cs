/*
 * Turns a touch on the field map into step-by-step direction keys for the player, and also holds
 * helpers for drawing menu buttons, measuring patterns, reading on-screen key bits and driving an
 * analog scroll bar. touch_pos_chg_key runs each frame: it converts the touch into a tile-aligned
 * world position and works out what was touched. It then asks GSYS for a route point and stores it
 * through ply_next_pos_set. ply_next_pos_key_get turns the stored point into a KEY_DIR_A* bitmask.
 * All of them share the app.ply_next_* fields, where -1 (SYS_W_NONE) means unset, and each hands
 * off to its "2" variant when sys_save[MENU_ROUTE_ADD_DATA] is 1.
 */
using UnityEngine;
using System;
using Pnt;
public partial class gameSystem
{
	public const int BUP_DAIZA = 1;
	public const int BUP_NONE = -1;
	public const int BUP_NORMAL = 0;
	public const int BUP_YMCHA = 2;
	public const int CHR_MAP_SIZE_DOT = 60;
	public const int COMPANION_DATA_ST_IDX = 269;
	public const int DATA_RGB_BAR_BASESC = 0xFFFFFF;
	public const int DATA_RGB_BLACK = 0x000000;
	public const int DATA_RGB_RED = 0xFF0000;
	public const int DATA_RGB_WHITE = 0xFFFFFF;
	/// <summary>
	/// Direction bits built by ply_next_pos_key_get: A8 when y must decrease, A2 when y must
	/// increase, A4 when x must decrease, A6 when x must increase.
	/// </summary>
	public const int KEY_DIR_A2 = 8;
	public const int KEY_DIR_A4 = 128;
	public const int KEY_DIR_A6 = 64;
	public const int KEY_DIR_A8 = 1;
	public const int MAP_CHIP_DOT = 60;
	/// <summary>
	/// Half of MAP_CHIP_DOT; adding it before dividing by 60 rounds a pixel position to the nearest
	/// tile instead of down.
	/// </summary>
	public const int MAP_CHIP_TEN_DOT = 30;
	public const int MENU_ROUTE_ADD_DATA = 28;
	public const int SKILL_AREA_COST_NUM = 30;
	public const int SKILL_AREA_COST_ST = 30;
	public const int SKILL_AREA_GENRE_NUM = 30;
	public const int SKILL_AREA_HITSUYOUP_NUM = 30;
	public const int SKILL_AREA_YUUGOUP_ST = 20;
	public const int SKILL_CHR_BIT_NUM = 15;
	public const int SKILL_CHR_BIT_ST = 602;
	public const int SKILL_ELE_DIGI1 = 16;
	public const int SKILL_ELE_DIGI2 = 17;
	public const int SKILL_ELE_DIGI3 = 18;
	public const int SKILL_ELE_HIDEN = 14;
	public const int SKILL_ELE_KING = 15;
	public const int SKILL_ELE_RYU = 13;
	public const int SKILL_SCR_BIT_1 = 1;
	/// <summary>
	/// Marker for an unset target, marker or talk id in the ply_next_* fields.
	/// </summary>
	public const int SYS_W_NONE = -1;
	public const int WINDOW_COCK_WAIT_TIME = 40;
	/// <summary>
	/// Per-layer zoom factors. touch_pos_chg_key reads the har_CMN_PLY_AREA entry and compares it
	/// with exactly 1.0 to choose between moving at once and remembering the touched tile in
	/// zoom_tx/zoom_ty.
	/// </summary>
	public float[] layer_zoom = new float[7];
	public int PTN_check24;
	public int PTN_keyshDN0;
	public int PTN_keyshUP0;
	// The layer_zoom entry of the field (player) layer.
	public int har_CMN_PLY_AREA = 1;
	/// <summary>
	/// Tile-aligned pixel target remembered while the field layer is zoomed; touch_pos_chg_key
	/// treats -1 and 0 as no pending target and clears it once it is used.
	/// </summary>
	public int zoom_tx;
	public int zoom_ty;
	// The width and height of the system images (texture_tbl) whose size sets a touch area: 0 the
	// select button, 2 the virtual pad.
	public int[] image_file_size = { 120, 120, 0, 0, 200, 200 };
	public int[] monster_image_size;
	/// <summary>
	/// Touch positions in screen pixels; only slot 0 is read here, and -1 means no touch.
	/// </summary>
	public int[] touch_pos_x = new int[3];
	// The key bit of on-screen button i (key area 14 + i).
	public long[] sc_key_tbl = {
		1L << 14, 1L << 15, 1L << 16, 1L << 17, 1L << 18, 1L << 19, 1L << 20, 1L << 21, 1L << 22, 1L << 23, 1L << 24, 1L << 25, 1L << 26, 1L << 27,
		1L << 28, 1L << 29, 1L << 30, 1L << 31, 1L << 32, 1L << 33, 1L << 34, 1L << 35, 1L << 36, 1L << 37, 1L << 38, 1L << 39, 1L << 40, 1L << 41,
		1L << 42, 1L << 43, 1L << 44, 1L << 45, 1L << 46, 1L << 47, 1L << 48, 1L << 49, 1L << 50, 1L << 51, 1L << 52, 1L << 53, 1L << 54, 1L << 55,
	};
/// <summary>
/// Draws one menu item picked by menu_item and, when key_req is non-zero, registers its touch area.
/// While that key's bit is held in app.joy the item is drawn smaller, which gives a pressed look.
/// </summary>
void menu_ckpt_item_draw(GameLib app,int menu_item,int x,int y,int menu_item_type,int menu_item_sel,int key_req)
{
	int[] menu_item_type_work=new int[]{
	  -1,
	  -1,
	  -1,
	  -1,
	  -1,
	  -1
	};

	// One row per menu_item: the pattern drawn when bit 0 of menu_item_sel is clear, the pattern
	// drawn when it is set, and a soft-key label index, or -1 for none in any column.
	int[][] menu_item_work=new int[][]{
	  new int[]{ -1,-1,3 },
	  new int[3]{ -1,-1,-1 },
	  new int[3]{ PTN_check24 ,PTN_check24 ,-1},

	  new int[]{ -1,-1,-1 },
	  new int[3]{ -1,-1,-1 },

	  new int[]{ 14,14,KEY_DIR_27 },

	  new int[]{ 259,259,-1 },

	  new int[3]{ -1,-1,-1 },

	  new int[]{ -1,-1,PTN_keyshUP0 },

	  new int[]{ 146,146,PTN_keyshDN0 },
	  new int[]{ -1,-1,-1 },

	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 },
	  new int[]{ -1,-1,-1 }
	};

	int dat_g_a;
	int ptn_scale=100;
	int rgb_alpha=100;
	int item_x=0;
	int item_y=0;
	if(app.cock_half_wait<WINDOW_COCK_WAIT_TIME)
	{
		dat_g_a=app.cock_draw_alpha;
	}
	else if(app.cock_draw_alpha!=100)
	{
		dat_g_a=app.cock_draw_alpha;
	}
	else
	{
		dat_g_a=100;
	}
	// Scales the window alpha by the percentage saved in sys_save[KEY_DIR_30]; for example, alpha
	// 80 with a saved 50 gives 40.
	dat_g_a=(dat_g_a*app.sys_save[KEY_DIR_30])/100;
	
	// rgb_alpha works as a size percentage from here on: 100 normally, and 70 while the requested
	// key is held.
	if(key_req!=0 && (app.joy&key_idx_flg_tbl[key_req])!=0)
	{
		rgb_alpha=70;
	}

	if((menu_item==0 || menu_item==3)	)
	{
		int wh,ht;
		// When soft_key_ret_hide is non-zero this item is neither drawn nor given a touch area.
		if(app.soft_key_ret_hide==0)
		{
			if(rgb_alpha!=100)
			{
				// Keeps a pressed button centred in its normal 70% footprint. If pattern 10 were
				// 120 wide, wh is 84, the pressed width is 84*70/100=58, item_x is (84-58)/2=13,
				// and the drawn scale becomes 70*70/100=49.
				wh=get_ptn_width(app,10)*70/100;
				ht=get_ptn_height(app,10)*70/100;
				item_x=(wh-(wh*rgb_alpha/100))/2;
				item_y=(ht-(ht*rgb_alpha/100))/2;
			}
			rgb_alpha=rgb_alpha*70/100;

			int color;
			// The value picked here is passed as draw_menu_icon_button's rgb_alpha, so a result
			// above 100 selects its glow drawing.
			if(app.sys_save[20]==0)
			{
				color=icade_col_par_get();
			}
			else
			{
				color=100;
			}
			draw_menu_icon_button(app,KEY_DIR_23,x+item_x,y+item_y,rgb_alpha,key_req,100,color,0,0,0,0);
		}
	}
	else if(menu_item==6)
	{
		if(rgb_alpha!=100)
		{
			int wh,ht;
			wh=get_ptn_width(app,10)*70/100;
			ht=get_ptn_height(app,10)*70/100;
			item_x=(wh-(wh*rgb_alpha/100))/2;
			item_y=(ht-(ht*rgb_alpha/100))/2;
		}
		rgb_alpha=rgb_alpha*70/100;
		draw_menu_icon_button(app,259,x+item_x,y+item_y,rgb_alpha,key_req,dat_g_a,100,0,0,0,0);
	}
	else if(menu_item==2)
	{
		if(rgb_alpha!=100)
		{
			int wh,ht;
			wh=get_ptn_width(app,10)*70/100;
			ht=get_ptn_height(app,10)*70/100;
			item_x=(wh-(wh*rgb_alpha/100))/2;
			item_y=(ht-(ht*rgb_alpha/100))/2;
		}
		rgb_alpha=rgb_alpha*70/100;
		draw_menu_icon_button(app,PTN_check24,x+item_x,y+item_y,rgb_alpha,key_req,dat_g_a,100,0,0,0,0);
	}
	else if(menu_item==5)
	{
		if(rgb_alpha!=100)
		{
			int wh,ht;
			wh=get_ptn_width(app,10)*70/100;
			ht=get_ptn_height(app,10)*70/100;
			item_x=(wh-(wh*rgb_alpha/100))/2;
			item_y=(ht-(ht*rgb_alpha/100))/2;
		}
		rgb_alpha=rgb_alpha*70/100;
		draw_menu_icon_button(app,263,x+item_x,y+item_y,rgb_alpha,key_req,100,100,0,0,0,0);
	}
	else if(menu_item==9 ||menu_item==8)
	{
		// Items 8 and 9 are drawn at full scale with no pressed shrink, and their touch area takes
		// the pattern's size, or 0x0 when the row has no pattern.
		if(menu_item_work[menu_item][0]>=0)
		{
			draw_ptn_sub2(app,menu_item_work[menu_item][0],x+item_x,y+item_y,ptn_scale,ptn_scale,0,dat_g_a,100,0,0,0,0,0,0);
		}
		if(key_req!=0)
		{
			int wh=menu_item_work[menu_item][0]>=0?get_ptn_width(app,menu_item_work[menu_item][0]):0;
			int ht=menu_item_work[menu_item][0]>=0?get_ptn_height(app,menu_item_work[menu_item][0]):0;
			sys_key_req(key_req,x,y,wh,ht,1,2);
		}
	}
	else if(menu_item==1)
	{
		if(rgb_alpha!=100)
		{
			int wh,ht;
			wh=get_ptn_width(app,10)*70/100;
			ht=get_ptn_height(app,10)*70/100;
			item_x=(wh-(wh*rgb_alpha/100))/2;
			item_y=(ht-(ht*rgb_alpha/100))/2;
		}
		rgb_alpha=rgb_alpha*70/100;
		// The touch area here is registered with request 8 whatever key_req is, while the pressed
		// look still follows key_req.
		draw_menu_icon_button(app,262,x+item_x,y+item_y,rgb_alpha,8,dat_g_a,100,0,0,0,0);
	}
	else
	{
		int wh,ht;
		wh=0;
		ht=0;
		// A negative entry means no background pattern; wh and ht then stay 0 unless the item
		// pattern below sets them.
		if(menu_item_type_work[menu_item_type]>=0)
		{
			draw_ptn(app,menu_item_type_work[menu_item_type],x,y);
			wh=get_ptn_width(app,menu_item_type_work[menu_item_type]);
			ht=get_ptn_height(app,menu_item_type_work[menu_item_type]);
		}
		// Bit 0 of menu_item_sel chooses column 0 or 1. Column 2, when present, indexes the
		// Japanese or English soft-key text, drawn at offset (25,15).
		if(menu_item_work[menu_item][menu_item_sel&0x1]>=0)
		{
			draw_ptn(app,menu_item_work[menu_item][menu_item_sel&0x1],x,y);
			if(menu_item_work[menu_item][2]>=0)
			{
				__setColor(app,DATA_RGB_WHITE);
				setHutiColor(app,0);
				if(japan)
				{
					drawString_sub(app,sftKeyTbl[menu_item_work[menu_item][2]],x+25,y+15,9);
				}
				else
				{
					drawString_sub(app,e_sftKeyTbl[menu_item_work[menu_item][2]],x+25,y+15,9);
				}
			}
			// The touch area takes the size of the item pattern, replacing the background size.
			wh=get_ptn_width(app,menu_item_work[menu_item][(menu_item_sel&0x1)]);
			ht=get_ptn_height(app,menu_item_work[menu_item][(menu_item_sel&0x1)]);
		}

		if(key_req!=0)
		{
			sys_key_req(key_req,x,y,wh,ht,1,2);
		}
	}
}

/// <summary>
/// all_ptn holds four ints per pattern, and slot 2 is the width. The result is 0 when the image
/// entry the pattern maps to in shared_data.all_img is -1.
/// </summary>
int get_ptn_width(GameLib app,int ptn)
{
	int work;
	int img_idx;
	
	work=ptn<<2;
	img_idx=app.all_idx[ptn];
	if(shared_data.all_img[img_idx]==-1)
	{
		return 0;
	}
	return (app.all_ptn[work+2]*(true?1:0));
}

/// <summary>
/// Same lookup as get_ptn_width but returns slot 3, the height.
/// </summary>
int get_ptn_height(GameLib app,int ptn)
{
	int work;
	int img_idx;
	work=ptn<<2;
	img_idx=app.all_idx[ptn];
	if(shared_data.all_img[img_idx]==-1)
	{
		return 0;
	}
	return (app.all_ptn[work+3]*(true?1:0));
}

/// <summary>
/// Draws the window frame, then registers the touch area with sys_key_req_hosei_flg cleared for
/// that call only; the flag is left at 1 afterwards.
/// </summary>
void draw_win_cur_area(GameLib app,int x,int y,int wh,int ht,int mode,long key_req)
{
	window_draw3(app,x,y,wh,ht,mode);
	if(key_req!=0)
	{
		app.sys_key_req_hosei_flg=0;
		sys_key_req((int)key_req,x,y,wh,ht,1,2);
		app.sys_key_req_hosei_flg=1;
	}
}
/// <summary>
/// A negative mode skips the frame but still registers the touch area.
/// </summary>
void draw_win_cur_area(GameLib app,int x,int y,int wh,int ht,int mode,int col,int rgb_alpha,long key_req)
{
	if(mode>=0)
	{
		window_draw(app,x,y,wh,ht,mode,col,rgb_alpha);
	}
	if(key_req!=0)
	{
		app.sys_key_req_hosei_flg=0;
		sys_key_req((int)key_req,x,y,wh,ht,1,2);
		app.sys_key_req_hosei_flg=1;
	}
}

/// <summary>
/// Counts how many of SYS_KEY_BUTTON_OFF and SYS_KEY_BUTTON_MOVE_END are set in stat, giving 0, 1
/// or 2.
/// </summary>
int sys_stat_ico_draw_sub(GameLib app,int x,int y,int stat,int mode,int scale)
{
	int ptn=0;
	if((stat&SYS_KEY_BUTTON_OFF)!=0)
	{
		ptn++;
	}
	if((stat&SYS_KEY_BUTTON_MOVE_END)!=0)
	{
		ptn++;
	}	

	int font_x=x;
	int font_y=y;
	
	return ptn;
}

/// <summary>
/// Returns the lowest index whose bit is set in key, or -1 if none is. For example, key
/// 1L&lt;&lt;16 gives 2.
/// </summary>
int get_sc_key_idx(long key)
{
	int idx;
	int answer=-1;

	for(idx=0;idx<sc_key_tbl.Length;idx++)
	{
		if((key & sc_key_tbl[idx])!=0)
		{
			answer=idx;
			break;
		}
	}
	return answer;
}

/// <summary>
/// keySta is a key area number starting at 14. keyCnt consecutive bits are ORed together, so keySta
/// 16 with keyCnt 3 gives bits 16, 17 and 18. keySta-14+keyCnt must not exceed the 42 table
/// entries.
/// </summary>
long tap_key_get(int keySta,int keyCnt)
{
	long answer;
	int idx;

	keySta=keySta-14;
	answer=0;


	for(idx=keySta;idx<(keySta+keyCnt);idx++)
	{
		answer |= sc_key_tbl[idx];
	}
	return answer;
}

/// <summary>
/// Index of the pressed key within its group. Bit 17 with keySta 16 gives 3-2=1. When no bit in the
/// group is set the result is -1-(keySta-14), such as -3 for keySta 16, so any negative result
/// means none.
/// </summary>
int get_tap_key_idx(long trg,int keySta,int keyCnt)
{
	int answer=get_sc_key_idx(trg & tap_key_get(keySta,keyCnt)) - (keySta-14);
	return answer;
}

/// <summary>
/// Widths and heights are stored as interleaved pairs; size_flg 1 picks the second value of pair
/// idx, and any other value picks the first.
/// </summary>
int get_mon_image_size(int idx,int size_flg)
{
	int work=0;
	if(size_flg==1)
	{
		work=1;
	}
	return monster_image_size[(idx<<1)+work];
}

/// <summary>
/// Same pair lookup on image_file_size; idx 2 with size_flg 1 gives 200.
/// </summary>
int get_sys_image_size(int idx,int size_flg)
{
	int work=0;
	if(size_flg==1)
	{
		work=1;
	}
	return image_file_size[(idx<<1)+work];
}

void menu_bup_img_set(GameLib app)
{
}

void menu_bup_sub_img_del(GameLib app)
{
}

/// <summary>
/// Reads entries 4 and 5 of the six COMPANION_DATA_ST_IDX slots, scr_hensu[273] and [274], and
/// switches on the BUP_ values.
/// </summary>
void menu_bup_img_reset(GameLib app)
{
    int idx;

    for(idx=4;idx<6;idx ++ )
	{
		int bup_idx;
		bup_idx=app.scr_hensu[269+idx];
		switch(bup_idx)
		{
			case BUP_NONE:
				break;
			case BUP_NORMAL:
				break;
			case BUP_DAIZA:
				break;
			case BUP_YMCHA:
				break;
		}
    
	}
}

void menu_bup_img_delete(GameLib app)
{
}

/// <summary>
/// Draws base pattern 10 scaled by scale and centres ptn on it. With a base 120 wide and an icon 60
/// wide at scale 70, wh is 84, the icon is 42 and its offset is 42-21=21. rgb_alpha above 100 draws
/// the icon plainly and then again with flag 4096 at 70/70. The touch area is the scaled base grown
/// by ofx..ofh.
/// </summary>
void draw_menu_icon_button(GameLib app,int ptn,int x,int y,int scale,int key_req,int alpha,int rgb_alpha,int ofx=0,int ofy=0,int ofw=0,int ofh=0)
{
    int up;
	int wh=get_ptn_width(app,10)*scale/100;
	int ht=get_ptn_height(app,10)*scale/100;
	
	int buttonImgWh=get_ptn_width(app,ptn)*scale/100;
	int buttonImgHt=get_ptn_height(app,ptn)*scale/100;
	/*
	ボタン下敷き
	*/
	if(rgb_alpha<=100)
	{
		draw_ptn_sub2(app,10,x,y,scale,scale,0,alpha,rgb_alpha,0,0,0,0,0,0);	
		/*
		ボタン表示
		*/
		draw_ptn_sub2(app,ptn,x+(wh/2-buttonImgWh/2),y+(ht/2-buttonImgHt/2),scale,scale,0,alpha,rgb_alpha,0,0,0,0,0,0);	 
	}
	else
	{
		draw_ptn_sub2(app,10,x,y,scale,scale,0,alpha,rgb_alpha,0,0,0,0,0,0);	
		draw_ptn_sub2(app,ptn,x+(wh/2-buttonImgWh/2),y+(ht/2-buttonImgHt/2),scale,scale,0,alpha,100,0,0,0,0,0,0);	 
		/*光色*/
		draw_ptn_sub2(app,ptn,x+(wh/2-buttonImgWh/2),y+(ht/2-buttonImgHt/2),scale,scale,4096,70,70,0,0,0,0,0,0);
	}
	
	
	if(key_req!=0)
	{
		sys_key_req(key_req,x+ofx,y+ofy,wh+ofw,ht+ofh,1,2);	
	}
}

/// <summary>
/// Mode 0 reads the vertical gauge position and any other mode the horizontal one. The result is
/// the distance past start plus the screen offset, clamped to 0..dist, so gauge y 130 with start
/// 100, offset 0 and dist 200 gives 30.
/// </summary>
int get_analog_item_bar_cur_pos(GameLib app,int start,int dist,int mode,int ana_key_idx)
{
	int work;
	if(mode==0)
	{
		work=shared_data.analog_gage_y_w[ana_key_idx]-(start+screen_ofy);
	}
	else
	{
		work=shared_data.analog_gage_x_w[ana_key_idx]-(start+screen_ofx);
	}
	if(work<0)
	{
		work=0;
	}
	else if(work>dist)
	{
		work=dist;
	}
	return work;
}

/// <summary>
/// Draws a 14-pixel-wide bar whose thumb can travel all_ht-63 pixels. When the list is no longer
/// than the view, the bar is simply filled red.
/// </summary>
void draw_item_bar_analog(GameLib app,int x,int y,int all_ht,int base_ht,int disp_ht,int now_pos)
{
	int pos;
   
	pos=all_ht-63;
	
	__setColor(app,DATA_RGB_BAR_BASESC);
	fillRect(x,y,14,all_ht);
	__setColor(app,DATA_RGB_BLACK);
	fillRect(x+2,y+2,10,all_ht-4);
	if(base_ht>disp_ht)
	{
		int dot_per;
		// 16.16 fixed point: with all_ht 263 (travel 200), base 500, disp 300 and now_pos 100,
		// dot_per is 32767, then 6553400, so the thumb sits 99 pixels down. The products stay in
		// int range while now_pos is at most base_ht-disp_ht and the travel is below 32768.
		dot_per=now_pos*65535/(base_ht-disp_ht);
		dot_per=dot_per*pos;
		__setColor(app,DATA_RGB_RED);
		// The height reduces to thumb offset + 12, so the red fill runs from y+4 to just past the
		// thumb.
		fillRect(x+4,y+4,6,(y+((dot_per/65535)-(y+4)))+16);
		draw_ptn_sub(app,258,x-10,y+(dot_per/65535),89,90,0);
		sys_key_req(KEY_DIR_ANA_ALL3,x-3,y-KEY_DIR_31,63,all_ht+90,1,2);
	}
	else
	{
		__setColor(app,DATA_RGB_RED);
		fillRect(x+4,y+4,6,all_ht-8);
	}
}

/// <summary>
/// Turns the bar position into the first visible index of a grid with retu columns and next_dist
/// pixels per row; dist, retu and next_dist must be non-zero.
/// </summary>
void analog_item_start_idx_move(GameLib app,int ana_key_idx,int start,int dist,int next_dist,int mode,int list_max,int disp_max,int retu,ref int idx_start)
{
	int cur_pos,hosei_y;
	int hosei;
	
	cur_pos=get_analog_item_bar_cur_pos(app,start,dist,mode,ana_key_idx);
	cur_pos=cur_pos*65535/dist;
	hosei=list_max-(disp_max-retu);
	if(hosei<0)
	{
		hosei=0;
	}
	// Example: list_max 20, disp_max 8, retu 2, next_dist 50, bar halfway (32767) gives hosei 14
	// and 350 pixels, then 174, then idx_start 6. At the bar end idx_start would be 14; 14+8
	// overflows 20, so it becomes (21/2*2)-8=12.
	hosei_y=hosei/retu*next_dist;
	hosei_y=hosei_y*cur_pos;
	hosei_y=hosei_y/65535;
	idx_start=hosei_y/next_dist*retu;
	if((idx_start+disp_max)>list_max)
	{
		idx_start=(list_max+(retu-1))/retu*retu-disp_max;
		if(idx_start<0)
		{
			idx_start=0;
		}	
	}
}

/// <summary>
/// Only the first three ranges, 0-9, 10-19 and 20-29, are tested. The last match wins, and 0 also
/// comes back for numbers outside them, so 15 gives 1 and 45 gives 0.
/// </summary>
int skill_zoku_get(int skill_no)
{
	int answer=0;
	int idx;
	int[] s_st_tbl=new int[]{0,10,SKILL_AREA_YUUGOUP_ST,0,SKILL_AREA_COST_ST,60,90
	};
	int[] s_num_tbl=new int[]{10,10,10,SKILL_AREA_HITSUYOUP_NUM,SKILL_AREA_COST_NUM,SKILL_AREA_GENRE_NUM,SKILL_AREA_GENRE_NUM
	};
	
	for(idx=0;idx<3;idx++)
	{
		if(s_st_tbl[idx]<=skill_no && (s_st_tbl[idx]+s_num_tbl[idx])>skill_no )
		{
			answer=idx;
		}
	}
	return answer;
}


/// <summary>
/// 9999 leaves that axis unchanged; other values are stored as short.
/// </summary>
void key_pos_chg(int ofx,int ofy)
{
	if(ofx!=9999)
	{
		shared_data.key_disp_ofs[0].ofsX =(short)ofx;
	}
	if(ofy!=9999)
	{
		shared_data.key_disp_ofs[0].ofsY =(short)ofy;
	}
}

/// <summary>
/// Saves the low 16 bits of x and y as byte pairs in sys_save[200..203], so x=300 stores 44 and 1.
/// The saved data is then written out.
/// </summary>
void key_pos_save(GameLib app,int x,int y)
{
	app.sys_save[200]=(sbyte)(x&0x0000ff);
	app.sys_save[201]=(sbyte)((x>>8)&0x0000ff);
	app.sys_save[202]=(sbyte)(y&0x0000ff);
	app.sys_save[203]=(sbyte)((y>>8)&0x0000ff);
	data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
}

/// <summary>
/// Returns half of the view size minus 240 when pos lies beyond one view edge: muki 0 tests
/// scr_x-60, 2 the far x edge, 3 scr_y-60, and 1 the far y edge. Otherwise, or for another muki, it
/// returns 0. A width of 960 gives 360.
/// </summary>
short view_in_hosei_get(GameLib app,short pos,/*Byte*/sbyte muki)
{
	short answer=0;
	short work;
	switch(muki)
	{
		case 0:
			work=(short)(app.scr_x-60);
			if(pos<=work)
			{
				answer=(short)((app.scr_put_dot_size_x-240)/2);
			}
			break;
		case 2:
			work=(short)(app.scr_x+app.scr_put_dot_size_x);
			if(pos>=work)
			{
				answer=(short)((app.scr_put_dot_size_x-240)/2);
			}
			break;
		case 3:
			work=(short)(app.scr_y-60);
			if(pos<=work)
			{
				answer=(short)((app.scr_put_dot_size_y-240)/2);
			}
			break;
		case 1:
			work=(short)(app.scr_y+app.scr_put_dot_size_y);
			if(pos>=work)
			{
				answer=(short)((app.scr_put_dot_size_y-240)/2);
			}
			break;
	}
	return answer;
}

/// <summary>
/// Packs chr into the low four bits and cnt above them, so chr 3 with cnt 2 gives 0x23; chr must be
/// below 16.
/// </summary>
void menu_stat_img_set(GameLib app,int chr,int cnt)
{
	image_delete(app,4);
	menu_stat_img_set_flg=(sbyte)(chr | (cnt<<4));
}

/// <summary>
/// Adds the best bonus per element to base_per[0..5], which needs at least 8 entries. For each of
/// the first 80 skills the character has learned, only the highest column-7 value per element
/// 13..18 counts, so two HIDEN skills worth 5 and 10 add 10, not 15.
/// </summary>
void get_skill_per_up(GameLib app,int chr,int[] base_per)
{
	int find_counter,find_counter2;
	int[] chk_tbl={
	  SKILL_ELE_RYU,
	  SKILL_ELE_HIDEN,
	  SKILL_ELE_KING,
	  SKILL_ELE_DIGI1,
	  SKILL_ELE_DIGI2,
	  SKILL_ELE_DIGI3
	};
	int[] per_work=new int[8];
	for(find_counter=0;find_counter<8;find_counter++)
	{
		per_work[find_counter]=0;
	}
	for(find_counter=0;find_counter<80;find_counter++)
	{
		if(sint_bit_get(app,app.scr_hensu,SKILL_CHR_BIT_ST+(chr*SKILL_CHR_BIT_NUM),SKILL_CHR_BIT_NUM,find_counter+SKILL_SCR_BIT_1)!=0 && skill_data_tbl[find_counter][2]>=SKILL_ELE_RYU && skill_data_tbl[find_counter][2] <= SKILL_ELE_DIGI3)
		{
			for(find_counter2=0;find_counter2<6;find_counter2++)
			{
				if(chk_tbl[find_counter2]==skill_data_tbl[find_counter][2] && per_work[find_counter2]<skill_data_tbl[find_counter][7] )
				{
					per_work[find_counter2]=skill_data_tbl[find_counter][7];
					break;
				}
			}
		}
	}
	for(find_counter=0;find_counter<8;find_counter++)
	{
		base_per[find_counter]+=per_work[find_counter];
	}
}


/// <summary>
/// Returns the first of six party slots at scr_hensu[269..274] holding chr, or -1.
/// </summary>
int get_party_idx(GameLib app,int chr)
{
	int find_counter;
	int answer=-1;


	for(find_counter=0;find_counter<6;find_counter++)
	{
		if(app.scr_hensu[COMPANION_DATA_ST_IDX+find_counter]==chr)
		{
			answer=find_counter;
			break;
		}
	}
	return answer;
}

/// <summary>
/// Stores a move target in world pixels with its talk id: -3 clears every target field, and -2
/// moves the target while keeping the marker and talk id.
/// </summary>
void ply_next_pos_set(GameLib app,int x,int y,int talk_id)
{
	
	if(app.sys_save[MENU_ROUTE_ADD_DATA]==1)
	{
		ply_next_pos_set2(app,x,y,talk_id);
		return;
	}
	if(talk_id==-3)
	{
		app.ply_next_pos_x=-1;
		app.ply_next_pos_y=-1;

		app.ply_next_pos_start_x=-1;
		app.ply_next_pos_start_y=-1;

		app.ply_next_pos_old_x=-1;
		app.ply_next_pos_old_y=-1;
		app.ply_next_key_dir=-1;
		app.ply_next_pos_disp_x=-1;
		app.ply_next_pos_disp_y=-1;

		app.ply_next_hosei_x=-1;
		app.ply_next_hosei_y=-1;

		last_touch_pos_x[0]=last_touch_pos_y[0]=-1; 
		GSYS.route_ctrl_init(0);
		return;
	}
	// The first target after a reset also sets a nearest-tile alignment point and the preferred
	// axis; for example, player x 95 snaps to (95+30)/60*60=120.
	if(app.ply_next_pos_x==SYS_W_NONE)
	{
		app.ply_next_hosei_x=(short)((((app.gchr_x[app.plyIdx]+MAP_CHIP_TEN_DOT))/CHR_MAP_SIZE_DOT)*CHR_MAP_SIZE_DOT);
		app.ply_next_hosei_y=(short)((((app.gchr_y[app.plyIdx]+MAP_CHIP_TEN_DOT))/CHR_MAP_SIZE_DOT)*CHR_MAP_SIZE_DOT);


		app.ply_next_pos_start_x=(short)(x-(((app.gchr_x[app.plyIdx]+MAP_CHIP_TEN_DOT))/CHR_MAP_SIZE_DOT)*CHR_MAP_SIZE_DOT);
		app.ply_next_pos_start_y=(short)(y-(((app.gchr_y[app.plyIdx]+MAP_CHIP_TEN_DOT))/CHR_MAP_SIZE_DOT)*CHR_MAP_SIZE_DOT);
		int wx=app.ply_next_pos_start_x;
		int wy=app.ply_next_pos_start_y;
		
		if(wx<0)
		{
			wx*=-1;
		}
		if(wy<0)
		{
			wy*=-1;
		}
		// The larger start offset picks the first axis, 0 for x and 1 for y; a tie picks y.
		if(wx>wy)
		{
			app.ply_next_key_dir=0;
		}
		else
		{
			app.ply_next_key_dir=1;
		}
		app.ply_next_key_dir_cnt=0;
	}
	// Touching the current target again keeps the marker and talk id and, when a marker is shown,
	// uses the next route point from the player's position instead.
	if(app.ply_next_pos_x==(short)x && app.ply_next_pos_y==(short)y)
	{
		if(app.ply_next_pos_disp_x!=SYS_W_NONE)
		{
			/** 他の人に接触している時はそっちに話し掛けに行く */
			Pnt.Point2D loPoint=new Pnt.Point2D(0,0);
			loPoint=GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);
			if(loPoint.x!=SYS_W_NONE)
			{
				x=loPoint.x;
				y=loPoint.y;
			}
		}
		talk_id=-2;
	}
	app.ply_next_pos_x=(short)x;
	app.ply_next_pos_y=(short)y;
	if(talk_id !=-2)
	{
		app.ply_next_pos_disp_x=(short)x;
		app.ply_next_pos_disp_y=(short)y;
		app.ply_next_talk_id=(short)talk_id;
	}
}

/// <summary>
/// Clears the touch-route state to -1 and the key to 0, and resets route control;
/// ply_next_key_dir_cnt is not reset here.
/// </summary>
void ply_next_pos_init(GameLib app)
{
	if(app.sys_save[MENU_ROUTE_ADD_DATA]==1)
	{
		ply_next_pos_init2(app);
		return;
	}
	app.ply_next_pos_x=-1;
	app.ply_next_pos_y=-1;

	app.ply_next_pos_start_x=-1;
	app.ply_next_pos_start_y=-1;

	app.ply_next_key_dir=-1;

	app.ply_next_pos_old_x=-1;
	app.ply_next_pos_old_y=-1;
	app.ply_next_pos_disp_x=-1;
	app.ply_next_pos_disp_y=-1;
	app.ply_next_talk_id=-1;
	app.ply_next_pos_key=0;

	app.ply_next_hosei_x=-1;
	app.ply_next_hosei_y=-1;
	GSYS.route_ctrl_init(0);
}
/// <summary>
/// Returns this frame's direction key. The player first slides to the alignment point, moving along
/// x before y. Only after that does it head for the target.
/// </summary>
int ply_next_pos_key_get(GameLib app)
{
	if(app.sys_save[MENU_ROUTE_ADD_DATA]==1)
	{
		return ply_next_pos_key_get2(app);
	}
	Pnt.Point2D point=new Pnt.Point2D(0,0);
	int joy,work;
	int rx,ry;
	rx=ry=0;
	int x_key_w,y_key_w;
	x_key_w=y_key_w=0;
	joy=0;
	// The step size: a remaining offset smaller than one step produces no key on that axis.
	work=app.gchr_spd[app.plyIdx];
	if(app.ply_next_hosei_x!=SYS_W_NONE && app.ply_next_hosei_y!=SYS_W_NONE)
	{
		int work1=app.ply_next_hosei_x - app.gchr_x[app.plyIdx];
		int work2=app.ply_next_hosei_y - app.gchr_y[app.plyIdx];
		rx=work1;
		if(rx<0)
		{
			rx*=-1;
		}
		ry=work2;
		if(ry<0)
		{
			ry*=-1;
		}
		if(rx!=0)
		{
			if(work1<=-work)
			{
				x_key_w =-1;
				joy |= KEY_DIR_A4 ;
			}
			else if(work1 >=work)
			{
				x_key_w =1;
				joy |= KEY_DIR_A6 ;
			}
		}
		else if(ry!=0)
		{
			if(work2<=-work)
			{
				y_key_w =-1;
				joy |= KEY_DIR_A8;
			}
			else if(work2 >=work)
			{
				y_key_w =1;
				joy |= KEY_DIR_A2;
			}
		}
		else
		{
			app.ply_next_hosei_x=-1;
			app.ply_next_hosei_y=-1;
		}
	}
	// While aligning, the alignment key is returned on its own.
	if(joy!=0)
	{
		return joy;
	}
	x_key_w =y_key_w =0;
	if(app.ply_next_pos_x!=SYS_W_NONE && app.ply_next_pos_y!=SYS_W_NONE)
	{
		work=app.gchr_spd[app.plyIdx];
		int start_x=app.ply_next_pos_start_x;
		int start_y=app.ply_next_pos_start_y;
		int wx=app.ply_next_pos_x - app.gchr_x[app.plyIdx];
		int wy=app.ply_next_pos_y - app.gchr_y[app.plyIdx];

		if(start_x<0)
		{
			start_x*=-1;
		}
		if(start_y<0)
		{
			start_y*=-1;
		}

		// Not at the target yet and not moved since last frame means blocked: the preferred axis
		// flips, and after five blocked frames in a row the route is dropped and 0 returned.
		if((wx!=0||wy!=0) && app.ply_next_pos_old_x==app.gchr_x[app.plyIdx] && app.ply_next_pos_old_y==app.gchr_y[app.plyIdx])
		{
			app.ply_next_key_dir=(short)((app.ply_next_key_dir+1)&0x0001);

			app.ply_next_key_dir_cnt ++;
			if(app.ply_next_key_dir_cnt>=5)
			{
				joy=0;
		
				ply_next_pos_init(app);
				return joy;
			}
		}
		else
		{
			app.ply_next_key_dir_cnt=0;
		}

		app.ply_next_pos_old_x=app.gchr_x[app.plyIdx];
		app.ply_next_pos_old_y=app.gchr_y[app.plyIdx];

		rx=wx;
		if(rx<0)
		{
			rx*=-1;
		}
		ry=wy;
		if(ry<0)
		{
			ry*=-1;
		}

		int not_key_x=0;
		int not_key_y=0;
		if(rx!=0 && app.ply_next_pos_x>=0 )
		{
			if(wx<=-work)
			{
				not_key_x |= KEY_DIR_A4;
				x_key_w =-1;
			}
			else if(wx >=work)
			{
				x_key_w=1;
				not_key_x |= KEY_DIR_A6;
			}
		}
		if(ry!=0 && app.ply_next_pos_y>=0)
		{
			if(wy<=-work)
			{
				y_key_w=-1;/*上*/
				not_key_y |= KEY_DIR_A8;
			}
			else if(wy >=work)
			{
				y_key_w =1;
				not_key_y |= KEY_DIR_A2;
			}
		}
		// Only on exact tile positions, an axis is dropped when easy_map_chk returns 0 for a step
		// that way.
		if(not_key_x !=0 && app.gchr_x[app.plyIdx]%MAP_CHIP_DOT == 0 && app.gchr_y[app.plyIdx]%MAP_CHIP_DOT == 0 && GSYS.easy_map_chk(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],x_key_w,0)==0)
		{
			not_key_x=0;
		}
		if(not_key_y !=0 && app.gchr_x[app.plyIdx]%MAP_CHIP_DOT == 0 && app.gchr_y[app.plyIdx]%MAP_CHIP_DOT == 0 && GSYS.easy_map_chk(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],0,y_key_w)==0)
		{
			not_key_y=0;
		}
		// With no usable axis the target is cleared, and the checks below then all fail, so 0 is
		// returned.
		if(not_key_x == 0 && not_key_y == 0)
		{
			ply_next_pos_init(app);
		}

		// The preferred axis goes first, with the other as fallback.
		if(app.ply_next_key_dir==0 && not_key_x!=0)
		{
			return not_key_x;
		}
		else if(app.ply_next_key_dir==1 && not_key_y!=0)
		{
			return not_key_y;
		}
		else if(not_key_x!=0)
		{
			return not_key_x;
		}
		else if(not_key_y!=0)
		{
			return not_key_y;
		}
	}

	joy=0;

	return joy;
}
/// <summary>
/// Runs each frame. A non-zero mjoy from the caller cancels any touch route; a zero one is replaced
/// by the route key.
/// </summary>
void touch_pos_chg_key(GameLib app,ref int mjoy,int spd)
{
	int chrHitChkResult=-1; 
	int item_hit=-1;
	int touch_x_w=-1;
	int touch_y_w=-1;
	if(app.sys_save[MENU_ROUTE_ADD_DATA]==1)
	{
	    touch_pos_chg_key2(app,ref mjoy,spd);
		return;
	}
	int up;
	Pnt.Point2D point=new Pnt.Point2D(0,0);
	// Remembers the player's tile only when exactly on a tile.
	if(app.gchr_x[app.plyIdx]%MAP_CHIP_DOT == 0 && app.gchr_y[app.plyIdx]%MAP_CHIP_DOT == 0 )
	{
		GSYS.next_map_posi_set_old(app.gchr_x[app.plyIdx]/MAP_CHIP_DOT,app.gchr_y[app.plyIdx]/MAP_CHIP_DOT);
	}
	app.ply_next_pos_key=0;
	// After a flick ends, the last touch is used as a fresh tap.
	if(flick_end_flg!=0 && touch_pos_x[0]==-1 && last_touch_pos_x[0]!=-1)
	{
		touch_pos_x[0]=last_touch_pos_x[0];
		touch_pos_y[0]=last_touch_pos_y[0];
	}
	if((layer_zoom[har_CMN_PLY_AREA]==1.0 && zoom_tx!=-1) || (touch_pos_x[0]!=-1 && flick_start_x[0]==-1))
	{
		/*タッチされて[0]か 拡大率１.0倍かつ移動指定済み(指をはなした)*/
		if(touch_pos_x[0]!=-1 && flick_start_x[0]==-1)
		{
			zoom_tx=zoom_ty=-1;
		}
		if(zoom_tx!=-1 && zoom_tx!=0)
		{
			if(layer_zoom[har_CMN_PLY_AREA]==1.0)
			{
			touch_x_w=zoom_tx;
			touch_y_w=zoom_ty;
				zoom_tx=-1;
				zoom_ty=-1;
				app.ply_next_pos_set_wait=0;
				GSYS.route_key_wait=0;
			}
		}
		else
		{
			float pos_x,pos_y;

			// Undoes the zoom around (480,320), adds the scroll and snaps down to 60. With zoom
			// 2.0, touch x 680 and scr_x 0, this gives 580, then 540.
			pos_x=touch_pos_x[0]-480;
			pos_y=touch_pos_y[0]-320;
			pos_x=(pos_x/layer_zoom[har_CMN_PLY_AREA])+480;
			pos_y=(pos_y/layer_zoom[har_CMN_PLY_AREA])+320;
			touch_x_w=((int)pos_x+app.scr_x)/60*60;
			touch_y_w=((int)pos_y+app.scr_y)/60*60;

			// While zoomed, the tile is also kept so it can be taken up once zoom returns to 1.0.
			if(layer_zoom[har_CMN_PLY_AREA] !=1.0)
			{
				zoom_tx=touch_x_w;
				zoom_ty=touch_y_w;
			}
		}
		int hit_map;
		hit_map=map_hit_get(app,app.plyIdx,touch_x_w/MAP_CHIP_DOT,touch_y_w/MAP_CHIP_DOT);

		// The talk id is chosen from a box-hit character, a character, or a warp object
		// (1000+index) on a passable tile. With scr_flg[23] set, an impassable tile gives 9999
		// instead.
		if(app.scr_flg[23]==0)
		{
			chrHitChkResult= chr_box_hit_chk(app,app.plyIdx,(short)(touch_x_w/MAP_CHIP_DOT*MAP_CHIP_DOT),(short)(touch_y_w/MAP_CHIP_DOT*MAP_CHIP_DOT));
			if(chrHitChkResult==-1)
			{
				chrHitChkResult=chr_hit_chk(app,app.plyIdx,(short)(touch_x_w/MAP_CHIP_DOT*MAP_CHIP_DOT),(short)(touch_y_w/MAP_CHIP_DOT*MAP_CHIP_DOT),0);
				if(chrHitChkResult<0)
				{
					if(hit_map >= app.atrWlk[1])
					{
						chrHitChkResult=-1;
					}
					else
					{
						int gobj_idx;
						gobj_idx=gctrl_worp_idx_search(app,app.plyIdx,(short)(touch_x_w/MAP_CHIP_DOT*MAP_CHIP_DOT),(short)(touch_y_w/MAP_CHIP_DOT*MAP_CHIP_DOT));
						if(gobj_idx>=0)
						{
							
							chrHitChkResult=1000+gobj_idx;
							
						}
					}
				}
				else if(app.scr_hensu[299]<=2 && chrHitChkResult==1)
				{
					if(hit_map >= app.atrWlk[1])
					{
						chrHitChkResult=-1;
					}
					else
					{
						chrHitChkResult=-1;
					}
				}
			}
		}
		else if(hit_map >= app.atrWlk[1])
		{
			chrHitChkResult=9999;
		}
		GSYS.next_map_old_set(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);
		// New targets wait while ply_next_pos_set_wait is positive; it is set to 8 after each
		// accepted target.
		if(app.ply_next_pos_set_wait <=0)
		{
			Pnt.Point2D point1=new Pnt.Point2D(0,0);
			point1=GSYS.next_map_posi_get(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],touch_x_w,touch_y_w,chrHitChkResult);
			if(point1.x!=SYS_W_NONE && point1.y!=SYS_W_NONE && app.ply_next_pos_wait==0)
			{
				// A negative point is negated back to positive and stored without a visible
				// marker.
				if(point1.x<0)
				{
					point1.x*=-1;
					point1.y*=-1;
					ply_next_pos_set(app,point1.x,point1.y,chrHitChkResult);
					app.ply_next_pos_disp_x=SYS_W_NONE;
					app.ply_next_pos_disp_y=SYS_W_NONE;
				}
				else
				{
					ply_next_pos_set(app,point1.x,point1.y,chrHitChkResult);
				}
				
				touch_x_w=point1.x;
				touch_y_w=point1.y;

				// The first route point is stored with -2, so the marker and talk id stay on the
				// destination.
				point=GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);

				if(point.x!=SYS_W_NONE)
				{
					ply_next_pos_set(app,point.x,point.y,-2);

				}
				app.ply_next_pos_wait=0;
				app.ply_next_pos_set_wait=8;
			}
			else
			{
				// With no route, the touch is dropped so it is not retried next frame.
				touch_pos_x[0]=touch_pos_y[0]=last_touch_pos_x[0]=last_touch_pos_y[0]=SYS_W_NONE;
			}
		}
		if(app.ply_next_pos_wait!=0)
		{
			GSYS.route_ctrl_init(0);
			touch_pos_x[0]=-1;
			touch_pos_y[0]=-1;
		}
	}
	// Reads as (no target and on a tile) or standing on the target: the next route point is taken,
	// and if none remains everything is cleared with -3.
	if((app.ply_next_pos_x==SYS_W_NONE || app.ply_next_pos_y==SYS_W_NONE)&& (app.gchr_x[app.plyIdx]%MAP_CHIP_DOT == 0 && app.gchr_y[app.plyIdx]%MAP_CHIP_DOT == 0) || (app.ply_next_pos_x==app.gchr_x[app.plyIdx] && app.ply_next_pos_y==app.gchr_y[app.plyIdx]) )
	{
		point=GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);

		if(point.x!=SYS_W_NONE)
		{
			if(point.x !=app.gchr_x[app.plyIdx]/MAP_CHIP_DOT*MAP_CHIP_DOT || point.y !=app.gchr_y[app.plyIdx]/MAP_CHIP_DOT*MAP_CHIP_DOT )
			{
				ply_next_pos_set(app,point.x,point.y,-2);
			}
		}
		else
		{
			ply_next_pos_set(app,point.x,point.y,-3);
		}
	}
	if(mjoy==0 && app.ply_next_pos_wait==0)
	{
		mjoy=ply_next_pos_key_get(app);
	}
	else
	{
		if(app.ply_next_pos_x!=SYS_W_NONE || app.ply_next_pos_y!=SYS_W_NONE)
		{
			ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);
		}
	}
	// With no target the marker and talk id are cleared; otherwise the key is kept in
	// ply_next_pos_key.
	if(app.ply_next_pos_x==SYS_W_NONE && app.ply_next_pos_y==SYS_W_NONE)
	{
		app.ply_next_pos_disp_x=SYS_W_NONE;
		app.ply_next_pos_disp_y=SYS_W_NONE;
		app.ply_next_talk_id=SYS_W_NONE;
	}
	else
	{
		app.ply_next_pos_key=mjoy;
	}
}


#region 以下変更点
/// <summary>
/// Stores the target, marker and talk id directly, without alignment, axis choice or repeat
/// handling.
/// </summary>
void ply_next_pos_set2(GameLib app,int x,int y,int talk_id)
{
    app.ply_next_pos_x=(short)x;
	app.ply_next_pos_y=(short)y;
	app.ply_next_pos_disp_x=app.ply_next_pos_x;
	app.ply_next_pos_disp_y=app.ply_next_pos_y;
	app.ply_next_talk_id=(short)talk_id;
}

/// <summary>
/// Shifts the target and marker together; an unset -1 is shifted too and then no longer reads as
/// unset.
/// </summary>
void ply_next_pos_add(GameLib app,int ofx,int ofy)
{
	app.ply_next_pos_x+=(short)ofx;
	app.ply_next_pos_y+=(short)ofy;
	app.ply_next_pos_disp_x+=(short)ofx;
	app.ply_next_pos_disp_y+=(short)ofy;
}

/// <summary>
/// Clears fewer fields than ply_next_pos_init, also zeroes ply_next_move_not_cnt, and leaves route
/// control alone.
/// </summary>
void ply_next_pos_init2(GameLib app)
{
	app.ply_next_pos_x=-1;
	app.ply_next_pos_y=-1;
	app.ply_next_pos_disp_x=-1;
	app.ply_next_pos_disp_y=-1;
	app.ply_next_talk_id=-1;
	app.ply_next_pos_key=0;
	app.ply_next_move_not_cnt=0;
}
# endregion
}
