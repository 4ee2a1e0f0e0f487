// Stand-in for the sound driver (Slb.SndDrv, Slb.AudioTable) the game calls. It keeps what the game
// asks to play: the BGM and the sound effect on each channel by number, the voice number and clip,
// and the volumes; voices go to the silent stand-in AudioSource. Each request is added to
// SndDrv.log ("bgm 3", "se 12 ch 1", "voice 105" ...) for tests to read.
using System.Collections.Generic;
using UnityEngine;

namespace Slb
{
	public static class AudioTable
	{
		public const int CH_BGM = 0;		// the BGM channel; effects use channels 1 and 3
		public const int CH_MAX = 4;
	}

	public static class SndDrv
	{
		public static readonly List<string> log = new List<string>();
		public static readonly int[] ch_no = { -1, -1, -1, -1 };	// number playing on each channel (-1 none)
		public static int voice_no = -1;
		public static string voice_name;
		public static AudioClip voice_data;
		public static float bgm_vol = 1f, se_vol = 1f, voice_vol = 1f;

		static readonly Dictionary<int, AudioClip> samples = new Dictionary<int, AudioClip>();
		static readonly Dictionary<int, string> trans_list = new Dictionary<int, string>();
		static AudioSource voice_src;

		public static int bgm_no { get { return ch_no[AudioTable.CH_BGM]; } }

		public static void snd_drv_ctrl()
		{
			// A voice whose output has stopped is over.
			if(voice_no != -1 && !voice_isplaying())
				voice_no = -1;
		}

		public static void vol_set(float bgm, float se, float voice)
		{
			// A negative value keeps that volume.
			if(bgm >= 0) bgm_vol = bgm;
			if(se >= 0) se_vol = se;
			if(voice >= 0) voice_vol = voice;
			if(voice_src != null) voice_src.volume = voice_vol;
			log.Add("vol " + bgm_vol + " " + se_vol + " " + voice_vol);
		}

		// The piece already playing goes on (the game asks for it again each frame on some screens).
		public static void bgm_req(int no)
		{
			if(ch_no[AudioTable.CH_BGM] == no) return;
			ch_no[AudioTable.CH_BGM] = no;
			log.Add("bgm " + no);
		}

		public static void se_req(int no, int ch)
		{
			ch_no[ch] = no;
			log.Add("se " + no + " ch " + ch);
		}

		public static void se_stop(int ch)
		{
			ch_no[ch] = -1;
			log.Add("stop ch " + ch);
		}

		// The stand-in output is never interrupted, so there is no jingle or voice to restart.
		public static void jingle_play_chk() { }
		public static void voice_play_chk() { }

		// Marks cnt samples from no in table to be loaded by voi_trans.
		public static void voi_table_set(string[] table, int no, int cnt)
		{
			for(int i = no; i < no + cnt; i++)
				trans_list[i] = table[i];
		}

		public static void voi_trans()
		{
			foreach(KeyValuePair<int, string> s in trans_list)
				samples[s.Key] = Resources.Load(s.Value) as AudioClip;
			trans_list.Clear();
		}

		public static void voi_trans_name(string name)
		{
			voice_name = name;
			voice_data = Resources.Load(name) as AudioClip;
		}

		public static void snd_dat_release(int no)
		{
			samples.Remove(no);
		}

		// no >= 0 plays that loaded sample; -1 plays voice_data as the game set it; -2 plays the
		// clip loaded by voi_trans_name.
		public static void voice_req(int no)
		{
			AudioClip clip;
			if(no >= 0) {
				samples.TryGetValue(no, out clip);
				voice_data = clip;
				voice_name = no.ToString();
			} else if(no == -1) {
				voice_name = voice_data != null ? voice_data.name : "none";
			}
			if(voice_src == null)
				voice_src = new GameObject("SndDrv").AddComponent<AudioSource>();
			voice_src.Stop();
			voice_src.clip = voice_data;
			voice_src.volume = voice_vol;
			voice_src.Play();
			voice_no = no;
			log.Add("voice " + voice_name);
		}

		public static void voice_stop()
		{
			if(voice_src != null)
				voice_src.Stop();
			voice_no = -1;
			log.Add("voice stop");
		}

		public static bool voice_isplaying()
		{
			return voice_src != null && voice_src.isPlaying;
		}
	}
}
