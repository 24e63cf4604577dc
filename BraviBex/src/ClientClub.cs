/*
 * Works out who is signed in on this club computer by asking several club-management sources in a
 * fixed order and keeping the first non-empty answer. GetCurrentUser checks a running LanGame
 * service through its local API, then an RS_VIPSESSION environment variable, then a -user
 * command-line argument, then a SmartShell registry value, and finally a member_account entry in
 * an ICafe GameSave.log. Each source sits in its own try block behind an empty-result check, so a
 * source that fails is logged and the next one is tried. The final answer, even an empty one, is
 * also written to the log.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Security.Authentication;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UtilityUC;
using MyLog;
using INIFile.Files;
using BraviBex.Model;
using BraviBex.API;

namespace BraviBex
{
    public class ClientClub
    {
        /// <summary>
        /// Returns the user id, or an empty string when no source yields one, never null. With
        /// getSessionLangame set, a LanGame answer takes the form guest:session instead of
        /// prefix-guest; the flag has no effect on the other sources.
        /// </summary>
        public async Task<string> GetCurrentUser(bool getSessionLangame = false)
        {
            string _result = "";
            try{

                //get user LanGameLan
                try{
                    if(string.IsNullOrEmpty(_result)) {

                        // The LanGame API is only queried when a process named LanGameService is
                        // found, so machines without that process go straight to the next source.
                        if( await ProcManager.ProcesSerch(
                                new List<string>(){
                                    "LanGameService"
                                }
                            )
                        ){
                            LanGameAPILan _langameapilan = new LanGameAPILan();
                            LocalStatus _localStatus = await _langameapilan.ShowConfig();
                            // A guest_id of 0 or less means no guest is logged in, so _result
                            // stays empty and the later sources run.
                            if (_localStatus != null && _localStatus.guest_id > 0){
                                if(getSessionLangame){
                                    // Example: guest_id 42 and currentSessionID 7 give "42:7".
                                    _result = _localStatus.guest_id.ToString() + ":" +  _localStatus.currentSessionID.ToString();
                                }
                                else{
                                    // Only the part of Domain before the first dot is kept as a
                                    // prefix: Domain "abc.def" with guest_id 42 gives "abc-42".
                                    var _resultVip = _localStatus.Domain.Split('.');
                                    _result = _resultVip[0] + "-" +  _localStatus.guest_id.ToString();
                                }
                            }
                        }

                    }
                }
                catch(Exception e){
                    await AddLog.InsertAsync("GetUserLanGame:" + e.Message, "GetCurrentUser");
                }


                //get user RunPadPro
                try{
                    if(string.IsNullOrEmpty(_result)) {
                        List<string> _vars = new List<string>();
                        _vars.Add("RS_VIPSESSION");
                        foreach (var _var in _vars)
                        {
                            // The user-level variable takes priority over the machine-level one.
                            // Either lookup returns null when the variable is not set, and the
                            // later empty checks treat that like an empty string.
                            _result = Environment.GetEnvironmentVariable(_var, EnvironmentVariableTarget.User);
                            if(string.IsNullOrEmpty(_result)){
                                _result = Environment.GetEnvironmentVariable(_var, EnvironmentVariableTarget.Machine);
                            }
                            if(!string.IsNullOrEmpty(_result)){
                                break;
                            }
                        }
                    }
                }
                catch(Exception e){
                    await AddLog.InsertAsync("GetUserRunPadPro:" + e.Message, "GetCurrentUser");
                }

                //get user Gizmo
                try{
                    if(string.IsNullOrEmpty(_result)) {
                        string[] _args = System.Environment.GetCommandLineArgs();
                        if (_args.Length > 1)
                        {
                            // The scan does not stop at a match, so when there are several -user
                            // flags the last one wins.
                            for(int i=1; i<_args.Length; i++) {
                                if(_args[i] == "-user") {
                                    try{
                                        // When -user is the last argument, i+1 is past the end of
                                        // the array. The exception is swallowed here and _result
                                        // stays empty.
                                        _result = _args[i+1];
                                    }
                                    catch{}
                                }
                            }
                        }
                    }
                }
                catch(Exception e){
                    await AddLog.InsertAsync("GetUserGizmo:" + e.Message, "GetCurrentUser");
                }

                //get user SmartShell
                try{
                    if(string.IsNullOrEmpty(_result)){
                        // Read from the LocalMachine hive under SOFTWARE\SmartShell\Data, so a
                        // value stored per user is not seen.
                        _result = await RegManager.Reg_Read64_Task(
                            Microsoft.Win32.RegistryHive.LocalMachine,
                            @"SOFTWARE\SmartShell\Data",
                            "current_user",
                            ""
                        );
                    }
                }
                catch(Exception e){
                    await AddLog.InsertAsync("GetUserSmartShell:" + e.Message, "GetCurrentUser");
                }

                // get user ICafe
                try{
                    if(string.IsNullOrEmpty(_result)){

                        string _path_icafe = new RentalGamesIni("").PathIcafe;
                        // When the ini file gives no ICafe path, the folder is derived from the
                        // Overwolf uninstall entry by removing two trailing segments from its
                        // InstallLocation. Example: C:\A\B\Overwolf becomes C:\A\B after the
                        // Substring and C:\A after GetDirectoryName.
                        if(string.IsNullOrEmpty(_path_icafe)){
                            // HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Overwolf
                            string _regInstallLocation = await RegManager.Reg_Read64_Task(
                                Microsoft.Win32.RegistryHive.LocalMachine,
                                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Overwolf",
                                "InstallLocation",
                                @"C:\Program Files (x86)\WcoApp\Overwolf"
                            );
                            var _installLocationIndex = _regInstallLocation.LastIndexOf("\\");
                            // A location with no backslash, or with one only at index 0, leaves
                            // _path_icafe empty, and the ICafe source is skipped.
                            if(_installLocationIndex > 0){
                                _regInstallLocation = _regInstallLocation.Substring(0,  _installLocationIndex);
                                _path_icafe = Path.GetDirectoryName(_regInstallLocation);
                            }
                        }

                        int _start_index_memacc = 0;
                        if(!string.IsNullOrEmpty(_path_icafe)){
                            string file_memacc = Path.Combine(_path_icafe, "GameSave.log");
                            string _res = "";

                            // Searches GameSave.log in the ICafe folder for a line containing
                            // member_account=, starting from index 0.
                            LogResult _logRes = await LogRead.ReadLineAll(file_memacc, "member_account=", _start_index_memacc);
                            if(_logRes.Result){
                                // The matching line is cut at double quotes, and each piece that
                                // contains the key is split on '='. Example: the piece
                                // member_account=abc gives ["member_account", "abc"] and the user
                                // abc. A value that itself contains '=' splits into more than two
                                // parts and is skipped.
                                var _memb_acc_table = _logRes.Message.Split('"');
                                for(int i=0; i<_memb_acc_table.Length; i++){
                                    var _memb_acc_line = _memb_acc_table[i];
                                    if(_memb_acc_line.IndexOf("member_account=") != -1){
                                        var _memb_acc_line_table = _memb_acc_line.Split('=');
                                        if(_memb_acc_line_table.Length == 2 && _memb_acc_line_table[0] == "member_account"){
                                            _res = _memb_acc_line_table[1];
                                            break;
                                        }
                                    }
                                }
                                _start_index_memacc = _logRes.Index;
                            }
                            // Assigned even when nothing matched, so a log without the key leaves
                            // _result empty.
                            _result = _res;
                        }

                    }
                }
                catch(Exception e){
                    await AddLog.InsertAsync("GetUserICafe:" + e.Message, "GetCurrentUser");
                }
            }
            catch(Exception e){
                await AddLog.InsertAsync("GetCurrentUserCommandLine:" + e.Message, "GetCurrentUser");
            }
            // The environment-variable and registry sources can leave null here, so it is turned
            // into an empty string before returning.
            if(_result == null){
                _result = "";
            }
            // The result is logged on every call, including an empty one.
            await AddLog.InsertAsync(_result, "GetCurrentUser");
            return _result;
        }

    }
}
