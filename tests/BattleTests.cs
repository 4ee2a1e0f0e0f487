// Jobs 10 and 11: a battle from an encounter in the east forest and one from the ogre's message,
// their results and the game over. The battle's rolls come from the seed in the system save
// (savedata0, bytes 110-125), which a first start takes from the clock; each test writes a fixed
// one after start-up so the same steps give the same battle, with the voices off (byte 27), whose
// choice takes rolls too.
using System.IO;
using Xunit;

public class BattleTests
{
	const string Forest = Game.ToTitleAgain + Game.ToField + "key RightArrow 56\n";
	// One command of the hero: the ring, the skill, its target, and the go.
	const string Command = "key A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\ntap 840 580\nwait 700\n";
	// From the forest to the goblin's battle, and the tap that closes the formation chart of the
	// first turn (the command ring follows).
	const string Encounter = "key RightArrow 40\nwait 100\ntap 480 320\n";
	const string Ring = "tap 480 320\nwait 30\n";
	// The ring turned to retreat and the prompt answered yes.
	const string Retreat = "key RightArrow\nwait 10\nkey DownArrow\nwait 10\nkey A\nwait 10\nshow\ntap 640 360\nwait 5\nshow\n";

	// Walking by the arrow keys onto the forest's monster cells meets the goblin: the battle's music.
	[Fact]
	public void KeyWalkingInTheForestMeetsAMonster()
	{
		Assert.Contains("se 15 ch 1, bgm 1", Game.Run(Game.Seeded(), Forest + "key RightArrow 40\nwait 100\nshow\n"));
	}

	// The README's steps: the goblin beaten by three Slashes, and a tap on the results for its drop.
	[Fact]
	public void AnEncounterInTheForestIsWonWithExperienceMoneyAnItemAndALevelUp()
	{
		string output = Game.Run(Game.Seeded(), Game.Steps("battle-steps.txt"));
		Assert.Contains("獲得ＥＸＰ", output);
		Assert.Contains("448,316 ポーション", output);   // the goblin's drop
		Assert.Contains("レベルＵＰ！", output);
		Assert.Contains("427,91 ２", output);      // level 2
		Assert.Contains("439,141 ７２", output);   // HP 72
	}

	// The ogre's message starts its battle, which the hero loses.
	const string ToOgre = "wait 150\nkey UpArrow 8\nwait 20\nkey A\nwait 120\nshow\nkey A\nwait 720\n";

	// Job 31: the title's and the battle's music, the buttons' sound effects and the fighters'
	// voices reach the sound driver (the player prints them after each screen).
	[Fact]
	public void MusicEffectsAndVoicesReachTheSoundDriver()
	{
		string output = Game.Run(Game.Seeded(1, true), Game.Steps("battle-steps.txt"));
		Assert.Contains("bgm 0", output);        // the title
		Assert.Contains("bgm 1", output);        // the battle
		Assert.Contains("se 13 ch 1", output);   // a button decided
		Assert.Contains(", voice ", output);
	}

	// The README's steps: the ogre's battle lost, then revive (refused with no points), retry (lost
	// again) and back to the title.
	[Fact]
	public void TheOgresScriptedBattleIsLostToTheGameOverChoices()
	{
		string[] screens = Game.Run(Game.Seeded(), Game.Steps("gameover-steps.txt")).Split("--- screen");
		Assert.Contains("オーガ「ここは通さん！」", screens[1]);
		Assert.Contains("ゲームオーバー", screens[2]);
		Assert.Contains("１００ＧＳＰで全回復して復活する", screens[2]);
		Assert.Contains("戦闘をやり直す", screens[2]);
		Assert.Contains("タイトルへ戻る", screens[2]);
		Assert.Contains("現在の所持ＧＳＰ：0", screens[3]);
		Assert.Contains("ゲームオーバー", screens[3]);
		Assert.Contains("この戦闘の始めから再挑戦します。", screens[4]);
		Assert.DoesNotContain("ゲームオーバー", screens[5]);
		Assert.Contains("ゲームオーバー", screens[6]);
		Assert.Contains("ＮＥＷ　ＧＡＭＥ", screens[7]);
	}

