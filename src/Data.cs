/*
 * Holds the game's static master data and text lookups. Load fills it once from CSV resources:
 * characters, moves, items, one stage table per area, quest rounds, then quests. It also derives
 * numbering, counts and reverse research links, and finally calls LoadLang, which fills the string
 * table and the localized arrays. Other code reads the data through static getters, which all
 * dereference the tables, so Load must have run first. InitCamera must run before the UI
 * coordinate helpers. SgNm, SgEx, Srt2Sg and Sg2Srt convert achievement ids to display text and to
 * display order, using the array lengths that LoadLang sets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Data : MonoBehaviour
{
  // DBとの連携
  public const string NM_MP = "MP";
  public static int WAIT_SEC = 1800;
  public static string URL_SUPPORT = "http://support.example/unity/monfro/afa/";
  public static string URL_PHP = "http://api.example/unity/monfro/php/";
  public static string URL_PHP_TEST = "http://api.example/unity/monfro/phpTest/";
  public static string URL_MARKET = "https://play.google.com/store/apps/details?id=APP_ID_PLACEHOLDER";
  public static string MAIL_SUPPORT = "support@mail.example";
  public static string PHP_RANK = "sendRank.php" ;
  public static string PHP_SAVE = "hktgAdd.php" ;
  public static string PHP_LOAD = "hktgGet.php" ;

  /// <summary>
  /// Null until LoadLang splits the "REKI_NM" language entry on '|'.
  /// </summary>
  public static string[] REKI_NM;
  // FRAME
  public static float W_UI;
  /// <summary>
  /// Together with W_UI, holds the canvas RectTransform sizeDelta. W_UI2/H_UI2 hold its
  /// anchoredPosition and NX_UI/NY_UI hold 100 times its localScale. InitCamera writes all six;
  /// camera2uiX/Y and the InitTable helpers read them.
  /// </summary>
  public static float H_UI;
  public static float W_UI2;
  public static float H_UI2;
  public static float NX_UI;
  public static float NY_UI;
  // ZOKU
  public static string[] ZOKU_IMG = { "", "symbol01", "symbol21", "symbol06", "item07", "symbol25", "food19", "symbol27", "symbol04" };
  // SICK
  public static int SICK_SUU = Enum.GetValues(typeof(SICK)).Length;
  /// <summary>
  /// One entry per SICK value, indexed by its int. Adding a SICK member means extending this array,
  /// SICK_PER and SICK_COL as well.
  /// </summary>
  public static int[] SICK_TURN = { 0, 1, 2, 1, 0, 3, 4, 3, 3 };
  public static int[] SICK_PER = { 0, 30, 30, 30, 30, 70, 70, 60, 50 };
  public static string[] SICK_MSG_START;
  public static string[] SICK_MSG_END;
  public static string[] SICK_MSG_UPD;
  public static Color[] SICK_COL = { Color.white, Color.red, Color.yellow, Color.cyan, Color.blue, Color.black, Color.green, Color.gray, Color.magenta, };
  // FIELD
  // 【1】地
  // 【2】雷
  // 【4】氷
  // 【8】水
  public static int[][] FIELDS = { 
    new int[] { 0, 1, 0, 0, 1, 0, 0, 1, 0 }, 
    new int[] { 1, 1, 1, 0, 0, 0, 0, 0, 0 }, 
    new int[] { 1, 1, 1, 0, 1, 0, 0, 1, 0 }, 
    new int[] { 0, 1, 0, 1, 1, 1, 0, 1, 0 }, 
    new int[] { 0, 1, 0, 0, 1, 0, 1, 1, 1 }, 
    new int[] { 0, 0, 0, 1, 1, 1, 1, 1, 1 }, 
    new int[] { 1, 1, 1, 1, 1, 1, 0, 0, 0 }, 
    new int[] { 1, 0, 1, 1, 0, 1, 1, 0, 1 }, 
  };
  /// <summary>
  /// Null until LoadLang splits the "NM_SORT" entry on '|'.
  /// </summary>
  public static string[] NM_SORT;
  // 系統
  public const int Q_SUU_FIRST_STOCK = 3;
  /// <summary>
  /// Starts as ten empty strings, so Load sizes _suuKei to 10 (one per non-negative KEITOU value)
  /// before LoadLang replaces this array with the localized names. Srt2Sg and SgNm depend on its
  /// length after that.
  /// </summary>
  public static string[] KEITOU_NAME = { "", "", "", "", "", "", "", "", "", "", };
  /// <summary>
  /// SetTglKeitou loops over this array's length and uses the same index j on KEITOU_ITM, so it
  /// must not be longer than KEITOU_ITM.
  /// </summary>
  public static string[] KEITOU_RYAKU;
  /// <summary>
  /// Position j is a KEITOU index (ajin = 0 … tenkai = 9) and holds that lineage's item code.
  /// GetIxKeiByItm performs the reverse lookup.
  /// </summary>
  public static int[] KEITOU_ITM = {
    KEI_ITM_1,
    KEI_ITM_11,
    KEI_ITM_14,
    KEI_ITM_18,
    KEI_ITM_16,
    KEI_ITM_17,
    KEI_ITM_19,
    KEI_ITM_22,
    KEI_ITM_23,
    KEI_ITM_20,
  };
  /// <summary>
  /// Negative category codes that GetAiteByStr produces from their own names in the CSVs. Values
  /// from -2 to -999 are treated as categories by GetKenkyuuMoto; KEI_MONO (-1) is excluded there.
  /// </summary>
  public const int KEI_MONO = -1;
  public const int KEI_DRAGON = -9;
  public const int KEI_HUMAN = -10;
  public const int KEI_GOB = -11;
  public const int KEI_ORK = -12;
  public const int KEI_ELF = -13;
  public const int KEI_DEVIL = -14;
  public const int KEI_ZOMBI = -20;
  public const int KEI_KEMONO = -30;
  public const int KEI_TORI = -31;
  public const int KEI_FIRE = -100;
  public const int KEI_MIZU = -101;
  public const int KEI_ICE = -102;
  public const int KEI_PLNT = -103;
  public const int KEI_WIND = -104;
  public const int KEI_MAGIC = -109;
  public const int KEI_YUMI = -110;
  public const int KEI_BATTLE = -111;
  public const int KEI_KNIGHT = -112;
  public const int KEI_SEI = -120;
  public const int KEI_REI = -121;
  public const int KEI_AKU = -122;
  public const int KEI_DEKA = -140;
  public const int KEI_PTI = -141;
  public const int KEI_KATAI = -142;
  public const int KEI_HANE = -160;
  public const int KEI_KING = -170;
  /// <summary>
  /// Item codes count down from -1000. QINF.isJknLv and GetKenkyuuMoto treat only values strictly
  /// between this and 0 as category codes, so any new category code must stay above -1000.
  /// </summary>
  public const int KEI_ITM_0 = -1000;
  public const int KEI_ITM_1 = -1001;
  public const int KEI_ITM_2 = -1002;
  public const int KEI_ITM_3 = -1003;
  public const int KEI_ITM_4 = -1004;
  public const int KEI_ITM_5 = -1005;
  public const int KEI_ITM_6 = -1006;
  public const int KEI_ITM_7 = -1007;
  public const int KEI_ITM_8 = -1008;
  public const int KEI_ITM_9 = -1009;
  public const int KEI_ITM_10 = -1010;
  public const int KEI_ITM_11 = -1011;
  public const int KEI_ITM_12 = -1012;
  public const int KEI_ITM_13 = -1013;
  public const int KEI_ITM_14 = -1014;
  public const int KEI_ITM_15 = -1015;
  public const int KEI_ITM_16 = -1016;
  public const int KEI_ITM_17 = -1017;
  public const int KEI_ITM_18 = -1018;
  public const int KEI_ITM_19 = -1019;
  public const int KEI_ITM_20 = -1020;
  public const int KEI_ITM_21 = -1021;
  public const int KEI_ITM_22 = -1022;
  public const int KEI_ITM_23 = -1023;
  public const int KEI_ITM_24 = -1024;
  public const int KEI_ITM_ = -1099;

  /// <summary>
  /// GetEffectByStr fills this from text, and unknown text falls back to Attack.
  /// </summary>
  public enum EFFECT
  {
    Attack,
    Fire,
    Ice,
    Thunder,
    Gakin,
    Down,
    Baku,
  };

  /// <summary>
  /// Because all is -1, the real lineages take values 0–9. Those ints index _suuKei, KEITOU_ITM and
  /// KEITOU_NAME.
  /// </summary>
  public enum KEITOU
  {
    all = -1,
    ajin,
    kemono,
    dragon,
    human,
    devil,
    zombi,
    umi,
    taiyou,
    seirei,
    tenkai,
  };

  // SICK
  public enum SICK
  {
    /// <summary>
    /// Same order as ZOKU, with wind in thunder's place, so Ix2Sick and Zoku2Sick map position for
    /// position.
    /// </summary>
    none,
    fire,
    wind,
    ice,
    water,
    yami,
    doku,
    sei,
    plnt,
  };

  // ZOKU
  public enum ZOKU
  {
    /// <summary>
    /// The int value indexes ZOKU_IMG, where none maps to an empty sprite name.
    /// </summary>
    none,
    fire,
    thunder,
    ice,
    water,
    yami,
    doku,
    sei,
    plnt,
  };

  // WAZA TYPE (WazaInf.type): 0 one cell straight ahead (no pattern icon), 1 row, 2 whole column, 3 whole area
  public enum WAZA_TYPE
  {
    non,
  };
  // 【アイテム】
  public const int MAX_SUU_ITM = 99;

  // 【経験値】
  // 生存、勝利
  public const int SURV_CP_REN = 3;
  public const int SURV_CP_MIN = 100;
  public const int SURV_CP_ZOU = 50;
  public const int SURV_CP_MAX = 500;
  /// <summary>
  /// Also used as the starting value of _minCost, so any real cost lowers it.
  /// </summary>
  public const int MAX_SURV = 999999999;


  // 【チャレンジ】
  // 戦闘
  public const int SG_FROM_BTL = 0;
  /// <summary>
  /// Null until LoadLang runs. SgNm indexes it directly with a battle achievement id.
  /// </summary>
  public static string[] SG_NM_BTL;
  /// <summary>
  /// Achievement id layout: battle ids start at 0 and this total is 99; per-lineage collection ids
  /// start at 100, with their total at 120; use ids start at 200, win ids at 300, survival ids at
  /// 400; survival totals start at 500.
  /// </summary>
  public const int SG_BTL_ALL = SG_FROM_BTL + 99;
  /// <summary>
  /// Twelve placeholders that fix SUU_AREA, and with it the number of stage tables, at class
  /// initialisation. LoadLang later replaces the array with localized names.
  /// </summary>
  public static string[] AREA_NM = { "", "", "", "", "", "", "", "", "", "", "", "", };
  /// <summary>
  /// Twelve entries, the same as AREA_NM's initial length.
  /// </summary>
  public static string[] AREA_BG = { 
    "training01_b",
    "cave01",
    "ad_plain02_a",
    "forest01_c",
    "catedlal05_b",
    "ic33",
    "cy02",
    "ic13",
    "ad_sea13",
    "cave02",
    "DLrealm_b",
    "ic05",
  };
  /// <summary>
  /// Computed from AREA_NM's initial twelve entries when the class initialises. LoadLang's
  /// replacement of AREA_NM does not change it.
  /// </summary>
  private static int SUU_AREA = AREA_NM.Length;
  // 図鑑
  public const int SG_FROM_COMP = SG_BTL_ALL + 1;
  public const int SG_COMP_ALL = SG_FROM_COMP + 20;
  // 使用種族
  public const int SG_FROM_USE = 200;
  // 討伐
  public const int SG_FROM_WIN = 300;
  // 生存
  public const int SG_FROM_SURV = 400;
  /// <summary>
  /// SgNm and SgEx treat every id from here up as a survival total. The offset past 500 is shown as
  /// "+n" and indexes USES.
  /// </summary>
  public const int SG_SURV_ALL = 500;
  // 番数
  private static string[][] SG_NM_USE;
  /// <summary>
  /// Upper bound for SuuSg's scan.
  /// </summary>
  public const int SUU_SG = 999;
  // ID for LB
  public static string[] IDS_LB_SURV = { "LEADERBOARD_ID_0", "LEADERBOARD_ID_1", "LEADERBOARD_ID_2", "LEADERBOARD_ID_3", "LEADERBOARD_ID_4", "LEADERBOARD_ID_5", "LEADERBOARD_ID_6", "LEADERBOARD_ID_7", "LEADERBOARD_ID_8", "LEADERBOARD_ID_9", "LEADERBOARD_ID_10", "LEADERBOARD_ID_11" };
  public static int[] AREA2KEI = { 
    -1,
    0,
    1,
    8,
    3,
    2,
    5,
    4,
    6,
    -2,
    7,
    9,
  };

  /// <summary>
  /// Null until Load runs; Load uses that null to detect the first call.
  /// </summary>
  private static ChrMasterTable _chrInfs;
  /// <summary>
  /// The base class reads the rows; Load only supplies the language-specific path.
  /// </summary>
  private class ChrMasterTable : MasterTableBase<ChrInf>
  {
    /// <summary>
    /// The language suffix is read once, when this nested class first initialises, so the path
    /// stays fixed for the rest of the run.
    /// </summary>
    private static readonly string FilePath = "Csvs/chrs_" + getLang();
    public void Load()
    {
      Load(FilePath);
    }
  }

  /// <summary>
  /// One character row. Setter-only string properties (zokuS, keitouS, kei0–kei4, kenkyuuS) always
  /// read back null and turn the raw text into typed backing fields when assigned.
  /// </summary>
  public class ChrInf : MasterBase
  {
    public int srt
    {
      get;
      private set;
    }
    public string nm
    {
      get;
      private set;
    }
    public int mhp
    {
      get;
      private set;
    }
    public int mmp
    {
      get;
      private set;
    }
    public int atk
    {
      get;
      private set;
    }
    public int def
    {
      get;
      private set;
    }
    public int spd
    {
      get;
      private set;
    }
    private ZOKU _zoku;
    public string zokuS
    {
      get { return null; }
      // Unknown or empty text gives ZOKU.none.
      private set { _zoku = GetZokuByStr(value); }
    }
    public ZOKU zoku
    {
      get { return _zoku; }
    }
    public int cost
    {
      get;
      private set;
    }
    /// <summary>
    /// Five move slots shared by waza0–waza4. The waza property returns this same array, not a
    /// copy.
    /// </summary>
    private int[] _wazas = new int[5];
    public int waza0
    {
      get { return _wazas[0]; }
      private set { _wazas[0] = value; }
    }
    public int waza1
    {
      get { return _wazas[1]; }
      private set { _wazas[1] = value; }
    }
    public int waza2
    {
      get { return _wazas[2]; }
      private set { _wazas[2] = value; }
    }
    public int waza3
    {
      get { return _wazas[3]; }
      private set { _wazas[3] = value; }
    }
    public int waza4
    {
      get { return _wazas[4]; }
      private set { _wazas[4] = value; }
    }
    public int[] waza
    {
      get { return _wazas; }
    }
    public string img
    {
      get;
      private set;
    }
    private KEITOU _keitou;
    public string keitouS
    {
      get { return null; }
      // Unknown text gives KEITOU.all (-1).
      private set { _keitou = GetKeitouByStr(value); }
    }
    public KEITOU Keitou
    {
      get { return _keitou; }
    }
    /// <summary>
    /// Five codes produced by GetAiteByStr. GetKenkyuuMoto scans them to find characters that match
    /// a category code.
    /// </summary>
    private int[] _keis = new int[5];
    public string kei0
    {
      get { return null; }
      private set { _keis[0] = GetAiteByStr(value); }
    }
    public string kei1
    {
      get { return null; }
      private set { _keis[1] = GetAiteByStr(value); }
    }
    public string kei2
    {
      get { return null; }
      private set { _keis[2] = GetAiteByStr(value); }
    }
    public string kei3
    {
      get { return null; }
      private set { _keis[3] = GetAiteByStr(value); }
    }
    public string kei4
    {
      get { return null; }
      private set { _keis[4] = GetAiteByStr(value); }
    }
    public int[] Keis
    {
      get { return _keis; }
    }
    /// <summary>
    /// Filled by Load. For each character that lists this one's ixPal as a research result,
    /// _kenkyuu0 holds that character's ixPal and _kenkyuu1 holds its matching partner code, in
    /// parallel. _moto1s[i] holds the candidates that GetKenkyuuMoto returns for _kenkyuu1[i].
    /// </summary>
    public int[] _kenkyuu0;
    public int[] _kenkyuu1;
    public int[][] _moto1s;
    private int[] _kenkyuuAite;
    private int[] _kenkyuuKekka;
    /// <summary>
    /// Text is read as space-separated pairs of partner and result. For example, "KEI_DRAGON 12 5
    /// 30" gives aite [-9, 5] and kekka [12, 30]. Empty text splits into one empty item, which
    /// gives two zero-length arrays.
    /// </summary>
    public string kenkyuuS
    {
      get { return null; }
      private set
      {
        string[] list = value.Split(' ');
        int size = list.Length;
        int kenkyuuSize = size / 2;
        _kenkyuuAite = new int[kenkyuuSize];
        _kenkyuuKekka = new int[kenkyuuSize];
        // With an odd count, for example "KEI_DRAGON 12 5", the arrays keep length size/2 (here 1)
        // but stay filled with zeros.
        if (kenkyuuSize * 2 != size)
        {
          return;
        }
        int ix = 0;
        for (int i = 0; i < size; i += 2)
        {
          _kenkyuuAite[ix] = GetAiteByStr(list[i]);
          _kenkyuuKekka[ix] = int.Parse(list[i + 1]);
          ix++;
        }
      }
    }
    public int[] kenkyuuAite
    {
      get { return _kenkyuuAite; }
    }
    public int[] kenkyuuKekka
    {
      get { return _kenkyuuKekka; }
    }
    /// <summary>
    /// Set by Load to the 1-based position among rows with srt != 0 after sorting; stays 0 for srt
    /// 0 rows.
    /// </summary>
    public int no;
    /// <summary>
    /// The key that getChrInf, the research links and GetKenkyuuMoto use to identify a character.
    /// </summary>
    public int ixPal
    {
      get;
      private set;
    }
  }

  /// <summary>
  /// Loads "Sprites/zoku/" plus the ZOKU_IMG name at the attribute's int value.
  /// </summary>
  public static Sprite ZokuSpr(ZOKU zoku)
  {
    Sprite spr = Resources.Load<Sprite>("Sprites/zoku/" + ZOKU_IMG[(int)zoku]);
    return spr;
  }
  /// <summary>
  /// Checks same-attribute first, so any pair with from == to, including none/none, gives -50. It
  /// returns 50 along the cycles fire→ice→water→fire and sei→doku→yami→sei, -50 for thunder→plnt,
  /// and 0 otherwise. Example: (water, fire) gives 50, but (fire, water) gives 0.
  /// </summary>
  public static int getZokuPar(ZOKU from, ZOKU to)
  {
    if (from == to)
    {
      return -50;
    }
    if (from == ZOKU.fire && to == ZOKU.ice)
    {
      return 50;
    }
    if (from == ZOKU.ice && to == ZOKU.water)
    {
      return 50;
    }
    if (from == ZOKU.water && to == ZOKU.fire)
    {
      return 50;
    }

    if (from == (ZOKU.sei) && to == ZOKU.doku)
    {
      return 50;
    }
    if (from == ZOKU.doku && to == ZOKU.yami)
    {
      return 50;
    }
    if (from == ZOKU.yami && to == ZOKU.sei)
    {
      return 50;
    }
    if (from == (ZOKU.thunder) && to == ZOKU.plnt)
    {
      return -50;
    }
    return 0;
  }

  /// <summary>
  /// 1–8 map to the SICK member with that int value; every other int gives none.
  /// </summary>
  public static SICK Ix2Sick(int ix)
  {
    switch (ix)
    {
      case 1: return SICK.fire;
      case 2: return SICK.wind;
      case 3: return SICK.ice;
      case 4: return SICK.water;
      case 5: return SICK.yami;
      case 6: return SICK.doku;
      case 7: return SICK.sei;
      case 8: return SICK.plnt;
      default: return SICK.none;
    }
  }
  /// <summary>
  /// Same-named member, except thunder gives wind; none gives none.
  /// </summary>
  public static SICK Zoku2Sick(ZOKU zoku)
  {
    switch (zoku)
    {
      case ZOKU.fire: return SICK.fire;
      case ZOKU.thunder: return SICK.wind;
      case ZOKU.ice: return SICK.ice;
      case ZOKU.water: return SICK.water;
      case ZOKU.yami: return SICK.yami;
      case ZOKU.doku: return SICK.doku;
      case ZOKU.sei: return SICK.sei;
      case ZOKU.plnt: return SICK.plnt;
      default: return SICK.none;
    }
  }
  /// <summary>
  /// The mapping is not symmetric. Both ice and water give fire, while fire gives ice; none gives
  /// none.
  /// </summary>
  public static SICK KaijoSick(SICK sick)
  {
    switch (sick)
    {
      case SICK.fire: return SICK.ice;
      case SICK.wind: return SICK.plnt;
      case SICK.ice: return SICK.fire;
      case SICK.water: return SICK.fire;
      case SICK.yami: return SICK.sei;
      case SICK.doku: return SICK.yami;
      case SICK.sei: return SICK.doku;
      case SICK.plnt: return SICK.wind;
      default: return SICK.none;
    }
  }
  public static Sprite BgSpr(string fnm)
  {
    Sprite spr = Resources.Load<Sprite>("Sprites/bg/" + fnm);
    return spr;
  }

  /// <summary>
  /// One move row. As in ChrInf, zokuS, butsuriS and effectS are write-only and convert text into
  /// the typed fields.
  /// </summary>
  public class WazaInf : MasterBase
  {
    public string nm
    {
      get;
      private set;
    }
    public int atk
    {
      get;
      private set;
    }
    public int mp
    {
      get;
      private set;
    }
    public int dist
    {
      get;
      private set;
    }
    public int type
    {
      get;
      private set;
    }
    public int spd
    {
      get;
      private set;
    }
    private ZOKU _zoku;
    public string zokuS
    {
      get { return null; }
      private set { _zoku = GetZokuByStr(value); }
    }
    public ZOKU zoku
    {
      get { return _zoku; }
    }
    private bool _butsuri;
    public string butsuriS
    {
      get { return null; }
      // Only the exact text "1" gives true; any other text gives false.
      private set { _butsuri = value.Equals("1"); }
    }
    public bool butsuri
    {
      get { return _butsuri; }
    }
    private EFFECT _ef;
    public string effectS
    {
      get { return null; }
      private set { _ef = GetEffectByStr(value); }
    }
    public EFFECT ef
    {
      get { return _ef; }
    }
  }

  private static WazaMasterTable _wazaInfs;
  private class WazaMasterTable : MasterTableBase<WazaInf>
  {
    private static readonly string FilePath = "Csvs/wazas_" + getLang();
    public void Load()
    {
      Load(FilePath);
    }
  }

  /// <summary>
  /// Lowest cost among characters with srt != 0. It stays MAX_SURV if there are none.
  /// </summary>
  private static int _minCost;
  /// <summary>
  /// Number of characters with srt != 0, which is also the highest no assigned.
  /// </summary>
  private static int _suuZkn;
  /// <summary>
  /// Count of numbered characters per KEITOU index, sized from KEITOU_NAME's length at load time.
  /// </summary>
  private static int[] _suuKei;
  /// <summary>
  /// Returns the live list, sorted by srt after Load, not a copy.
  /// </summary>
  public static List<ChrInf> getChrInfs()
  {
    return _chrInfs.All;
  }
  public static int MinCost
  {
    get { return _minCost; }
  }
  public static int SuuZkn
  {
    get { return _suuZkn; }
  }
  public static int SuuKei(int ixKei)
  {
    // ixKei is a KEITOU value 0–9.
    return _suuKei[ixKei];
  }


  /// <summary>
  /// kind is a position in the CSV's row order; this table is never sorted.
  /// </summary>
  public static WazaInf getWazaInf(int kind)
  {
    return _wazaInfs.All[kind];
  }
  /// <summary>
  /// Must run before camera2uiX/Y and the InitTable helpers, which read the fields it sets.
  /// </summary>
  public static void InitCamera(Canvas canv)
  {
    RectTransform rect = canv.GetComponent<RectTransform>();
    W_UI = rect.sizeDelta.x;
    H_UI = rect.sizeDelta.y;
    W_UI2 = rect.anchoredPosition.x;
    H_UI2 = rect.anchoredPosition.y;
    NX_UI = 100f * rect.localScale.x;
    NY_UI = 100f * rect.localScale.y;
  }
  /// <summary>
  /// Example: with anchoredPosition.x = 400 and localScale.x = 0.5, NX_UI is 50, so val 2 gives
  /// 500.
  /// </summary>
  public static float camera2uiX(float val)
  {
    return W_UI2 + val * NX_UI;
  }
  public static float camera2uiY(float val)
  {
    return H_UI2 + val * NY_UI;
  }

  // 【アイテム】
  public class ItmInf : MasterBase
  {
    public int srt
    {
      get;
      private set;
    }
    public string nm
    {
      get;
      private set;
    }
    public int type
    {
      get;
      private set;
    }
    public int ix
    {
      get;
      private set;
    }
    public string img
    {
      get;
      private set;
    }
    public int no;
  }

  /// <summary>
  /// An instance property that reads the static count set by Load.
  /// </summary>
  public int SuuZknItm
  {
    get { return _suuZknItm; }
  }
  private static ItmMasterTable _itmInfs;
  private class ItmMasterTable : MasterTableBase<ItmInf>
  {
    private static readonly string FilePath = "Csvs/itms_" + getLang();
    public void Load()
    {
      Load(FilePath);
    }
  }

  private static int _suuZknItm;
  public static Sprite GetSprItm(string fnm)
  {
    Sprite spr = Resources.Load<Sprite>("Sprites/itm/" + fnm);
    return spr;
  }
  /// <summary>
  /// Linear search by ixPal, not by list position. List.Find returns null when no row matches.
  /// </summary>
  public static ChrInf getChrInf(int kind)
  {
    return _chrInfs.All.Find((chr) => chr.ixPal == kind);
  }
  /// <summary>
  /// Positional access into the list after Load's srt sort.
  /// </summary>
  public static ChrInf getChrInf0(int ix)
  {
    return _chrInfs.All[ix];
  }
  public static int getSuuChr()
  {
    return _chrInfs.All.Count;
  }
  /// <summary>
  /// Searches by the item's ix field and returns null when no row matches.
  /// </summary>
  public static ItmInf getItmInf(int kind)
  {
    return _itmInfs.All.Find((itm) => itm.ix == kind);
  }
  public static ItmInf getItmInf0(int ix)
  {
    return _itmInfs.All[ix];
  }
  public static int getSuuItm()
  {
    return _itmInfs.All.Count;
  }
  public const int NO_ITM_ELIX = 25;

  // 【ステージ】
  public class StgInf : MasterBase
  {
    /// <summary>
    /// One array per enemy row, filled by r0–r2. A row whose column was never assigned stays null.
    /// </summary>
    private int[][] _enes = new int[3][];
    private int _itm;
    private int _suuStock;
    private bool _deck;
    /// <summary>
    /// _mons, _cp and _area start at -1, and keep that value unless itmS sets them.
    /// </summary>
    private int _mons = -1;
    private int _cp = -1;
    private int _area = -1;

    public int[] EnesOfRow(int row)
    {
      return _enes[row];
    }
    public int Mons
    {
      get { return _mons; }
    }
    public int Itm
    {
      get { return _itm; }
    }
    public int Cp
    {
      get { return _cp; }
    }
    public int Area
    {
      get { return _area; }
    }
    public int SuuStock
    {
      get { return _suuStock; }
    }
    public bool Deck
    {
      get { return _deck; }
    }
    public string r0
    {
      get { return null; }
      private set { SetEnes(value, 0); }
    }

    public string r1
    {
      get { return null; }
      private set { SetEnes(value, 1); }
    }

    public string r2
    {
      get { return null; }
      private set { SetEnes(value, 2); }
    }

    /// <summary>
    /// Parses space-separated ints, for example "3 7 12" into [3, 7, 12]. An empty string would
    /// split into one empty item, so it is special-cased to a zero-length row.
    /// </summary>
    private void SetEnes(string value, int row)
    {
      string[] enes = value.Split(' ');
      int len = value.Equals("") ? 0 : enes.Length;
      _enes[row] = new int[len];
      for (int i = 0; i < len; i++)
      {
        _enes[row][i] = int.Parse(enes[i]);
      }
    }

    /// <summary>
    /// One column carries one of several kinds of value. A KEI_ITM_ name is stored as a negative
    /// code in _itm and ends parsing. Otherwise _itm is 0 and the prefixes are tried in order:
    /// "DECK", "STOCKn", "AREAn", "CPn", and finally a plain integer for _mons. For example,
    /// "STOCK3" sets SuuStock to 3 and "CP250" sets Cp to 250. An empty value leaves the defaults.
    /// </summary>
    public string itmS
    {
      get { return null; }
      private set
      {
        _itm = GetItmByStr(value);
        if (_itm < 0)
        {
          return;
        }
        // 初期デッキ
        if (value.Equals("DECK"))
        {
          _deck = true;
        }
        // 初期ストック数
        else if (value.Length > 5 && value.Substring(0, 5).Equals("STOCK"))
        {
          _suuStock = int.Parse(value.Substring(5));
        }
        // ステージ-番数
        else if (value.Length > 4 && value.Substring(0, 4).Equals("AREA"))
        {
          _area = int.Parse(value.Substring(4));
        }
        // 実績-経験値
        else if (value.Length > 2 && value.Substring(0, 2).Equals("CP"))
        {
          _cp = int.Parse(value.Substring(2));
        }
        // 実績-雑魚数
        else if (!value.Equals(""))
        {
          _mons = int.Parse(value);
        }
      }
    }
  }
  /// <summary>
  /// Stage files have no language suffix; area i reads "Csvs/stgs" followed by i.
  /// </summary>
  private class StgMasterTable : MasterTableBase<StgInf>
  {
    private static readonly string FilePath = "Csvs/stgs";
    public void Load(int area)
    {
      Load(FilePath + area);
    }
  }
  /// <summary>
  /// One table per area, SUU_AREA of them, indexed by area number.
  /// </summary>
  private static StgMasterTable[] _stgs;
  public static StgInf GetStgInf(int area, int stg)
  {
    return _stgs[area].All[stg];
  }
  public static int GetSuuStg(int area)
  {
    return _stgs[area].All.Count;
  }
  public static int GetSuuArea()
  {
    return _stgs.Length;
  }

  /// <summary>
  /// Five thresholds. Their count, DANKAI_USE_WIN = 5, is the id stride that SgNm, SgEx and Srt2Sg
  /// use for each lineage or area.
  /// </summary>
  public static int[] USES = { 1, 5, 10, 20, 30 };
  public static int DANKAI_USE_WIN = USES.Length;
  public static int[] SG_SUU_CATS = { 
    49,
    11, 
    50,
    50,
    60,
  };

  // クエスト
  private static QuestMasterTable _quests;
  private class QuestMasterTable : MasterTableBase<QINF>
  {
    private static readonly string FilePath = "Csvs/quest_" + getLang();
    public void Load()
    {
      Load(FilePath);
    }
  }
  /// <summary>
  /// jkn encodes the condition type. 0 means none, positive values are costs, -1 to -999 pass
  /// isJknLv, and exactly -1000 passes isJknOnly. A value such as -1001 passes none of the four
  /// tests.
  /// </summary>
  public class QINF : MasterBase
  {
    public int id
    {
      get;
      private set;
    }
    public int srt
    {
      get;
      private set;
    }
    public string nm
    {
      get;
      private set;
    }
    public string ex
    {
      get;
      private set;
    }
    public int cp
    {
      get;
      private set;
    }

    public int jkn
    {
      get;
      private set;
    }
    public int map
    {
      get;
      private set;
    }
    public int kigen
    {
      get;
      private set;
    }
    public bool isJknNone()
    {
      return jkn == 0;
    }
    public bool isJknCost()
    {
      return jkn > 0;
    }
    public bool isJknLv()
    {
      return jkn < 0 && jkn > KEI_ITM_0;
    }
    public bool isJknOnly()
    {
      return jkn == KEI_ITM_0;
    }

    /// <summary>
    /// Both are set by Load. no is the 1-based position among srt != 0 quests after sorting, and
    /// suuRound is the number of QROUND rows with this id.
    /// </summary>
    public int no;
    public int suuRound;
  }

  // クエスト番組
  private static QroundMasterTable _qrounds;
  private class QroundMasterTable : MasterTableBase<QROUND>
  {
    private static readonly string FilePath = "Csvs/qround";
    public void Load()
    {
      Load(FilePath);
    }
  }
  /// <summary>
  /// One round of a quest, identified by qid and ord. Enemy rows parse the same way as in StgInf.
  /// </summary>
  public class QROUND : MasterBase
  {
    public int qid
    {
      get;
      private set;
    }
    public int ord
    {
      get;
      private set;
    }

    private int[][] _enes = new int[3][];
    public int[][] Enes()
    {
      return _enes;
    }

    public string r0
    {
      get { return null; }
      private set { SetEnes(value, 0); }
    }

    public string r1
    {
      get { return null; }
      private set { SetEnes(value, 1); }
    }

    public string r2
    {
      get { return null; }
      private set { SetEnes(value, 2); }
    }
    public int lv
    {
      get;
      private set;
    }

    public int boss
    {
      get;
      private set;
    }

    /// <summary>
    /// Filled by position from f0f1; for example, "3 8" gives field = [3, 8].
    /// </summary>
    private int[] _fields = new int[2];
    public int[] field
    {
      get { return _fields; }
    }
    public string f0f1
    {
      get { return null; }
      private set { SetFields(value); }
    }
    public int turn
    {
      get;
      private set;
    }

    private void SetEnes(string value, int row)
    {
      string[] enes = value.Split(' ');
      int len = value.Equals("") ? 0 : enes.Length;
      _enes[row] = new int[len];
      for (int i = 0; i < len; i++)
      {
        _enes[row][i] = int.Parse(enes[i]);
      }
    }
    private void SetFields(string value)
    {
      string[] fs = value.Split(' ');
      int len = fs.Length;
      for (int i = 0; i < len; i++)
      {
        _fields[i] = int.Parse(fs[i]);
      }
    }
  }

  /// <summary>
  /// Searches by id, not position, and returns null when no quest matches.
  /// </summary>
  public static QINF GetQuest(int id)
  {
    return _quests.All.Find((row) => row.id == id);
  }
  public static int SuuQuest()
  {
    return _quests.All.Count;
  }
  /// <summary>
  /// Returns null when no round has this qid and ord.
  /// </summary>
  public static QROUND GetQround(int qid, int no)
  {
    return _qrounds.All.Find((row) => row.qid == qid && row.ord == no);
  }
  /// <summary>
  /// Load calls this for each numbered quest, so _qrounds must already be loaded.
  /// </summary>
  private static int SuuQround(int qid)
  {
    return _qrounds.All.FindAll((row) => row.qid == qid).Count;
  }

  /// <summary>
  /// Key-to-text table built by LoadLang; g reads it.
  /// </summary>
  private static Hashtable strs;

  /// <summary>
  /// Returns false without reloading if characters are already loaded. Otherwise it loads in the
  /// following order. Characters come first and get their numbering and research links, which need
  /// every row's Keis set. Moves, items and stages follow. Quest rounds come before quests, because
  /// SuuQround needs them. LoadLang runs last and overwrites KEITOU_NAME, AREA_NM and the other
  /// localized arrays.
  /// </summary>
  public static bool Load()
  {
    if (_chrInfs != null)
    {
      return false;
    }
    // キャラクタ
    _chrInfs = new ChrMasterTable();
    _chrInfs.Load();
    _suuZkn = 0;
    _minCost = MAX_SURV;
    _suuKei = new int[KEITOU_NAME.Length];
    int sizeChr = _chrInfs.All.Count;
    // Ascending srt. Rows with srt 0 are skipped by the loops below and get no number.
    _chrInfs.All.Sort((ChrInf c1, ChrInf c2) => c1.srt - c2.srt);
    for (int i = 0; i < sizeChr; i++)
    {
      ChrInf chr = _chrInfs.All[i];
      if (chr.srt == 0)
      {
        continue;
      }
      _suuZkn++;
      // Example: srt values [0, 0, 3, 5, 9] give no values 0, 0, 1, 2, 3.
      chr.no = _suuZkn;
      int ixKei = (int)chr.Keitou;
      _suuKei[ixKei]++;
      _minCost = Mathf.Min(_minCost, chr.cost);
    }
    // Builds the reverse research links. For character chr, every numbered chr1 whose kenkyuuKekka
    // contains chr.ixPal adds its own ixPal and that pair's partner code; only the first match per
    // chr1 counts. Example: if ixPal 7 has "KEI_DRAGON 12", then character 12 gets _kenkyuu0 [7]
    // and _kenkyuu1 [-9].
    for (int i = 0; i < sizeChr; i++)
    {
      ChrInf chr = _chrInfs.All[i];
      if (chr.srt == 0)
      {
        continue;
      }
      ArrayList aites = new ArrayList();
      ArrayList kekkas = new ArrayList();
      for (int j = 0; j < sizeChr; j++)
      {
        ChrInf chr1 = _chrInfs.All[j];
        if (chr1.srt == 0)
        {
          continue;
        }
        for (int k = 0; k < chr1.kenkyuuKekka.Length; k++)
        {
          if (chr1.kenkyuuKekka[k] == chr.ixPal)
          {
            aites.Add(chr1.ixPal);
            kekkas.Add(chr1.kenkyuuAite[k]);
            break;
          }
        }
      }
      // Converts the ArrayLists of boxed ints into int[].
      chr._kenkyuu0 = (int[])aites.ToArray(Type.GetType("System.Int32"));
      chr._kenkyuu1 = (int[])kekkas.ToArray(Type.GetType("System.Int32"));
      chr._moto1s = new int[chr._kenkyuu1.Length][];
      for (int i1 = 0; i1 < chr._moto1s.Length; i1++)
      {
        // For the example above, GetKenkyuuMoto(12, -9) lists every numbered character other than
        // 12 whose Keis contain -9.
        ArrayList als = GetKenkyuuMoto(chr.ixPal, chr._kenkyuu1[i1]);
        chr._moto1s[i1] = (int[])als.ToArray(Type.GetType("System.Int32"));
      }
    }

    // 【わざ】

    _wazaInfs = new WazaMasterTable();
    _wazaInfs.Load();
    // アイテム
    _itmInfs = new ItmMasterTable();
    _itmInfs.Load();
    // Items are sorted and numbered the same way as characters, reusing sizeChr as the item count.
    _suuZknItm = 0;
    sizeChr = _itmInfs.All.Count;
    _itmInfs.All.Sort((ItmInf c1, ItmInf c2) => c1.srt - c2.srt);
    for (int i = 0; i < sizeChr; i++)
    {
      ItmInf itm = _itmInfs.All[i];
      if (itm.srt == 0)
      {
        continue;
      }
      _suuZknItm++;
      itm.no = _suuZknItm;
    }
    // ステージ
    _stgs = new StgMasterTable[SUU_AREA];
    for (int i = 0; i < SUU_AREA; i++)
    {
      _stgs[i] = new StgMasterTable();
      _stgs[i].Load(i);
    }
    // クエスト番組
    _qrounds = new QroundMasterTable();
    _qrounds.Load();
    // クエスト
    _quests = new QuestMasterTable();
    _quests.Load();
    int no = 0;
    sizeChr = _quests.All.Count;
    // Quests are sorted and numbered like characters, and each gets its round count.
    _quests.All.Sort((QINF c1, QINF c2) => c1.srt - c2.srt);
    for (int i = 0; i < sizeChr; i++)
    {
      QINF q = _quests.All[i];
      if (q.srt == 0)
      {
        continue;
      }
      no++;
      q.no = no;
      q.suuRound = SuuQround(q.id);
    }

    LoadLang();
    return true;
  }

  void Start()
  {

  }
  void Update()
  {

  }

  /// <summary>
  /// Exact, case-sensitive match. Any other text, including empty, gives none.
  /// </summary>
  private static ZOKU GetZokuByStr(string value)
  {
    if (value.Equals("fire"))
    {
      return ZOKU.fire;
    }
    else if (value.Equals("thunder"))
    {
      return ZOKU.thunder;
    }
    else if (value.Equals("ice"))
    {
      return ZOKU.ice;
    }
    else if (value.Equals("water"))
    {
      return ZOKU.water;
    }
    else if (value.Equals("yami"))
    {
      return ZOKU.yami;
    }
    else if (value.Equals("doku"))
    {
      return ZOKU.doku;
    }
    else if (value.Equals("sei"))
    {
      return ZOKU.sei;
    }
    else if (value.Equals("plnt"))
    {
      return ZOKU.plnt;
    }
    return ZOKU.none;
  }
  /// <summary>
  /// Unmatched text gives Attack, the same result as "Attack".
  /// </summary>
  private static EFFECT GetEffectByStr(string value)
  {
    if (value.Equals("Attack"))
    {
      return EFFECT.Attack;
    }

    else if (value.Equals("Fire"))
    {
      return EFFECT.Fire;
    }
    else if (value.Equals("Ice"))
    {
      return EFFECT.Ice;
    }
    else if (value.Equals("Thunder"))
    {
      return EFFECT.Thunder;
    }
    else if (value.Equals("Gakin"))
    {
      return EFFECT.Gakin;
    }
    else if (value.Equals("Down"))
    {
      return EFFECT.Down;
    }
    else if (value.Equals("Baku"))
    {
      return EFFECT.Baku;
    }
    return EFFECT.Attack;
  }

  /// <summary>
  /// Unmatched text gives KEITOU.all (-1).
  /// </summary>
  private static KEITOU GetKeitouByStr(string value)
  {
    if (value.Equals("ajin"))
    {
      return KEITOU.ajin;
    }
    else if (value.Equals("kemono"))
    {
      return KEITOU.kemono;
    }
    else if (value.Equals("dragon"))
    {
      return KEITOU.dragon;
    }
    else if (value.Equals("human"))
    {
      return KEITOU.human;
    }
    else if (value.Equals("tenkai"))
    {
      return KEITOU.tenkai;
    }
    else if (value.Equals("seirei"))
    {
      return KEITOU.seirei;
    }
    else if (value.Equals("zombi"))
    {
      return KEITOU.zombi;
    }
    else if (value.Equals("devil"))
    {
      return KEITOU.devil;
    }
    else if (value.Equals("umi"))
    {
      return KEITOU.umi;
    }
    else if (value.Equals("taiyou"))
    {
      return KEITOU.taiyou;
    }
    return KEITOU.all;
  }
  /// <summary>
  /// Tries item names first, then the KEI_ category names, then empty (which gives 0), and finally
  /// parses the text as an integer character id. Examples: "KEI_ITM_3" gives -1003, "KEI_FIRE"
  /// gives -100 and "42" gives 42. int.Parse throws FormatException on any other text.
  /// </summary>
  private static int GetAiteByStr(string value)
  {
    int itm = GetItmByStr(value);
    // GetItmByStr returns 0 for anything that is not an item name, so only a negative result means
    // an item matched.
    if (itm < 0)
    {
      return itm;
    }
    if (value.Equals("KEI_KING"))
    {
      return KEI_KING;
    }
    if (value.Equals("KEI_HANE"))
    {
      return KEI_HANE;
    }
    if (value.Equals("KEI_KATAI"))
    {
      return KEI_KATAI;
    }
    if (value.Equals("KEI_PTI"))
    {
      return KEI_PTI;
    }
    if (value.Equals("KEI_DEKA"))
    {
      return KEI_DEKA;
    }

    if (value.Equals("KEI_AKU"))
    {
      return KEI_AKU;
    }
    if (value.Equals("KEI_REI"))
    {
      return KEI_REI;
    }
    if (value.Equals("KEI_SEI"))
    {
      return KEI_SEI;
    }
    if (value.Equals("KEI_KNIGHT"))
    {
      return KEI_KNIGHT;
    }
    if (value.Equals("KEI_BATTLE"))
    {
      return KEI_BATTLE;
    }

    if (value.Equals("KEI_YUMI"))
    {
      return KEI_YUMI;
    }
    if (value.Equals("KEI_MAGIC"))
    {
      return KEI_MAGIC;
    }
    if (value.Equals("KEI_WIND"))
    {
      return KEI_WIND;
    }
    if (value.Equals("KEI_PLNT"))
    {
      return KEI_PLNT;
    }
    if (value.Equals("KEI_ICE"))
    {
      return KEI_ICE;
    }

    if (value.Equals("KEI_MIZU"))
    {
      return KEI_MIZU;
    }
    if (value.Equals("KEI_FIRE"))
    {
      return KEI_FIRE;
    }
    if (value.Equals("KEI_TORI"))
    {
      return KEI_TORI;
    }
    if (value.Equals("KEI_KEMONO"))
    {
      return KEI_KEMONO;
    }
    if (value.Equals("KEI_ZOMBI"))
    {
      return KEI_ZOMBI;
    }

    if (value.Equals("KEI_DEVIL"))
    {
      return KEI_DEVIL;
    }
    if (value.Equals("KEI_ELF"))
    {
      return KEI_ELF;
    }
    if (value.Equals("KEI_ORK"))
    {
      return KEI_ORK;
    }
    if (value.Equals("KEI_GOB"))
    {
      return KEI_GOB;
    }
    if (value.Equals("KEI_HUMAN"))
    {
      return KEI_HUMAN;
    }


    if (value.Equals("KEI_DRAGON"))
    {
      return KEI_DRAGON;
    }

    if (value.Equals("KEI_MONO"))
    {
      return KEI_MONO;
    }
    if (value.Equals(""))
    {
      return 0;
    }
    return int.Parse(value);
  }
  /// <summary>
  /// Returns 0 when the text is not a KEI_ITM_ name; callers test for a negative result.
  /// </summary>
  private static int GetItmByStr(string value)
  {
    if (value.Equals("KEI_ITM_24"))
    {
      return KEI_ITM_24;
    }
    if (value.Equals("KEI_ITM_23"))
    {
      return KEI_ITM_23;
    }
    if (value.Equals("KEI_ITM_22"))
    {
      return KEI_ITM_22;
    }
    if (value.Equals("KEI_ITM_21"))
    {
      return KEI_ITM_21;
    }
    if (value.Equals("KEI_ITM_20"))
    {
      return KEI_ITM_20;
    }

    if (value.Equals("KEI_ITM_19"))
    {
      return KEI_ITM_19;
    }
    if (value.Equals("KEI_ITM_18"))
    {
      return KEI_ITM_18;
    }
    if (value.Equals("KEI_ITM_17"))
    {
      return KEI_ITM_17;
    }
    if (value.Equals("KEI_ITM_16"))
    {
      return KEI_ITM_16;
    }
    if (value.Equals("KEI_ITM_15"))
    {
      return KEI_ITM_15;
    }

    if (value.Equals("KEI_ITM_14"))
    {
      return KEI_ITM_14;
    }
    if (value.Equals("KEI_ITM_13"))
    {
      return KEI_ITM_13;
    }
    if (value.Equals("KEI_ITM_12"))
    {
      return KEI_ITM_12;
    }
    if (value.Equals("KEI_ITM_11"))
    {
      return KEI_ITM_11;
    }
    if (value.Equals("KEI_ITM_10"))
    {
      return KEI_ITM_10;
    }

    if (value.Equals("KEI_ITM_9"))
    {
      return KEI_ITM_9;
    }
    if (value.Equals("KEI_ITM_8"))
    {
      return KEI_ITM_8;
    }
    if (value.Equals("KEI_ITM_7"))
    {
      return KEI_ITM_7;
    }
    if (value.Equals("KEI_ITM_6"))
    {
      return KEI_ITM_6;
    }
    if (value.Equals("KEI_ITM_5"))
    {
      return KEI_ITM_5;
    }

    if (value.Equals("KEI_ITM_4"))
    {
      return KEI_ITM_4;
    }
    if (value.Equals("KEI_ITM_3"))
    {
      return KEI_ITM_3;
    }
    if (value.Equals("KEI_ITM_2"))
    {
      return KEI_ITM_2;
    }
    if (value.Equals("KEI_ITM_1"))
    {
      return KEI_ITM_1;
    }
    if (value.Equals("KEI_ITM_0"))
    {
      return KEI_ITM_0;
    }

    return 0;
  }

  /// <summary>
  /// If aite is a category code (-2 to -999), it collects each numbered character other than kind
  /// whose Keis contain aite, each only once. Any other code is returned alone, unless it equals
  /// kind. Example: GetKenkyuuMoto(12, 12) returns an empty list.
  /// </summary>
  private static ArrayList GetKenkyuuMoto(int kind, int aite)
  {
    ArrayList als = new ArrayList();
    if (aite < 0 && aite > KEI_ITM_0 && aite != -1)
    {
      for (int i2 = getSuuChr(), i = 0; i < i2; i++)
      {
        ChrInf chr = getChrInf0(i);
        if (chr.srt == 0)
        {
          continue;
        }
        int iKeis = chr.Keis.Length;
        for (int j = 0; j < iKeis; j++)
        {
          if (chr.Keis[j] == aite)
          {
            if (chr.ixPal != kind && !als.Contains(chr.ixPal))
            {
              als.Add(chr.ixPal);
            }
            break;
          }
        }
      }
    }
    else
    {
      if (aite != kind && !als.Contains(aite))
      {
        als.Add(aite);
      }
    }
    return als;
  }

  /// <summary>
  /// kind is an ixPal and ix indexes _kenkyuu1. An out-of-range ix returns null.
  /// </summary>
  public static int[] GetKenkyuuMoto2(int kind, int ix)
  {
    ChrInf chr = getChrInf(kind);
    if (ix < 0 || chr._kenkyuu1.Length <= ix)
    {
      return null;
    }
    return chr._moto1s[ix];
  }

  /// <summary>
  /// Adds the "znkt" text first. It then adds one toggle per KEITOU_RYAKU entry: the short lineage
  /// name when Save.SumiItm on that lineage's item or Save.OkKeitou is true, otherwise the
  /// "hatena3" text with false as the third argument.
  /// </summary>
  public static void SetTglKeitou(MenuTgl tgl)
  {
    tgl.AddTglBase(g("znkt"), true, true);
    int iK = KEITOU_RYAKU.Length;
    for (int j = 0; j < iK; j++)
    {
      if (Save.SumiItm(KEITOU_ITM[j]) || Save.OkKeitou(j))
      {
        tgl.AddTglBase(KEITOU_RYAKU[j], false, true);
      }
      else
      {
        tgl.AddTglBase(g("hatena3"), false, false);
      }
    }
  }
  /// <summary>
  /// Reverse lookup of KEITOU_ITM; returns -1 when the item belongs to no lineage.
  /// </summary>
  public static int GetIxKeiByItm(int itm)
  {
    for (int i = 0; i < KEITOU_ITM.Length; i++)
    {
      if (KEITOU_ITM[i] == itm)
      {
        return i;
      }
    }
    return -1;
  }

  /// <summary>
  /// Fills the "itmara" template with the area name and the 1-based stage number; for example, area
  /// 2, stage 4 passes AREA_NM[2] and "5". Returns null when no stage matches.
  /// </summary>
  public static string StrItmPlace(int kind)
  {
    int[] iu = Data.GetItmPlace(kind);
    if (iu != null)
    {
      int ia = iu[0];
      int iq = iu[1];
      return Data.g("itmara", Data.AREA_NM[ia], "" + (iq + 1));
    }
    return null;
  }
  /// <summary>
  /// Scans areas, and within each area its stages, in order. It returns [area, stage] for the first
  /// stage whose item, mapped through Save.IxItm, equals kind, or null if none does.
  /// </summary>
  public static int[] GetItmPlace(int kind)
  {
    int suuArea = GetSuuArea();
    for (int ix = 0; ix < suuArea; ix++)
    {
      int suuS = GetSuuStg(ix);
      for (int iy = 0; iy < suuS; iy++)
      {
        StgInf s = GetStgInf(ix, iy);
        int ix1 = Save.IxItm(s.Itm);
        if (kind == ix1)
        {
          return new int[]{ ix, iy };
        }
      }
    }
    return null;
  }
  /// <summary>
  /// Sets only the width to W_UI. Passing rect skips the GetComponent lookup, which InitTableRect
  /// uses to share one lookup.
  /// </summary>
  public static void InitTableW(Component table, RectTransform rect = null)
  {
    if (rect == null)
    {
      rect = table.GetComponent<RectTransform>();
    }
    Vector2 sizeDelta = rect.sizeDelta;
    sizeDelta.x = Data.W_UI;
    rect.sizeDelta = sizeDelta;
  }
  /// <summary>
  /// Sets only y, to a quarter of the canvas height; for example, H_UI 1280 gives 320.
  /// </summary>
  public static void InitTableY(Component table, RectTransform rect = null)
  {
    if (rect == null)
    {
      rect = table.GetComponent<RectTransform>();
    }
    Vector2 pos = rect.anchoredPosition;
    pos.y = H_UI / 4;
    rect.anchoredPosition = pos;
  }

  public static void InitTableRect(Component table)
  {
    RectTransform rect = table.GetComponent<RectTransform>();
    InitTableW(table, rect);
    InitTableY(table, rect);
  }

  private static string getLang()
  {
    return Util.getLang();
  }

  /// <summary>
  /// Reads the TextAsset "Langs/" plus the language and builds strs from lines of the form
  /// "key,value". Only the first two comma fields are kept, so a value is cut at its first comma.
  /// Lines with no comma or an empty key are skipped.
  /// </summary>
  private static void LoadLang()
  {
    string lang = getLang();
    Util.Log("Data#LoadLang " + lang);

    string path = "Langs/" + lang;
    string records = ((TextAsset)Resources.Load(path, typeof(TextAsset))).text;
    // Trimming, removing '\r' and appending one '\n' makes CRLF and LF files split the same way.
    records = records.Trim().Replace("\r", "") + "\n";
    string[] lines = records.Split('\n');
    strs = new Hashtable();
    for (int i = 0, size = lines.Length; i < size; i++)
    {
      string[] kv = lines[i].Split(',');
      if (kv.Length < 2)
      {
        continue;
      }

      string key = kv[0];
      if (key.Length < 1)
      {
        continue;
      }
      string value = kv[1];
      try
      {
        // Hashtable.Add throws on a duplicate key; the catch logs it and keeps the first value.
        strs.Add(key, value);
      }
      catch
      {
        Debug.LogError("Data#LoadLang key=" + key);
      }

    }

    REKI_NM = g("REKI_NM").Split('|');
    SICK_MSG_START = g("SICK_MSG_START").Split('|');
    SICK_MSG_END = g("SICK_MSG_END").Split('|');
    SICK_MSG_UPD = g("SICK_MSG_UPD").Split('|');
    NM_SORT = g("NM_SORT").Split('|');
    KEITOU_NAME = g("KEITOU_NAME").Split('|');
    KEITOU_RYAKU = g("KEITOU_RYAKU").Split('|');
    AREA_NM = g("AREA_NM").Split('|');
    SG_NM_BTL = g("SG_NM_BTL").Split('|');
    // Groups are separated by '_' and names within a group by '|'. For example, "a|b_c|d" gives
    // [[a, b], [c, d]], indexed as [lineage][step].
    string[] snu = g("SG_NM_USE").Split('_');
    int iSnu = snu.Length;
    SG_NM_USE = new string[iSnu][];
    for (int i = 0; i < iSnu; i++)
    {
      SG_NM_USE[i] = snu[i].Split('|');
    }
  }

  public static float[] CP_RETS = { 0f, 0.3f, 0.4f, 0.5f, 0.6f };
  public static string[] TAB_BG = {
    "",
    "mi_vaultA01_c",
    "shop07_a",
    "library02_b",
    "library02_b"
  };

  /// <summary>
  /// A missing key gives "Error:" plus the key. A literal backslash-n becomes a newline, and %1, %2
  /// … are replaced by args in order; for example, "%1 of %2" with ("x", "y") gives "x of y".
  /// </summary>
  public static string g(string key, params string[] args)
  {
    if (!strs.ContainsKey(key))
    {
      return "Error:" + key;
    }

    string ret = strs[key] as string;
    ret = ret.Replace("\\n", "\n");
    if (args != null)
    {
      int size = args.Length;
      for (int i = 0; i < size; i++)
      {
        string key1 = "%" + (i + 1);
        ret = ret.Replace(key1, args[i]);
      }

    }
    return ret;
  }


  /// <summary>
  /// Picks the range from the highest base down. Examples: 503 gives the "sgsrvall" text plus "+3".
  /// 407 gives area index 1 + 1 = 2 and step 2, so "sgsrvof" with AREA_NM[2] plus "+2". 312 gives
  /// SG_NM_USE[2][2], and 105 gives KEITOU_NAME[5]. Negative ids give "---".
  /// </summary>
  public static string SgNm(int sg)
  {
    if (sg >= SG_SURV_ALL)
    {
      int sgNmb = sg - SG_SURV_ALL;
      string s = g("sgsrvall");
      if (sgNmb > 0)
      {
        s += "+" + sgNmb;
      }
      return s;
    }
    else if (sg >= SG_FROM_SURV)
    {
      int ix = (sg - SG_FROM_SURV) / DANKAI_USE_WIN;
      int ixu = (sg - SG_FROM_SURV) % DANKAI_USE_WIN;
      // Survival areas start at AREA_NM[1], because the total entry in SgEx uses AREA_NM[0].
      string s = g("sgsrvof", AREA_NM[ix + 1]);
      if (ixu > 0)
      {
        s += "+" + ixu;
      }
      return s;
    }
    else if (sg >= SG_FROM_WIN)
    {
      int ix = (sg - SG_FROM_WIN) / DANKAI_USE_WIN;
      int ixu = (sg - SG_FROM_WIN) % DANKAI_USE_WIN;
      return g("sgkillof", SG_NM_USE[ix][ixu]);
    }
    else if (sg >= SG_FROM_USE)
    {
      int ix = (sg - SG_FROM_USE) / DANKAI_USE_WIN;
      int ixu = (sg - SG_FROM_USE) % DANKAI_USE_WIN;
      return g("sguseof", SG_NM_USE[ix][ixu]);
    }
    else if (sg == SG_COMP_ALL)
    {
      return g("sgcmpall");
    }
    else if (sg >= SG_FROM_COMP)
    {
      return g("sgcmpof", KEITOU_NAME[sg - SG_FROM_COMP]);
    }
    else if (sg == SG_BTL_ALL)
    {
      return g("sgbtlall");
    }
    else if (sg >= SG_FROM_BTL)
    {
      return SG_NM_BTL[sg] + "";
    }
    else
    {
      return "---";
    }
  }

  /// <summary>
  /// Uses the same ranges as SgNm. The lineage and area steps pass USES[step] as the threshold, so
  /// the survival total accepts only 500–504.
  /// </summary>
  public static string SgEx(int sg)
  {
    if (sg >= SG_SURV_ALL)
    {
      int sgNmb = sg - SG_SURV_ALL;
      return g("sgsrvex", AREA_NM[0], Save.StrRen(USES[sgNmb]));
    }
    else if (sg >= SG_FROM_SURV)
    {
      int ix = (sg - SG_FROM_SURV) / DANKAI_USE_WIN;
      int ixu = (sg - SG_FROM_SURV) % DANKAI_USE_WIN;
      return g("sgsrvex", AREA_NM[ix + 1], Save.StrRen(USES[ixu]));
    }
    else if (sg >= SG_FROM_WIN)
    {
      int ix = (sg - SG_FROM_WIN) / DANKAI_USE_WIN;
      int ixu = (sg - SG_FROM_WIN) % DANKAI_USE_WIN;
      return g("sgkillex", KEITOU_NAME[ix], "" + USES[ixu]);
    }
    else if (sg >= SG_FROM_USE)
    {
      int ix = (sg - SG_FROM_USE) / DANKAI_USE_WIN;
      int ixu = (sg - SG_FROM_USE) % DANKAI_USE_WIN;
      return g("sguseex", KEITOU_NAME[ix], "" + USES[ixu]);
    }
    else if (sg == SG_COMP_ALL)
    {
      return g("sgcmpallex");
    }
    else if (sg >= SG_FROM_COMP)
    {
      return g("sgcmpex", KEITOU_NAME[sg - SG_FROM_COMP]);
    }
    else if (sg == SG_BTL_ALL)
    {
      return g("sgbtlallex");
    }
    else if (sg >= SG_FROM_BTL)
    {
      // Battle ids split into an area and a 1-based level using Save.SUU_LV_STG.
      int ix = sg / Save.SUU_LV_STG;
      int ixu = sg % Save.SUU_LV_STG + 1;
      return g("sgbtlex", AREA_NM[ix], Chara.StrLv(ixu));
    }
    else
    {
      return "";
    }
  }

  /// <summary>
  /// Maps a display position to an achievement id. With 10 KEITOU_NAME and 12 AREA_NM entries: 0–47
  /// stay as they are, 48 gives 99, 49–58 give 100–109, 59 gives 120, 60–109 give 200–249, 110–159
  /// give 300–349, 160–214 give 400–454, 215–219 give 500–504, and anything beyond gives -1.
  /// </summary>
  public static int Srt2Sg(int ix)
  {
    if (ix < 48)
    {
      return ix;
    }
    else if (ix == 48)
    {
      return SG_BTL_ALL;
    }
    else if (ix <= 49 + KEITOU_NAME.Length - 1)
    {
      return SG_FROM_COMP + ix - 49;
    }
    else if (ix == 49 + KEITOU_NAME.Length)
    {
      return SG_COMP_ALL;
    }
    else
    {
      ix -= 49 + KEITOU_NAME.Length + 1;
      if (ix < KEITOU_NAME.Length * DANKAI_USE_WIN)
      {
        int ix1 = ix / DANKAI_USE_WIN;
        int ixu = ix % DANKAI_USE_WIN;
        return SG_FROM_USE + ix1 * DANKAI_USE_WIN + ixu;
      }
      else
      {
        ix -= KEITOU_NAME.Length * DANKAI_USE_WIN;
        if (ix < KEITOU_NAME.Length * DANKAI_USE_WIN)
        {
          int ix1 = ix / DANKAI_USE_WIN;
          int ixu = ix % DANKAI_USE_WIN;
          return SG_FROM_WIN + ix1 * DANKAI_USE_WIN + ixu;
        }
        else
        {
          ix -= KEITOU_NAME.Length * DANKAI_USE_WIN;
          if (ix < (AREA_NM.Length - 1) * DANKAI_USE_WIN)
          {
            int ix1 = ix / DANKAI_USE_WIN;
            int ixu = ix % DANKAI_USE_WIN;
            return SG_FROM_SURV + ix1 * DANKAI_USE_WIN + ixu;
          }
          else
          {
            ix -= (AREA_NM.Length - 1) * DANKAI_USE_WIN;
            if (ix < DANKAI_USE_WIN)
            {
              return SG_SURV_ALL + ix;
            }
            else
            {
              return -1;
            }
          }
        }
      }
    }
  }
  /// <summary>
  /// Linear search over display positions. It calls SuuSg, which itself calls Srt2Sg many times, on
  /// every call.
  /// </summary>
  public static int Sg2Srt(int sg)
  {
    int suuSg = SuuSg();
    for (int ix = 0; ix < suuSg; ix++)
    {
      if (Srt2Sg(ix) == sg)
      {
        return ix;
      }
    }
    return -1;
  }
  /// <summary>
  /// Returns the first display position from 200 upward at which Srt2Sg gives -1. With the counts
  /// traced in Srt2Sg, that is 220. The result is also written to the log.
  /// </summary>
  public static int SuuSg()
  {
    int sgFrom = SG_FROM_USE;
    for (int ix1 = sgFrom; ix1 < SUU_SG; ix1++)
    {
      if (Srt2Sg(ix1) < 0)
      {
        sgFrom = ix1;
        break;
      }
    }
    print("Data#SuuSg " + sgFrom);
    return sgFrom;
  }
}
