using System.Collections;
using UnityEngine;

//==============================
//	パーティクル生成 (シーンの "Particle2" に付く)
//==============================
public class ParticleScript2 : MonoBehaviour
{
	/// <summary>
	/// Puts effect efe_name at (x, y, z) with the given scale and turn, as an object named par_name
	/// so the caller can find it (an empty par_name takes the effect's own name). The engine draws
	/// the particles; tag/tag2 are where the effect starts and aims, vol its sound volume. A named
	/// effect stays until the game removes it. A requested one (no name, or "2D") is blank here, its art
	/// not being shipped: it starts after the game's req_efe_delay seconds and ends at once, and its end
	/// lowers req_efe_idx, the count of effects still playing, which efe_req raised for numbers below 900
	/// and draw_2d_req for every 2D one.
	/// </summary>
	public void make_particle2(string efe_name, float x, float y, float z, float sx, float sy, float sz, float rot_y, float z_vec
							, Vector3 tag, Vector3 tag2, float vol, string par_name, int mode, bool mo_flg)
	{
		bool requested = string.IsNullOrEmpty(par_name) || par_name == "2D";
		bool counted = par_name == "2D" || int.Parse(efe_name.Substring(efe_name.LastIndexOf('f') + 1)) < 900;
		if(string.IsNullOrEmpty(par_name))
			par_name = efe_name.Substring(efe_name.LastIndexOf('/') + 1);
		GameObject obj = new GameObject(par_name);
		obj.transform.position = new Vector3(x, y, z);
		obj.transform.localScale = new Vector3(sx, sy, sz);
		obj.transform.rotation = Quaternion.Euler(0, rot_y, 0);
		if(requested)
			StartCoroutine(play(obj, counted));
	}

	IEnumerator play(GameObject obj, bool counted)
	{
		float end = Time.time + Glb.Wk.game_system.req_efe_delay;
		while(Time.time < end)
			yield return null;
		Destroy(obj);
		if(counted && Glb.Wk.game_system.req_efe_idx > 0)
			Glb.Wk.game_system.req_efe_idx--;
	}
}
