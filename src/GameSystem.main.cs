using UnityEngine;

/// <summary>
/// The game's 3D objects (models read into numbered slots) and the tap-to-move route on the field
/// map, reached through gameSystem.GSYS. The game itself is reached through Glb.Wk.game_system.
/// The sign-in/achievements service and the web view are in GameSystem.Services.cs (stubs/Plugins).
/// </summary>
public partial class GameSystem {
	// Slots 0-74 hold models (0 players, 8 enemies, 14-45 weapons, 52 battle map, 61/69 shadows);
	// deleteGameObjectRec is also handed the texture numbers 114-143.
	public const int OBJ_MAX = 144;
	// Frames a tap is held back after the field was locked (menu, script, battle) or a key walked.
	public const int ROUTE_KEY_WAIT_TIME = 8;

	public GameObject[] cobj_data_obj = new GameObject[OBJ_MAX];
	public GameObject[] gobj3d_tbl = new GameObject[OBJ_MAX];
	public string[] keep_read_fbx_name = new string[OBJ_MAX];
	public string[] cobj_ply_motion_name = new string[OBJ_MAX];
	public bool btl_release_tex_flg;
	public bool btl_release_tex_flg2;
	public bool emy_tex_png_flg;
	public bool game_btl_flg;
	public int res_unload_req_flg;
	public int next_pause_on;
	public int next_pause_wait;
	public int route_key_wait;

	// The route in map cells, from the player's cell to its end; route_idx is the player's place on it.
	int[] route_x;
	int[] route_y;
	int route_cnt;
	int route_idx;
	static readonly int[] route_vec_x = { 1, -1, 0, 0 };
	static readonly int[] route_vec_y = { 0, 0, 1, -1 };

	/*------------------------------------------------------------------*/
	/*	3D objects														*/
	/*------------------------------------------------------------------*/
	// Reads the model "name" into slot no; a slot that already holds that model keeps it.
	public void fbx_data_read( int no, string name )
	{
		Glb.Wk.game_system.cobj_data_del_flg[no] = false;
		if( keep_read_fbx_name[no] == name && cobj_data_obj[no] != null ){
			return;
		}
		if( cobj_data_obj[no] != null ){
			Object.Destroy( cobj_data_obj[no] );
		}
		gobj3d_tbl[no] = Resources.Load( name ) as GameObject;
		if( gobj3d_tbl[no] != null ){
			cobj_data_obj[no] = (GameObject)Object.Instantiate( gobj3d_tbl[no] );
		} else {
			// A missing model is a blank object, so the calls made on the slot later still work.
			cobj_data_obj[no] = new GameObject( name );
		}
		keep_read_fbx_name[no] = name;
	}

	// Hangs the object of slot child under the node "node" of the object of slot no (the object
	// itself when it has no such node), e.g. a weapon under a character's "weapon".
	public void obj_parent_set( int no, int child, string node )
	{
		Transform parent;

		if( cobj_data_obj[no] == null || cobj_data_obj[child] == null ){
			return;
		}
		parent = cobj_data_obj[no].transform;
		foreach( Transform tr in cobj_data_obj[no].GetComponentsInChildren<Transform>() ){
			if( tr.name == node ){
				parent = tr;
				break;
			}
		}
		cobj_data_obj[child].transform.SetParent( parent, false );
	}

	// Puts texture get_tex_idx of tex_tbl on every material of the object of slot obj_idx, through
	// the game's own material cache: opaque (z write entry 0) with the 2D drawing's cull, combine
	// and lighting entries; flg 1 binds the texture, reset_mode 1 rebuilds the cached material.
	public void set_material( int obj_idx, int get_tex_idx, int dblend, int flg, int reset_mode )
	{
		int i, j;
		Material mat;
		Renderer[] renderer;
		Material[] mats;

		if( cobj_data_obj[obj_idx] == null ){
			return;
		}
		mat = Glb.Wk.game_system.makeMaterial( 0, 0, dblend, 1, flg, 0, 0, get_tex_idx, reset_mode );
		renderer = cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>();
		for( i = 0 ; i < renderer.Length ; i++ ){
			mats = renderer[i].materials;
			for( j = 0 ; j < mats.Length ; j++ ){
				mats[j] = mat;
			}
			renderer[i].materials = mats;
		}
	}