	// Points bought before (the store stand-in sells none), written into the point record
	// (savedata6, LE32 at 0): the revive takes 100 of them, the hero fights on and falls again.
	[Fact]
	public void TheHeroRevivesForOneHundredGspAndFightsOn()
	{
		string output = Game.Run(Game.WithPoints(100), Forest + ToOgre + Command + "wait 300\nshow\n"
			+ "tap 480 264\nwait 10\ntap 480 264\nwait 10\ntap 480 312\nwait 10\ntap 480 312\nwait 5\nshow\nwait 230\nshow\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("現在の所持ＧＳＰ：100", screens[2]);
		Assert.Contains("全回復で復活！！", screens[3]);
		Assert.Contains("現在の所持ＧＳＰ：0", screens[4]);
	}

	[Fact]
	public void TheGoblinLetsTheHeroRunAway()
	{
		string output = Game.Run(Game.Seeded(), Forest + Encounter + "wait 300\n" + Ring + Retreat + "wait 200\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("戦闘から離脱しますか？", screens[1]);
		Assert.Contains("アレンは逃げ出した", screens[2]);
		Assert.DoesNotContain("獲得ＥＸＰ", output);
		Assert.Contains("images: set_006", screens[3]);   // the field's pad/tap button
	}

	[Fact]
	public void TheOgreRefusesTheRetreat()
	{
		string output = Game.Run(Game.Seeded(), Forest + ToOgre + Ring + Retreat);
		string[] screens = output.Split("--- screen");
		Assert.Contains("戦闘から離脱しますか？", screens[2]);
		Assert.Contains("はい", screens[2]);
		Assert.Contains("まわりこまれた！", screens[3]);
	}

	// A tap on the auto button above the ring: the hero fights alone.
	[Fact]
	public void AutoBattleWinsTheEncounterWithoutCommands()
	{
		string output = Game.Run(Game.Seeded(), Forest + Encounter + "wait 300\n" + Ring
			+ "tap 880 174\nwait 300\nshow\n");
		Assert.Contains("獲得ＥＸＰ", output);
		Assert.Contains("レベルＵＰ！", output);
	}

	// The ring turned down opens the item list, titled アイテム; back, and A on the attack: the weapon
	// choice takes the command's title.
	[Fact]
	public void TheWeaponChoiceIsTitledWithTheAttackAfterTheItemList()
	{
		string[] screens = Game.Run(Game.Seeded(), Forest + ToOgre + Ring
			+ "key DownArrow\nwait 10\nkey A\nwait 30\nshow\nkey Menu\nwait 30\nkey A\nwait 30\nshow\n").Split("--- screen");
		Assert.Contains("139,12 アイテム", screens[2]);
		Assert.Contains("169,12 攻撃", screens[3]);
		Assert.Contains("112,64 ブロードソード", screens[3]);
	}

	// The item list closed (Menu) leaves the ring as at the turn's start: right then A opens the
	// skills; the skill list closed, down then A the items.
	[Fact]
	public void TheRingsKeysPickTheSameCommandsAfterAListCloses()
	{
		string[] screens = Game.Run(Game.Seeded(), Forest + Encounter + "wait 300\n" + Ring
			+ "key DownArrow\nwait 10\nkey A\nwait 30\nkey Menu\nwait 30\nkey RightArrow\nwait 10\nkey A\nwait 30\nshow\n"
			+ "key Menu\nwait 30\nkey DownArrow\nwait 10\nkey A\nwait 30\nshow\n").Split("--- screen");
		Assert.Contains("154,12 スキル", screens[1]);
		Assert.Contains("139,12 アイテム", screens[2]);
	}

	// Slash from the weapon panel (up switches to its skill) stuns the ogre at this seed; a tap on
	// the burst button opens the burst, and a tap on the weapon panel picks each of its three hits.
	[Fact]
	public void SlashStunsTheOgreAndTheBurstHitsThreeTimes()
	{
		string output = Game.Run(Game.Seeded(), Forest + ToOgre + Ring
			+ "key A\nwait 30\nkey A\nwait 30\nkey UpArrow\nwait 10\nkey A\nwait 7\nkey A\nwait 40\ntap 480 320\nwait 10\nshow\n"
			+ "tap 700 400\nwait 10\ntap 700 400\nwait 10\ntap 700 400\nwait 70\nshow\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("バースト攻撃", screens[2]);
		Assert.Contains("敵がひるんだ！", screens[2]);
		Assert.Contains("556,5 ３", screens[2]);      // three hits left to choose
		Assert.Contains("５ＨＩＴ", screens[3]);
	}

	// The wood rod from the chest west of the start is equipped in the hero's second weapon slot
	// (main menu, Equipment, the hero, the slot right of the first); the weapon choice then has two
	// panels, and a tap on the rod's, up to its skill and a second tap cast its fire on the ogre.
	// At seed 16 the ogre misses first.
	const string Rod = "key LeftArrow 8\nwait 30\nkey A\nwait 120\nkey A\nwait 60\nshow\nkey A\nwait 30\n"
		+ "key Menu\nwait 20\nkey DownArrow\nwait 10\nkey A\nwait 20\nkey A\nwait 30\nkey RightArrow\nwait 20\nkey A\nwait 30\nkey A\nwait 30\n"
		+ "key Menu\nwait 20\nkey Menu\nwait 20\nkey Menu\nwait 30\nkey RightArrow 8\n";

	[Fact]
	public void TheRodFromAChestIsEquippedAndItsFireUsedInBattle()
	{
		string output = Game.Run(Game.Seeded(16), Forest.Replace("key RightArrow 56", Rod + "key RightArrow 56") + ToOgre + Ring
			+ "key A\nwait 30\nkey A\nwait 30\nshow\ntap 671 330\nwait 10\nkey UpArrow\nwait 10\ntap 671 330\nwait 30\nkey A\nwait 30\nkey A\nwait 10\nshow\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("64,494 ウッドロッドを手に入れた！", screens[1]);
		Assert.Contains("スラッシュ", screens[3]);   // the broadsword's panel and the rod's
		Assert.Contains("ファイア", screens[3]);
		Assert.Contains("アレンのファイア", screens[4]);
	}
}
