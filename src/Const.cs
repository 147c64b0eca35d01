/*
 * Shared string constants in a singleton: a mode id and the list of ad placement names.
 */
using System.Collections.Generic;

/// <summary>
/// 存放常量的脚本
/// </summary>
public class Const : Singleton<Const>
{  
    public string modeId = "YOUR_MODE_ID";
    /// <summary>
    /// The names are plain strings and their order is kept as listed.
    /// </summary>
    public List<string> AdList = new List<string> { "unlock_cannon", "get_key", "open_lihe", "game_qidao", "get_coin","cannon_ten","coin_triple","banner","game_win","game_review","game_fuhuo","game_skip","coin_five"};
    protected override void Init()
    {
    }

    protected override void UnInit()
    {
    }
}
