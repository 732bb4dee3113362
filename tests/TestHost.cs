using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Example;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Britero.Tests
{
    /// <summary>
    /// The one server stand-in and the one host of the run (the game's singletons are
    /// process-wide), and what a user does on the screens: find by name, click, type, read.
    /// </summary>
    public static class TestHost
    {
        static readonly Lazy<Host> s_host = new Lazy<Host>(() =>
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            s_server = ServerStandIn.Start(port);
            string data = Path.Combine(Path.GetTempPath(), "britero-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            // Frames run as fast as they come: game time runs ahead of real time.
            var host = new Host(s_server.BaseUrl + "app/", data) { Paced = false };
            Assert.True(host.WaitUntil(() => Has("startPage/btn_enter"), 30), "the start page did not show");
            return host;
        });

        static ServerStandIn s_server;

        public static Host Instance { get { return s_host.Value; } }

        public static ServerStandIn StandIn { get { Host h = Instance; return s_server; } }

        public static bool Has(string name) { return Host.Find(name) != null; }

        public static string TextOf(string name) { return Host.Find(name)?.GetComponent<Text>()?.text; }

        /// <summary>The number that `show` gives the object named child that reads text, among
        /// the objects that share its path.</summary>
        public static string Numbered(string child, string text)
        {
            string line = Host.Show().First(l => l.Contains("/" + child + "#") && l.EndsWith(" = " + text));
            int end = line.IndexOf(" = "), hash = line.LastIndexOf('#', end);
            return line.Substring(hash + 1, end - hash - 1);
        }

        /// <summary>Waits for name to show, up to timeout seconds of frames.</summary>
        public static void WaitFor(string name, float timeout = 30)
        {
            Assert.True(Instance.WaitUntil(() => Has(name), timeout), name + " did not show");
        }

        /// <summary>A typed command; fails on what the host answers (nothing to click, ...) and
        /// on an exception a script threw since the last command.</summary>
        public static void Do(string command)
        {
            Assert.Equal("", Instance.Execute(command));
            string errors = string.Join("\n", FrameLoop.Errors);
            FrameLoop.Errors.Clear();
            Assert.True(errors.Length == 0, errors);
        }

        /// <summary>Clicks the message box's button and waits for it to go.</summary>
        public static string CloseMessageBox()
        {
            WaitFor("messageBox/btn_confirm");
            string text = TextOf("messageBox/txt_content");
            Do("click messageBox/btn_confirm");
            Assert.True(Instance.WaitUntil(() => !Has("messageBox/btn_confirm")), "the message box stayed");
            return text;
        }

        /// <summary>Back to the splash screen, as Game does after a log-out, and on to the start page.</summary>
        public static void Restart()
        {
            Instance.Frame();
            Game.Instance.ExitToSplash();
            WaitFor("startPage/btn_enter", 30);
        }

        /// <summary>A new account, registered from the log-in screens; the start page shows it.</summary>
        public static string Register()
        {
            string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Do("click startPage/btn_login");
            WaitFor("loginPage/btn_register");
            Do("click loginPage/btn_register");
            WaitFor("registerPage/btn_confirm");
            Do("type registerPage/input_name " + name);
            Do("type registerPage/input_pwd secret");
            Do("type registerPage/input_pwd2 secret");
            Do("click registerPage/btn_confirm");
            CloseMessageBox();
            WaitFor("startPage/btn_enter");
            Assert.True(Instance.WaitUntil(() => TextOf("startPage/txt_user_name") == name), "the start page did not show " + name);
            return name;
        }

        public static string Text(string key) { return TextData.Instance[key]; }

        static string s_homeAccount;
        static string s_homePlayerId;

        /// <summary>The home screen, with the run's one player: the first call registers an
        /// account, enters the game and plays the tutorial; later calls go back to the home screen
        /// (entering the game with that account again when it is not in).</summary>
        public static void Home()
        {
            Instance.Frame();
            if (s_homeAccount == null)
            {
                Restart();
                string account = Register();
                Do("click startPage/btn_enter");
                Tutorial("p" + account.Substring(1, 5), 1, false);
                s_homeAccount = account;
                s_homePlayerId = GameData.Instance.MyPlayerData.mPlayerInfo.id;
            }
            else if (GameData.Instance.MyPlayerData.mPlayerInfo.id != s_homePlayerId)
            {
                EnterGame();
            }
            SceneManager.Instance.BackToScene("HomeScene");
            Instance.Wait(0.2f);
            Assert.True(SceneManager.Instance.GetTopScene() is HomeScene && Has("home/btn_setting"), "not on the home screen");
        }

        /// <summary>From the splash screen: logs in with the account of Home() and enters the
        /// game, up to the home screen (and the notice it pops up).</summary>
        public static void EnterGame()
        {
            Restart();
            Do("click startPage/btn_login");
            WaitFor("loginPage/btn_login");
            Do("type loginPage/input_name " + s_homeAccount);
            Do("type loginPage/input_password secret");
            Do("click loginPage/btn_login");
            CloseMessageBox();
            WaitFor("startPage/btn_enter");
            Do("click startPage/btn_enter");
            Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene is HomeScene, 30), "the game did not enter the home screen");
        }

        /// <summary>The tutorial, from its intro to the home screen: picks the fighter of cell
        /// number `cell` (0-3), names the force (after trying an empty name, when asked) and taps
        /// through the home screen's tutorial dialogs.</summary>
        public static void Tutorial(string nickName, int cell, bool tryEmptyName)
        {
            WaitFor("tutorial_choose_first_fighter/btn_confirm", 30);
            Do("click holder_fighter_cell" + (cell + 1) + "/tutorial_choose_first_fighter_cell");
            Do("click tutorial_choose_first_fighter/btn_confirm");
            WaitFor("tutorial_create_force/btn_confirm");
            if (tryEmptyName)
            {
                Do("type tutorial_create_force/input_name");
                Do("click tutorial_create_force/btn_confirm");
                Assert.Equal(Text("nickname_rule"), CloseMessageBox());
            }
            Do("type tutorial_create_force/input_name " + nickName);
            Do("click tutorial_create_force/btn_confirm");
            Assert.True(Instance.WaitUntil(() => SceneManager.Instance.CurrentScene is HomeScene, 120), "the tutorial did not reach the home screen");
            // Each tap saves the step; the next step's dialog shows once the server has answered.
            while (Instance.WaitUntil(() => Has("home/tutorial_dialog") || TutorialManager.Instance.IsFinish()) && !TutorialManager.Instance.IsFinish())
            {
                Do("click home/tutorial_dialog");
                Instance.Frame();
            }
            Assert.True(TutorialManager.Instance.IsFinish(), "the tutorial did not finish");
        }
    }
}
