using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ZzTlevel2Dump : GameTest
{
    [Fact]
    public void Dump()
    {
        var sb = new StringBuilder();
        for (int seed = 1; seed <= 3; seed++)
        {
            UnityPlayer.Reset(); Random.InitState(seed);
            GameObject root = LevelData.BuildRootLevel();
            LevelData.BuildDataScene(false);
            LevelManager lm = new GameObject("GameManager").AddComponent<LevelManager>();
            lm.InitScene(root); lm.GenerateLevel();
            Level level = lm.GetLevel();
            for (int i = 1; i <= level.endGeneratedFloor; i++)
            {
                Floor f = level.floorDictionnary[i];
                sb.AppendLine($"seed {seed} floor {i} x {f.startX}..{f.endX} limitY {f.limitY} H {f.HeightFloor} pw {f.nbrPWJump} base {f.SuperBlocksManager.ThereIsAccessBaseZone()} notReach {f.Enemies.enemiesDicoNotReachable.Count}");
                var en = f.Enemies.enemiesDicoByName.Values.ToDictionary(e => e.name.Substring(6).TrimEnd('_'), e => e.GetComponent<Enemy>());
                var loot = f.Loots.GetSetsLoot().Values.SelectMany(s => s.dicoLoot.Keys).ToHashSet();
                for (int y = f.limitY + 1; y >= -1; y--)
                {
                    sb.Append(y.ToString().PadLeft(3) + " ");
                    for (int x = f.startX - 1; x <= f.endX + 1; x++)
                    {
                        string k = x + "_" + y;
                        char c = f.Plaforms.GetTypeFromKey(k) switch { Sprite_Dico.None => '.', Sprite_Dico.Wall => '#', Sprite_Dico.Sol => '=', Sprite_Dico.OneWay => '-', Sprite_Dico.Specifics => 'S', _ => ' ' };
                        if (en.ContainsKey(k)) c = en[k].isFlyEntity ? 'F' : (c == '.' ? 'E' : '!');
                        if (loot.Contains(k)) c = c == '.' ? 'L' : (c == 'E' || c=='F' ? '%' : '?');
                        sb.Append(c);
                    }
                    sb.AppendLine();
                }
            }
        }
        System.IO.File.WriteAllText("/tmp/tl2/dump.txt", sb.ToString());
    }
}
