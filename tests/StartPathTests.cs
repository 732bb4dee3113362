/*
 * Drives the running game along its start path: app and resource update prompts, registration,
 * login, password change, server choice and entering the tutorial. It does this by clicking and
 * typing into UI objects named by "page/object" paths and waiting for others to appear. The
 * helpers Instance, Do, WaitFor, TextOf, Text, CloseMessageBox, Register and Restart are reached
 * through the static import of TestHost. Tests that change StandIn.App or write files undo that in
 * a finally block and then call Restart, so the next test begins from a fresh start page.
 */
using System.IO;
using System.Linq;
using Example;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Britero.Tests.TestHost;

namespace Britero.Tests
{
    /// <summary>From the program's start to entering the game.</summary>
    public class StartPathTests
    {
        [Fact]
        public void AppUpdateStateIsOfferedOrForced()
        {
            Instance.Frame();
            try
            {
                // With UpdateState 1 the test expects a two-button prompt whose text is the
                // localised app_get_new_version, and expects cancelling it to lead on to the start
                // page.
                StandIn.App.UpdateState = 1;
                Restart0("message_box_two_button/txt_content", "app_get_new_version");
                Do("click message_box_two_button/btn_cancel");
                WaitFor("startPage/btn_enter");

                // With UpdateState 2 the prompt is a one-button box with app_force_update, and
                // closing it must set FrameLoop.QuitRequested instead of continuing.
                StandIn.App.UpdateState = 2;
                Restart0("messageBox/txt_content", "app_force_update");
                CloseMessageBox();
                Assert.True(FrameLoop.QuitRequested);
            }
            finally
            {
                // The quit flag and update state are reset before Restart, so that the restart
                // meets no update prompt.
                FrameLoop.QuitRequested = false;
                StandIn.App.UpdateState = 0;
                Restart();
            }
        }

        /// <summary>To the splash screen, waiting for its app-center answer's prompt.</summary>
        static void Restart0(string prompt, string key)
        {
            // Returns to the splash screen so that the app-center answer is fetched again under
            // the current UpdateState.
            Game.Instance.ExitToSplash();
            // Compares the text shown at the prompt path with the localised text for key, and
            // names the key in the failure message if the wait ends without a match.
            Assert.True(Instance.WaitUntil(() => TextOf(prompt) == Text(key)), "no update prompt " + key);
        }

        [Fact]
        public void ResourceUpdateIsDownloadedCheckedUnpackedAndLoaded()
        {
            // The "N" format gives 32 hex digits without hyphens, so each run gets its own update
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "britero-update-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "text"));
            string shipped = File.ReadAllText(Path.Combine(Resources.Folder, "text", "zhHans.json"));
            // Only the value of click_here_login changes: "click_here_login": "X" becomes
            // "Updated: X". This lets the test read from the loaded text whether the updated file
            // replaced the shipped one.
            File.WriteAllText(Path.Combine(folder, "text", "zhHans.json"), shipped.Replace("\"click_here_login\": \"", "\"click_here_login\": \"Updated: "));
            Directory.CreateDirectory(Path.Combine(folder, "data"));
            File.Copy(Path.Combine(Resources.Folder, "data", "vip_data.json"), Path.Combine(folder, "data", "vip_data.json"));
            // The updated text file is expected to be saved here, in the persistent data folder.
            string saved = Path.Combine(Application.persistentDataPath, "zhHans.json");
            try
            {
                StandIn.App.Update = new ResourceUpdateSet(folder, StandIn.BaseUrl + "app/res/");
                Instance.Frame();
                Game.Instance.ExitToSplash();
                WaitFor("resource_update_message_box/btn_confirm");
                Do("click resource_update_message_box/btn_confirm");
                WaitFor("startPage/btn_enter");
                Assert.True(File.Exists(saved));
                // The text lookup now returns the updated string, so the downloaded file was
                // loaded and not only saved.
                Assert.StartsWith("Updated: ", Text("click_here_login"));

                // The installed list holds both files: the next start finds nothing to update.
                Game.Instance.ExitToSplash();
                WaitFor("startPage/btn_enter");
                // After the first update both files count as installed, so this start goes
                // straight to the start page.
                Assert.False(Has("resource_update_message_box/btn_confirm"));
            }
            finally
            {
                StandIn.App.Update = null;
                // Both saved files are removed before Restart, so the game falls back to its
                // shipped resources.
                File.Delete(saved);
                File.Delete(Path.Combine(Application.persistentDataPath, "vip_data.json"));
                Restart();
            }
            // This check runs only if the try block passed, and confirms that the restart reloaded
            // the shipped text.
            Assert.DoesNotContain("Updated", Text("click_here_login"));
        }

