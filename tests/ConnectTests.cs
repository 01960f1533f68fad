/*
 * Runs the stub host's Main on scripted console input and compares the captured output. Also
 * checks that Connect leaves the status at zero and reports not handled for a name-text query and
 * a show-help Exec.
 */
using System;
using System.IO;
using EnvDTE;
using Xunit;

namespace LoadUnload.Tests
{
    public class ConnectTests
    {
        private const string Command = "LoadUnload.Connect.LoadUnload";
        /// <summary>
        /// Main prints this first, when the add-in registers its command during the UI-setup
        /// connection, so every expected output begins with it.
        /// </summary>
        private const string Created = "Command " + Command + " created\n";

        /// <summary>
        /// Single-word lines, as in the third case, go to Host's command branch.
        /// </summary>
        [Theory]
        [InlineData("add A\nload A\n", "A was added and loaded\n")]
        [InlineData("add A\nadd B\nload B\nload B\nunload B\nload A\n", "A was added\nB was added and loaded\nB was unloaded\nA was loaded\n")]
        [InlineData(Command + "\nOther\n", Command + " was handled\nOther was not handled\n")]
        public void HostRunsEachJob(string input, string expected)
        {
            var output = new StringWriter();
            // Main reads until ReadLine returns null, so the end of this reader ends its loop.
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            VisualStudio.Host.Main();
            Assert.Equal(Created + expected, output.ToString());
        }

        [Fact]
        public void OtherRequestsAreLeftAlone()
        {
            vsCommandStatus status = 0;
            object text = null;
            // This starts as true, so the assertion proves that Exec set it to false.
            bool handled = true;
            new Connect().QueryStatus(Command, vsCommandStatusTextWanted.vsCommandStatusTextWantedName, ref status, ref text);
            new Connect().Exec(Command, vsCommandExecOption.vsCommandExecOptionShowHelp, ref text, ref text, ref handled);
            Assert.Equal(0, (int)status);
            Assert.False(handled);
        }
    }
}
