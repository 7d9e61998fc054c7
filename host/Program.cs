// The start: the engine's part and no more. It points the stand-ins at the Resources, data and
// server folders, boots the game as its first scene would (the data tables through GameDatas, the
// persistent MonsuAnalytics, GameController and GameState, the player's profile through the game's
// own loading code), steps the frame loop and prints what the game holds.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using ServerStandIn;
using UnityEngine;

static class Program
{
    const string Usage = "usage: host [--data DIR] [--server DIR] [--resources DIR]";

    static int Main(string[] args)
    {
        string data = null, server = null, resources = null;
        for (int i = 0; i < args.Length; i += 2)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (value == null ? null : args[i])
            {
                case "--data": data = value; break;
                case "--server": server = value; break;
                case "--resources": resources = value; break;
                default: Console.Error.WriteLine(Usage); return 2;
            }
        }

        // A new empty data folder is a new player's.
        Application.persistentDataPath = data ?? Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
        if (resources != null)
        {
            Resources.RootFolder = resources;
        }
        GameServer.ResponseFolder = server;
        Console.WriteLine("data folder: " + Application.persistentDataPath);
        Console.WriteLine("server folder: " + (server ?? "none"));

        // The tables, built from Resources on first touch, with setting.json applied on top; then the
        // version of the settings they were built with.
        foreach (PropertyInfo table in typeof(GameDatas).GetProperties(BindingFlags.Public | BindingFlags.Static))
        {
            Console.WriteLine("table " + table.Name + ": " + Describe(table.GetValue(null)));
        }
        Console.WriteLine("settings version: " + ConfigSetting.CurrentVersion);

        // The first scene's persistent analytics object (its Awake initialises it), made before the
        // profile loads.
        new GameObject("MonsuAnalytics").AddComponent(typeof(GameController).Assembly.GetType("MonsuAnalytics"));

        // The persistent hub and the profile: a new player's, then the server's answer if there is one.
        GameController controller = GameController.Instance;
        GameState state = Singleton<GameState>.Instance;
        if (server != null)
        {
            bool answered = false;
            controller.ServerHandler.DoRequest(new GenericRequest(ProfilePath), json =>
            {
                answered = true;
                Console.WriteLine("profile from the server: " + (NetworkRequestHandler.CheckResponseThenLoadGameState(json) ? "loaded" : "not loaded"));
            });
            while (!answered)
            {
                EngineLoop.Step();
            }
        }
        EngineLoop.Step();
        PrintProfile(state);
        return 0;
    }

    /// <summary>The request that answers with the player's whole profile.</summary>
    const string ProfilePath = "user/profile";

    static void PrintProfile(GameState state)
    {
        Console.WriteLine("player id: " + GameController.Instance.UserID);
        Console.WriteLine("wallet: " + string.Join(", ", Enum.GetValues<Wallet.Currency>().Select(c => c + " " + state.Wallet.GetBalanceForCurrency(c))));
        Console.WriteLine("hearts: " + state.GameTickets.GetCurrentAmountInStorage() + " (regenerating up to " + GameDatas.configs.maxHeartsGenerated + ")");
        Console.WriteLine("cards: " + string.Join(", ", state.cardManage.GetAllCard().Select(c => c.cardId + " lv" + c.cardLv + " frags " + c.frags)));
        Console.WriteLine("selected cards: " + string.Join(", ", state.CurrentCards) + "; boss cards: " + string.Join(", ", state.CurrentBossCards));
        Console.WriteLine("bosses: " + string.Join(", ", state.bossManage.GetAllBoss().Select(b => b.bossId + " lv" + b.bossLv + " frags " + b.frags)) + "; equipped " + state.bossManage.equipBossId);
        Console.WriteLine("characters: " + string.Join(", ", CharacterDefinitions.CharacterDefinitionsList
            .Where(d => state.OwnedCharacters.GetCharacterLevel(d.id) > 0)
            .Select(d => d.id + " lv" + state.OwnedCharacters.GetCharacterLevel(d.id) + " grade " + state.OwnedCharacters.GetCharacterGrade(d.id)))
            + "; selected " + state.CurrentCharacter);
        Console.WriteLine("main tasks: " + string.Join(", ", GameDatas.tasks.GetAllMainTasks().Select(t => t.taskId)) + "; unclaimed " + string.Join(", ", state.UnclaimMainTaskIds));
        Console.WriteLine("achievements: " + string.Join(", ", AchievementManager.Instance.GetAchievements().Select(a => a.Id + " " + a.CurrentCount + (a.IsAchievementCompleted ? " done" : ""))));
    }

    /// <summary>What a table holds: the size of each of its collections.</summary>
    static string Describe(object table)
    {
        if (table == null)
        {
            return "not loaded";
        }
        var sizes = table.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Select(f => new { Name = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name, Value = f.GetValue(table) })
            .Where(f => f.Value is ICollection || f.Value is IEnumerable && !(f.Value is string))
            .Select(f => f.Name + " " + (f.Value is ICollection c ? c.Count : ((IEnumerable)f.Value).Cast<object>().Count()));
        return string.Join(", ", sizes);
    }
}
