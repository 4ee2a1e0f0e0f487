// Stand-in for the phone's native plugin "Binding" (device, version, network, news banner, web pages,
// analytics and the point store). It answers plainly as a desktop with no tampering, no game pad and
// no SD card. The point store never sells: its dialog closes at once with nothing bought, unless a
// test itself sets test_points_add.
using System.Collections.Generic;

public static class Binding
{
	public static string sdcard_path = null;		// no SD card
	public static int point_max;					// purchase cap set by the game
	public static int user_point;					// balance last shown by the game
	public static bool news_on;
	public static int news_x, news_y;
	public static bool analytics_on;
	public static readonly List<string> analytics_log = new List<string>();
	// Points the next closed purchase dialog reports. Only a test sets it; it is cleared once read.
	public static int test_points_add;

	//---------------------------- device
	public static int crack_chk()			{ return 0; }		// 0: not tampered (crack_flg stays 0)
	public static string model_name_get()	{ return "desktop"; }
	public static string ver_str_get()		{ return "1.0.0"; }
	public static bool sdcard_read_chk()	{ return false; }
	public static bool netWorkCheck()		{ return true; }
	public static int xplay_chk()			{ return 0; }		// no game pad device
	public static int xplay_key_chk()		{ return 0; }		// no pad keys
	public static void exe_plugin_init()	{ }
	public static void exe_plugin_end()		{ }

	//---------------------------- news banner
	public static void news_req(int x, int y)
	{
		news_on = true;
		news_x = x;
		news_y = y;
	}
	public static void news_release()
	{
		news_on = false;
	}

	//---------------------------- web
	// The app link (url) has no app to open it here, so the web address is opened, as the plugin
	// does when the app link fails.
	public static int jump_web_page2(string url, string err_url)
	{
		UnityEngine.Application.OpenURL(err_url);
		return 0;
	}
	public static void otoiawase_req(string id)
	{
		UnityEngine.Application.OpenURL(id);
	}

	//---------------------------- analytics
	public static void analytics_create()	{ analytics_on = true; }
	public static void analytics_destroy()	{ analytics_on = false; }
	public static void analytics_send(string category, string action, string label, long value)
	{
		if(analytics_on)
			analytics_log.Add(category + "/" + action + "/" + label + "/" + value);
	}

	//---------------------------- point store (answers unpaid)
	public static void priritec_plugin_init()	{ }
	public static void priritec_plugin_end()	{ }
	public static void priritec_plugin_reset()	{ }
	public static void priritec_point_buy()		{ }
	public static void priritec_point_chk()		{ }
	public static void priritec_point_max_set(int max)	{ point_max = max; }
	// -1: the dialog is closed (the game then reads the points added).
	public static int priritec_point_dialog()	{ return -1; }
	public static int user_priritec_point_add_get()
	{
		int n = test_points_add;
		test_points_add = 0;
		return n;
	}
	public static void user_priritec_point_update(int nowPoint)	{ user_point = nowPoint; }
}