	/*------------------------------------------------------------------*/
	/*	Tap-to-move route												*/
	/*------------------------------------------------------------------*/
	// Mode 0 drops the route; mode 1 (the field was locked, or a key took over) also holds taps back.
	public void route_ctrl_init( int mode )
	{
		route_cnt = 0;
		route_idx = 0;
		if( mode != 0 ){
			route_key_wait = ROUTE_KEY_WAIT_TIME;
		}
	}

	// Once a field frame: a tap starts a route only when app.ply_next_pos_set_wait has run out, and
	// route_key_wait keeps it from running out.
	public void route_ctrl_exec()
	{
		gameSystem.GameLib app = Glb.Wk.game_system.gameLibWork;

		if( route_key_wait > 0 ){
			route_key_wait--;
			if( app.ply_next_pos_set_wait <= 0 ){
				app.ply_next_pos_set_wait = 1;
			}
		} else if( app.ply_next_pos_set_wait > 0 ){
			app.ply_next_pos_set_wait--;
		}
		// The frames a tap is still ignored after a message or the menu closed.
		if( app.ply_next_pos_wait > 0 ){
			app.ply_next_pos_wait--;
		}
	}

	// A new route from the player at (x, y) to the cell of (tx, ty), all in dots. Returns the route's
	// end in dots; negated when it ends short of that cell (the caller then hides the marker), and
	// SYS_W_NONE when no cell nearer to it can be reached. A goal below 0 is the player's own cell.
	public Pnt.Point2D next_map_posi_get( int x, int y, int tx, int ty, int chr_hit )
	{
		int cx = ( x + gameSystem.MAP_CHIP_TEN_DOT ) / gameSystem.MAP_CHIP_DOT;
		int cy = ( y + gameSystem.MAP_CHIP_TEN_DOT ) / gameSystem.MAP_CHIP_DOT;
		int ok;

		if( tx < 0 || ty < 0 ){
			tx = cx * gameSystem.MAP_CHIP_DOT;
			ty = cy * gameSystem.MAP_CHIP_DOT;
		}
		ok = route_search( cx, cy, tx / gameSystem.MAP_CHIP_DOT, ty / gameSystem.MAP_CHIP_DOT );
		if( ok == 0 && route_cnt <= 1 ){
			route_cnt = 0;
			return new Pnt.Point2D( gameSystem.SYS_W_NONE, gameSystem.SYS_W_NONE );
		}
		x = route_x[route_cnt - 1] * gameSystem.MAP_CHIP_DOT;
		y = route_y[route_cnt - 1] * gameSystem.MAP_CHIP_DOT;
		if( ok == 0 ){
			x = -x;
			y = -y;
		}
		return new Pnt.Point2D( x, y );
	}

	// The next cell of the route, in dots, for the player at (x, y): one cell on per call, the end
	// itself on the last cell, SYS_W_NONE with no route. Off the route, a new one is searched from
	// there to the same end.
	public Pnt.Point2D next_map_posi_ctrl( int x, int y )
	{
		int cx = ( x + gameSystem.MAP_CHIP_TEN_DOT ) / gameSystem.MAP_CHIP_DOT;
		int cy = ( y + gameSystem.MAP_CHIP_TEN_DOT ) / gameSystem.MAP_CHIP_DOT;
		int i;

		next_map_posi_set_old( cx, cy );
		if( route_cnt > 0 && ( route_x[route_idx] != cx || route_y[route_idx] != cy ) ){
			route_search( cx, cy, route_x[route_cnt - 1], route_y[route_cnt - 1] );
		}
		if( route_cnt == 0 ){
			return new Pnt.Point2D( gameSystem.SYS_W_NONE, gameSystem.SYS_W_NONE );
		}
		i = route_idx;
		if( i + 1 < route_cnt ){
			i++;
		}
		return new Pnt.Point2D( route_x[i] * gameSystem.MAP_CHIP_DOT, route_y[i] * gameSystem.MAP_CHIP_DOT );
	}

