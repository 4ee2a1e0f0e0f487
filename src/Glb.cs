using UnityEngine;

namespace Glb
{
	//==============================
	//	定義
	//==============================
	public static class Def
	{
		// Blend numbers for the 2D requests: the drawing code takes flag bits 0xF0 == 16 as additive
		// and low bits 1 as textured, and drawLine receives these values unchanged.
		public const int SPR_BLEND_NORMAL = 0;
		public const int SPR_BLEND_ADD = 16;

		// Sound numbers: effects are 0..SeMax-1 (scripts ignore 56 and up), voices are SeMax and up
		// (every voice number is 56 plus a table entry), up to SeMax2-1.
		public const int SeMax = 56;
		public const int SeMax2 = 256;

		// Steps of map_img_set, in the order map_img_set_cnt takes them from 0.
		public const int IMG_MAP_SET_FONT = 0;
		public const int IMG_MAP_SET_JYOU = 1;
		public const int IMG_MAP_SET_HIJYOU = 2;
	}

	//==============================
	//	ワーク
	//==============================
	public static class Wk
	{
		public static gameSystem game_system;
		public static Camera main_camear;
		public static int mv_req_flg;
		public static int mv_nexus_flg;
		// The touch effect is called on every touch while its option is on, with no null check.
		public static TouchParticle touch_particle = new TouchParticle();
	}

	//==============================
	//	テーブル
	//==============================
	public static class GTbl
	{
		// Resource names of the sound samples by sound number. Effects (below SeMax) are played by
		// number; voice n is "voi_" and n - SeMax in three digits, as the option screen's "voi_001".
		public static readonly string[] sample_table = sample_table_make();

		static string[] sample_table_make()
		{
			string[] tbl = new string[Def.SeMax2];
			for(int i = Def.SeMax; i < Def.SeMax2; i++)
				tbl[i] = string.Format("voi_{0:D3}", i - Def.SeMax);
			return tbl;
		}
	}

	//==============================
	//	タッチエフェクト
	//==============================
	public class TouchParticle
	{
		GameObject obj;

		// Moves the effect to the touched point; the engine draws the particles there.
		public void make_particle(int x, int y)
		{
			if(obj == null)
				obj = new GameObject("TouchParticle");
			obj.transform.position = new Vector3(x, y, 0);
		}
	}
}
