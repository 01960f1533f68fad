// A stand-in for Visual Studio, answering only the members that the add-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EnvDTE;
using EnvDTE80;
using Extensibility;

namespace VisualStudio
{
    public class Host : DispatchProxy
    {
        // Installed add-ins and those listed by the last Update()
        private static Dictionary<string, bool> installed;
        private static List<AddIn> listed;
        private string progID;

        private static AddIn MakeAddIn(string progID)
        {
            AddIn addIn = Create<AddIn, Host>();
            (addIn as Host).progID = progID;
            return addIn;
        }

        /// <summary>
        /// Print stands in for OutputString and AddNamedCommand2. It writes to the console and
        /// returns null. In Visual Studio, OutputString writes to an Output window pane, and
        /// AddNamedCommand2 registers the command and returns the new Command.
        /// </summary>
        private static object Print(string text)
        {
            Console.Write(text);
            return null;
        }

        protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
        {
            "get_ProgID" => progID,
            "get_Connected" => installed[progID],
            "Update" => listed = installed.Keys.Select(MakeAddIn).ToList(),
            "GetEnumerator" => listed.GetEnumerator(),
            "get_AddIns" or "get_ToolWindows" or "get_OutputWindow" or "get_OutputWindowPanes" or "Add" => Create(method.ReturnType, typeof(Host)),
            "get_Commands" => Create<Commands2, Host>(),
            "OutputString" => Print((string)args[0]),
            "AddNamedCommand2" => Print($"Command {((AddIn)args[0]).ProgID}.{args[1]} created\n"),
            _ => throw new NotSupportedException(method.Name)
        };

        public static void Main()
        {
            installed = new() { ["LoadUnload.Connect"] = true };
            Create<AddIns, Host>().Update();
            var connect = new LoadUnload.Connect();
            Array custom = null;
            connect.OnConnection(Create<DTE2, Host>(), ext_ConnectMode.ext_cm_UISetup, MakeAddIn("LoadUnload.Connect"), ref custom);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ');
                string verb = words.Length == 2 ? words[0] : "", name = words[^1];
                if (verb == "add")
                {
                    installed.TryAdd(name, false);
                }
                else if (verb is "load" or "unload" && installed.ContainsKey(name))
                {
                    installed[name] = verb == "load";
                    connect.OnAddInsUpdate(ref custom);
                }
                else if (verb is not ("load" or "unload"))
                {
                    vsCommandStatus status = 0;
                    object text = null;
                    bool handled = false;
                    connect.QueryStatus(line, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
                    if (status.HasFlag(vsCommandStatus.vsCommandStatusEnabled))
                    {
                        connect.Exec(line, vsCommandExecOption.vsCommandExecOptionDoDefault, ref text, ref text, ref handled);
                    }
                    Console.WriteLine($"{line} was {(handled ? "" : "not ")}handled");
                }
            }
        }
    }
}
