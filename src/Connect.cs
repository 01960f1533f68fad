/*
 * Visual Studio add-in that snapshots whether each installed add-in is connected and then writes a
 * line to its own Output window pane whenever an add-in is loaded, unloaded or newly added.
 * OnConnection must run first, since it builds the snapshot and the pane that OnAddInsUpdate
 * relies on. It also registers a LoadUnload command that QueryStatus enables and Exec claims
 * without doing any work.
 */
using Extensibility;
using System;
using EnvDTE;
using EnvDTE80;
using System.Collections.Generic;

namespace LoadUnload
{

    /// <summary>The object for implementing an Add-in.</summary>
    /// <seealso class='IDTExtensibility2' />
	public partial class Connect : IDTExtensibility2, IDTCommandTarget
	{
        private DTE2 applicationObject;
        private AddIn addInInstance;
        private AddIns addInsCollection;
        /// <summary>
        /// Keyed by add-in ProgID, holding each add-in's Connected state as last seen; indexer
        /// assignment overwrites, so a ProgID appears once.
        /// </summary>
        private SortedList<string, bool> addInsList;
        private OutputWindowPane output;

        public Connect()
        {
        }

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            applicationObject = (DTE2)application;
            addInInstance = (AddIn)addInInst;
            addInsCollection = applicationObject.AddIns;

            addInsList = new SortedList<string, bool>();
            foreach(AddIn addIn in addInsCollection)
            {
                addInsList[addIn.ProgID] = addIn.Connected;
            }
            // Created on each connection, before the update handler can write to it.
            output = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("LoadUnload");

            // The command is registered only during the UI setup pass.
            if (connectMode == ext_ConnectMode.ext_cm_UISetup)
            {
                object[] contextGUIDs = new object[0];
                ((Commands2)applicationObject.Commands).AddNamedCommand2(addInInstance, "LoadUnload", "LoadUnload", "LoadUnload", true, 59, ref contextGUIDs);
            }
        }

        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
        }

        public void OnAddInsUpdate(ref Array custom)
        {
            // Refreshes the collection so newly installed add-ins appear before comparing with the
            // snapshot.
            addInsCollection.Update();
            foreach(AddIn addIn in addInsCollection)
            {
                string details = addIn.ProgID + " was ";

                // Compare current state with saved state
                if (addInsList.ContainsKey(addIn.ProgID))
                {
                    // Example: saved false, now true writes "X was loaded"; an unchanged state
                    // writes nothing.
                    if (addIn.Connected != addInsList[addIn.ProgID])
                    {
                        details += (addIn.Connected) ? "loaded" : "unloaded";
                        output.OutputString(details + "\n");
                    }
                }
                else
                {
                    // New add-in added
                    details = details + "added" + ((addIn.Connected) ? " and loaded" : "");
                    output.OutputString(details + "\n");
                }

                // Store current state
                addInsList[addIn.ProgID] = addIn.Connected;
            }
        }

        public void OnStartupComplete(ref Array custom) { }

        public void OnBeginShutdown(ref Array custom) { }

        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            // Status is set only when no text is requested; otherwise it is left as passed in.
            if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
            {
                // The host prefixes the command name with the add-in's ProgID.
                if (commandName == "LoadUnload.Connect.LoadUnload")
                {
                    status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
                }
            }
        }

        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            handled = false;
            if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
            {
                if (commandName == "LoadUnload.Connect.LoadUnload")
                {
                    // The command is marked handled but performs no action.
                    handled = true;
                    return;
                }
            }
        }
    }
}