	// The player stands on cell (x, y): when that is further on the route, the route goes on from it.
	public void next_map_posi_set_old( int x, int y )
	{
		int i;

		for( i = route_idx ; i < route_cnt ; i++ ){
			if( route_x[i] == x && route_y[i] == y ){
				route_idx = i;
				break;
			}
		}
	}

	// The same from the player's position in dots (its nearest cell).
	public void next_map_old_set( short x, short y )
	{
		next_map_posi_set_old( ( x + gameSystem.MAP_CHIP_TEN_DOT ) / gameSystem.MAP_CHIP_DOT, ( y + gameSystem.MAP_CHIP_TEN_DOT ) / gameSystem.MAP_CHIP_DOT );
	}

	// 1 when the player on (x, y) in dots may step one cell by (x_key_w, y_key_w), 0 when the map
	// blocks it.
	public int easy_map_chk( short x, short y, int x_key_w, int y_key_w )
	{
		return cel_walk_chk( x / gameSystem.MAP_CHIP_DOT + x_key_w, y / gameSystem.MAP_CHIP_DOT + y_key_w );
	}

	// 1 when the player may walk on the cell: below atrWlk[1], as the tap code tests map_hit_get, and
	// with no character standing in the way (chr_hit_chk passes over the walk-on kinds).
	int cel_walk_chk( int cx, int cy )
	{
		gameSystem gs = Glb.Wk.game_system;
		gameSystem.GameLib app = gs.gameLibWork;

		if( gs.chr_hit_chk( app, app.plyIdx, (short)( cx * gameSystem.MAP_CHIP_DOT ), (short)( cy * gameSystem.MAP_CHIP_DOT ), 0 ) >= 0 ){
			return 0;
		}
		return gs.map_hit_get( app, app.plyIdx, cx, cy ) < app.atrWlk[1] ? 1 : 0;
	}

	// Breadth-first search over the walkable cells from (sx, sy). The route ends on (gx, gy), or, when
	// that cannot be reached, on the reached cell nearest to it. Returns 1 when it ends on (gx, gy).
	int route_search( int sx, int sy, int gx, int gy )
	{
		gameSystem.GameLib app = Glb.Wk.game_system.gameLibWork;
		int w = app.map_size_x;
		int h = app.map_size_y;
		int[] prev;
		int[] que;
		int qs = 0, qe = 0, best, best_len = int.MaxValue;
		int c, i, len, nx, ny;

		route_cnt = 0;
		route_idx = 0;
		if( sx < 0 || sy < 0 || sx >= w || sy >= h ){
			return 0;
		}
		prev = new int[w * h];
		que = new int[w * h];
		for( i = 0 ; i < w * h ; i++ ){
			prev[i] = -1;
		}
		best = sy * w + sx;
		prev[best] = best;
		que[qe++] = best;
		while( qs < qe ){
			c = que[qs++];
			len = System.Math.Abs( gx - c % w ) + System.Math.Abs( gy - c / w );
			if( len < best_len ){
				best = c;
				best_len = len;
				if( len == 0 ){
					break;
				}
			}
			for( i = 0 ; i < 4 ; i++ ){
				nx = c % w + route_vec_x[i];
				ny = c / w + route_vec_y[i];
				if( nx >= 0 && ny >= 0 && nx < w && ny < h && prev[ny * w + nx] == -1 && cel_walk_chk( nx, ny ) != 0 ){
					prev[ny * w + nx] = c;
					que[qe++] = ny * w + nx;
				}
			}
		}
		for( c = best, route_cnt = 1 ; prev[c] != c ; c = prev[c] ){
			route_cnt++;
		}
		route_x = new int[route_cnt];
		route_y = new int[route_cnt];
		for( c = best, i = route_cnt - 1 ; i >= 0 ; c = prev[c], i-- ){
			route_x[i] = c % w;
			route_y[i] = c / w;
		}
		return best_len == 0 ? 1 : 0;
	}
}