        /// <summary>An update that cannot be downloaded is given up after a few tries, and the game
        /// starts with the resources it has.</summary>
        [Fact]
        public void ResourceUpdateThatCannotBeDownloadedIsGivenUp()
        {
            string folder = Path.Combine(Path.GetTempPath(), "britero-update-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "data"));
            // A copy that no other update installed, so that it is offered
            File.WriteAllText(Path.Combine(folder, "data", "vip_data.json"), File.ReadAllText(Path.Combine(Resources.Folder, "data", "vip_data.json")) + "\n");
            try
            {
                // The rc list is not there.
                StandIn.App.Update = new ResourceUpdateSet(folder, StandIn.BaseUrl + "app/gone/");
                // The list URL points at a path that has no list, so the start page must appear
                // without any update box.
                Instance.Frame();
                Game.Instance.ExitToSplash();
                WaitFor("startPage/btn_enter");

                // The list is, but its file is gone once the download is accepted.
                StandIn.App.Update = new ResourceUpdateSet(folder, StandIn.BaseUrl + "app/res/");
                Game.Instance.ExitToSplash();
                WaitFor("resource_update_message_box/btn_confirm");
                // Update is cleared between the prompt and the click, which makes the accepted
                // download fail.
                StandIn.App.Update = null;
                Do("click resource_update_message_box/btn_confirm");
                WaitFor("startPage/btn_enter");
                // Giving up leaves no copy of the file in the persistent data folder.
                Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "vip_data.json")));
            }
            finally
            {
                StandIn.App.Update = null;
                Restart();
            }
        }

        [Fact]
        public void RegisterRefusesAnEmptyNameAndSavesTheNewUser()
        {
            Restart();
            Do("click startPage/btn_login");
            WaitFor("loginPage/btn_register");
            Do("click loginPage/btn_register");
            WaitFor("registerPage/btn_confirm");
            // Only a blank follows the field path, so the name is empty, and registration must
            // refuse it with login_input_error.
            Do("type registerPage/input_name  ");
            Do("type registerPage/input_pwd secret");
            Do("type registerPage/input_pwd2 secret");
            Do("click registerPage/btn_confirm");
            // CloseMessageBox returns the text of the box it closed, which is then compared with
            // the expected message.
            Assert.Equal(Text("login_input_error"), CloseMessageBox());
            Do("click registerPage/btn_back");
            Do("click loginPage/btn_back");
            WaitFor("startPage/btn_enter");

            // Register returns the new user's name. After Restart, the start page must still show
            // that name, so the user was saved.
            string name = Register();
            Restart();
            Assert.Equal(name, TextOf("startPage/txt_user_name"));
        }

        [Fact]
        public void LogInRefusesAWrongPasswordThenLogsIn()
        {
            Restart();
            string name = Register();
            Do("click startPage/btn_login");
            WaitFor("loginPage/btn_login");
            Do("type loginPage/input_name " + name);
            Do("type loginPage/input_password wrong");
            Do("click loginPage/btn_login");
            // Any message other than login_success passes here, since the refusal text itself is
            // not checked.
            Assert.NotEqual(Text("login_success"), CloseMessageBox());
            // "secret" is the password the test expects Register to have set.
            Do("type loginPage/input_password secret");
            Do("click loginPage/btn_login");
            Assert.Equal(Text("login_success"), CloseMessageBox());
            WaitFor("startPage/btn_enter");
            Assert.Equal(name, TextOf("startPage/txt_user_name"));
        }

        [Fact]
        public void ChangedPasswordIsTheOneThatLogsIn()
        {
            Restart();
            string name = Register();
            Do("click startPage/btn_login");
            WaitFor("loginPage/btn_modify_password");
            Do("click loginPage/btn_modify_password");
            WaitFor("modifyPassword/btn_modify");
            Do("type modifyPassword/input_name " + name);
            Do("type modifyPassword/input_pwd secret");
            Do("type modifyPassword/input_new_pwd secret2");
            Do("type modifyPassword/input_pwd2 secret2");
            Do("click modifyPassword/btn_modify");
            // After the change, the test expects to come back to the start page, where the new
            // password is then tried.
            Assert.Equal(Text("modify_password_success"), CloseMessageBox());

            WaitFor("startPage/btn_enter");
            Do("click startPage/btn_login");
            WaitFor("loginPage/btn_login");
            Do("type loginPage/input_name " + name);
            Do("type loginPage/input_password secret2");
            Do("click loginPage/btn_login");
            Assert.Equal(Text("login_success"), CloseMessageBox());
        }

        [Fact]
        public void ChosenServerShowsOnTheStartPageNextTime()
        {
            Restart();
            Do("click startPage/btn_server");
            WaitFor("server_item/txt_server_name");
            // Both servers are listed; the item of "Stand-in 1" is tapped.
            Text[] names = Host.Find("server_list").GetComponentsInChildren<Text>().Where(t => t.name == "txt_server_name").ToArray();
            Assert.Equal(new[] { "Stand-in 1", "Stand-in 2" }, names.Select(t => t.text).Distinct().OrderBy(n => n));
            // The item is picked by its label and its parent Button is invoked directly, because
            // the item paths are the same for every server.
            names.First(t => t.text == "Stand-in 1").transform.parent.GetComponent<Button>().onClick.Invoke();
            WaitFor("startPage/btn_enter");
            Assert.Contains("Stand-in 1", TextOf("startPage/txt_server_name"));
            Restart();
            // The chosen server must survive a restart, not only show right after choosing.
            Assert.Contains("Stand-in 1", TextOf("startPage/txt_server_name"));
        }

        [Fact]
        public void NewAccountEntersTheTutorial()
        {
            Restart();
            Register();
            Do("click startPage/btn_enter");
            WaitFor("tutorial_animation", 30);
            // After a new account enters the tutorial, the player info is expected to have no id
            // yet.
            Assert.Null(GameData.Instance.MyPlayerData.mPlayerInfo.id);
        }
    }
}
