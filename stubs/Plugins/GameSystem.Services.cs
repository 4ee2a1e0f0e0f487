// Stand-in for the outside services behind GameSystem: the sign-in and achievements service
// (gpg_*) and the web view (webView*). Sign-in succeeds locally and lasts until sign-out;
// achievements are kept in a dictionary and printed; the web view opens the address through
// Application.OpenURL (the engine stand-in prints it), and closing or paging it shows nothing.
using System.Collections.Generic;
using UnityEngine;

public partial class GameSystem {
	public bool gpg_signed_in;
	public readonly Dictionary<string, float> gpg_achievements = new Dictionary<string, float>();
	public string web_view_url;

	public void gpg_sign_in()
	{
		gpg_signed_in = true;
	}

	public void gpg_sign_out()
	{
		gpg_signed_in = false;
	}

	public bool gpg_stat_chk()
	{
		return gpg_signed_in;
	}

	public void gpg_achievement_set( string identifier, float percent )
	{
		gpg_achievements[identifier] = percent;
		System.Console.WriteLine( "achievement: " + identifier + " " + percent );
	}

	public void gpg_achievement_show()
	{
		foreach( KeyValuePair<string, float> a in gpg_achievements ){
			System.Console.WriteLine( "achievement: " + a.Key + " " + a.Value );
		}
	}

	// The margins (left, top, right, bottom) place the view on a phone screen; here it is a browser.
	public void webViewReq( string url, int ml, int mt, int mr, int md )
	{
		web_view_url = url;
		Application.OpenURL( url );
	}

	public void webViewExit()
	{
		web_view_url = null;
	}

	public void webViewPageUp()
	{
	}

	public void webViewPageDown()
	{
	}
}
