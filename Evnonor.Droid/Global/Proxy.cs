/*
 * Wraps the app's calls to its web API in awaitable static methods built on RestSharp. Each method
 * creates its own RestClient and request, adds a Basic Authorization header from the shared login
 * data where the endpoint needs it, and turns RestSharp's callback-based ExecuteAsync into a Task
 * through a TaskCompletionSource. Most authenticated methods check the AuthKey first and resolve
 * to null, false or an error result without sending anything when it is missing. Failed statuses
 * come back as those same default values rather than as exceptions. Exceptions thrown while a
 * request is built or started go through LogError, which posts them to one of two logging
 * endpoints depending on whether a user is logged in.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Content.PM;
using DalreNia.ModelEntities;
using RestSharp;
using Newtonsoft.Json;
using DalreNia;
using DalreNia.LogError;
using Evnonor.Droid.ModelEntities;
using System.Diagnostics;
using DalreNia.Enums;

namespace Evnonor.Droid.Global
{
    /// <summary>
    /// Holds no state of its own; every method reads the login data at call time, so results depend
    /// on what LoginModelAccess holds at that moment.
    /// </summary>
    public static class Proxy
    {
        #region Properties

        /// <summary>
        /// Reads LoginModelAccess.Instance.InstanceLoginData on every access rather than caching
        /// it, so a login stored later is picked up by the next call. A null AuthKey on this object
        /// is what the methods below treat as not logged in.
        /// </summary>
        static LoginEvnonorModel LoginModel { get => LoginModelAccess.Instance.InstanceLoginData; }

        #endregion

        /// <summary>
        /// Posts the token as JSON and resolves to true only when the server answers 200 with a
        /// body that is true; a missing AuthKey, any other status or an exception while starting
        /// the request gives false.
        /// </summary>
        public static async Task<bool> SaveSubscribeToken(ScribeToken scribeToken)
        {
            // Completed from RestSharp's callback or from the guard and catch branches below; the
            // final await returns whichever value one of those branches sets.
            var tcs = new TaskCompletionSource<bool>();
            // The two AuthKey checks are complementary: with no AuthKey the result is already
            // false and no request is made.
            if (LoginModel.AuthKey == null)
            {
                tcs.SetResult(false);
            }
            if (LoginModel.AuthKey != null)
            {
                try
                {
                    // The endpoint path is appended to MainApplication.PATH_API, the prefix used
                    // by every method here except Register.
                    String URL = MainApplication.PATH_API + "/Evnonor/SaveSubscribeToken";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.POST);
                    // The AuthKey is placed after "Basic " exactly as stored, with no encoding
                    // applied here.
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    request.AddJsonBody(scribeToken);
                    // ExecuteAsync returns at once; the lambda runs when the response arrives, and
                    // only then does the await below finish.
                    client.ExecuteAsync<bool>(request, response =>
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            // A 200 whose body is false still yields false.
                            if (response.Data == true)
                            {
                                tcs.SetResult(response.Data);
                            }
                            else
                            {
                                tcs.SetResult(false);
                            }

                        }
                        else
                        {
                            tcs.SetResult(false);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // This catch only covers exceptions raised while building or starting the
                    // request; anything thrown later inside the callback is not routed here. The
                    // entry carries the message and stack trace, and LogError sends it without
                    // waiting.
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy SaveSubscribeToken",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                     LogError(log);
                    tcs.SetResult(false);
                }
            }
            return await tcs.Task;
        }
        
        /// <summary>
        /// Sends the whole list in one POST and resolves to the server's result list on 200. An
        /// empty list, a missing AuthKey, a non-200 status and an exception all resolve to null, so
        /// the return value alone does not tell these cases apart.
        /// </summary>
        public static async Task<List<ResultChildUpdate>> SaveChildren(List<ChildInformation> childDataList)
        {
            var tcs = new TaskCompletionSource<List<ResultChildUpdate>>();
            if (LoginModel.AuthKey == null)
            {
                tcs.SetResult(null);
            }
            else if (childDataList.Count > 0)
            {
                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/SaveChildrenInformation";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");

                    // Builds a fresh list from items made by the ChildInformation constructor that
                    // takes an existing item; this new list, not the caller's, is what gets
                    // serialized.
                    List<ChildInformation> list = new List<ChildInformation>();

                    for (int i = 0; i < childDataList.Count; i++)
                    {
                        var chInfo = childDataList[i];
                        ChildInformation info = new ChildInformation(chInfo);
                        list.Add(info);
                    }

                    request.AddJsonBody(list);

                    client.ExecuteAsync<List<ResultChildUpdate>>(request, response =>
                    {
                        // Every other status, including 401, resolves to null.
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            tcs.SetResult(response.Data);
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy SaveChildren",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    LogError(log);
                    tcs.SetResult(null);
                }
            }
            else
            {
                // Reached for an empty list with a valid AuthKey: nothing is sent.
                tcs.SetResult(null);
            }
            return await tcs.Task;
        }

        /// <summary>
        /// Posts contact details and resolves to the server's UpdateTabResult on 200, or null for
        /// no AuthKey, another status or an exception.
        /// </summary>
        public static async Task<UpdateTabResult> SaveContactInformation(ContactDetailsInformation info)
        {
            var tcs = new TaskCompletionSource<UpdateTabResult>();
            if (LoginModel.AuthKey == null)
            {
                tcs.SetResult(null);
            }
            if (LoginModel.AuthKey != null)
            {
                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/UpdateContactDetails";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    // The caller's object is serialized as given, with no Unique or UserId
                    // override, unlike the applicant and spouse methods.
                    request.AddJsonBody(info);
                    client.ExecuteAsync<UpdateTabResult>(request, response =>
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            tcs.SetResult(response.Data);
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy SaveContactInformation",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    LogError(log);
                    tcs.SetResult(null);
                }
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Posts the applicant data for the logged-in user and resolves to the server's
        /// UpdateTabResult on 200, otherwise null.
        /// </summary>
        public static async Task<UpdateTabResult> SaveApplicantInformation(ApplicantInformation info)
        {
            var tcs = new TaskCompletionSource<UpdateTabResult>();
            if (LoginModel.AuthKey == null)
            {
                tcs.SetResult(null);
            }
            if (LoginModel.AuthKey != null)
            {
                // Overwrites the caller's Unique with the logged-in user's number, so the object
                // the caller passed in is changed too and any Unique it carried is discarded.
                info.Unique = LoginModel.UniqueNum;

                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/SaveApplicantInformation";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    // The copy is what gets sent. Its UserId comes from info.Unique, so it
                    // reflects the number assigned above; e.g. a UniqueNum of 1234 gives UserId
                    // "1234".
                    ApplicantInformation modelInsert = new ApplicantInformation(info);
                    modelInsert.UserId = info.Unique.ToString();
                    request.AddJsonBody(modelInsert);
                    client.ExecuteAsync<UpdateTabResult>(request, response =>
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            tcs.SetResult(response.Data);
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy SaveApplicantInformation",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    LogError(log);
                    tcs.SetResult(null);
                }
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Sends the registration fields as form data to PATH_REGISTER, a separate address from
        /// PATH_API, with no Authorization header, so it needs no prior login. Resolves to the
        /// deserialized RegisterResult on 200, otherwise null.
        /// </summary>
        public static async Task<RegisterResult> Register(Registration appInfo)
        {
            var tcs = new TaskCompletionSource<RegisterResult>();
            try
            {
                String URL = MainApplication.PATH_REGISTER;
                var client = new RestClient(URL);
                var request = new RestRequest(Method.POST);
                // Content-Type is declared as form-urlencoded, matching the AddParameter fields
                // below rather than a JSON body.
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

                #region Parameters

                // Form field names match the Registration property names one to one.
                request.AddParameter("utm_fname", appInfo.utm_fname);
                request.AddParameter("utm_lname", appInfo.utm_lname);
                request.AddParameter("utm_phonecountry", appInfo.utm_phonecountry);
                request.AddParameter("utm_phonenum", appInfo.utm_phonenum);
                request.AddParameter("utm_email", appInfo.utm_email);
                request.AddParameter("utm_birthcountry", appInfo.utm_birthcountry);
                request.AddParameter("utm_siteidkey", appInfo.utm_siteidkey);

                #endregion

                client.ExecuteAsync<RegisterResult>(request, response =>
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        tcs.SetResult(response.Data);
                    }
                    else
                    {
                        tcs.SetResult(null);
                    }
                });
            }
            catch (Exception ex)
            {
                LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy Register",
                    Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                    { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                LogError(log);
                tcs.SetResult(null);
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Follows the same steps as SaveApplicantInformation, including overwriting info.Unique on
        /// the caller's object, but posts to UpdateSpouseInformation; the spouse data travels in an
        /// ApplicantInformation.
        /// </summary>
        public static async Task<UpdateTabResult> SaveSpouseInformation(ApplicantInformation info)
        {
            var tcs = new TaskCompletionSource<UpdateTabResult>();
            if (LoginModel.AuthKey == null)
            {
                tcs.SetResult(null);
            }
            if (LoginModel.AuthKey != null)
            {
                info.Unique = LoginModel.UniqueNum;

                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/UpdateSpouseInformation";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    ApplicantInformation modelInsert = new ApplicantInformation(info);
                    modelInsert.UserId = info.Unique.ToString();
                    request.AddJsonBody(modelInsert);
                    client.ExecuteAsync<UpdateTabResult>(request, response =>
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            tcs.SetResult(response.Data);
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy SaveSpouseInformation",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    LogError(log);
                    tcs.SetResult(null);
                }
            }

            return await tcs.Task;
        }

        /// <summary>
        /// GETs the applicant record; no user id is sent other than through the Authorization
        /// header, and the query always carries typeOfID=0. Resolves to null when there is no
        /// AuthKey, on any non-200 status and on exceptions.
        /// </summary>
        public static async Task<ApplicantInformation> GetApplicantInformation()
        {
            var tcs = new TaskCompletionSource<ApplicantInformation>();
            if (LoginModel.AuthKey == null)
            {
                tcs.SetResult(null);
            }
            if (LoginModel.AuthKey != null)
            {
                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/GetApplicantInformation?typeOfID=0";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.GET);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    client.ExecuteAsync<ApplicantInformation>(request, response =>
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            tcs.SetResult(response.Data);
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy GetApplicantInformation",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    LogError(log);
                    tcs.SetResult(null);
                }
            }

            return await tcs.Task;
        }

        /// <summary>
        /// GETs the children list for the logged-in user. Null means no AuthKey, a non-200 status
        /// or an exception; any list, empty or not, is what the server returned.
        /// </summary>
        public static async Task<List<ChildInformation>> GetChildren()
        {
            var tcs = new TaskCompletionSource<List<ChildInformation>>();
            if (LoginModel.AuthKey == null)
            {
                tcs.SetResult(null);
            }
            if (LoginModel.AuthKey != null)
            {
                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/GetChildrenInformation";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.GET);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    client.ExecuteAsync<List<ChildInformation>>(request, response =>
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            tcs.SetResult(response.Data);
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy GetChildren",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    LogError(log);
                    tcs.SetResult(null);
                }
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Deletes one child by id, passed in the query of a POST with no body; e.g. ChildID 15
        /// posts to DeleteChildInformation?childId=15. Resolves to the server's ResultChildUpdate
        /// on 200, otherwise null.
        /// </summary>
        public static async Task<ResultChildUpdate> DeleteChildInformation(ChildInformation childInformation)
        {
            var tcs = new TaskCompletionSource<ResultChildUpdate>();
            // Because || short-circuits, a null item is caught before ChildID is read. A ChildID
            // of 0, a null item or a missing AuthKey all resolve to null without a request.
            if (LoginModel.AuthKey == null || childInformation == null || childInformation.ChildID == 0)
            {
                tcs.SetResult(null);
            }
            else
            {
                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/DeleteChildInformation?childId=" + childInformation.ChildID;
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    client.ExecuteAsync<ResultChildUpdate>(request, response =>
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            tcs.SetResult(response.Data);
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy DeleteChildInformation",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    LogError(log);
                    tcs.SetResult(null);
                }
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Checks the unique/password pair against GetValidEvnonorUser and resolves to the returned
        /// LoginEvnonorModel on 200, or null otherwise. No AuthKey is needed, and this method does
        /// not write the result into LoginModelAccess.
        /// </summary>
        public static async Task<LoginEvnonorModel> Login(string unique, string password)
        {
            // Device details for the form come from MainApplication's About. This read sits
            // outside the try, so an exception here reaches the caller instead of LogError.
            var Phone = ((MainApplication)MainApplication.Context).About;
            var tcs = new TaskCompletionSource<LoginEvnonorModel>();
            try
            {
                var client = new RestClient(MainApplication.PATH_API+"/Account/GetValidEvnonorUser");
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                request.AddHeader("Accept", "application/json");
                request.AddParameter("unique", unique);
                request.AddParameter("password", password);
                request.AddParameter("os", Phone.OS);
                request.AddParameter("build", Phone.Build);
                request.AddParameter("manufactures", Phone.Manufactures);
                client.ExecuteAsync<LoginEvnonorModel>(request, response =>
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The body is parsed with Newtonsoft from response.Content rather than
                        // taken from response.Data, so Newtonsoft's rules for names and types
                        // apply.
                        LoginEvnonorModel model = JsonConvert.DeserializeObject<LoginEvnonorModel>(response.Content);
                        tcs.SetResult(model);
                    }
                    else
                    {
                        tcs.SetResult(null);
                    }
                });
            }
            catch (Exception ex)
            {
                LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy Login",
                    Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                    { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                LogError(log);
                tcs.SetResult(null);
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Second login route, which identifies the user by first name, last name and email and
        /// posts to GetValidEvnonorUser2. Unlike the other overload it sets no Content-Type or
        /// Accept header, so the encoding of the parameters is left to RestSharp's defaults. Its
        /// log entries share the "Proxy Login" title with the other overload.
        /// </summary>
        public static async Task<LoginEvnonorModel> Login(string firstname, string lastname, string email)
        {
            var Phone = ((MainApplication)MainApplication.Context).About;
            var tcs = new TaskCompletionSource<LoginEvnonorModel>();
            try
            {
                var client = new RestClient(MainApplication.PATH_API+"/Account/GetValidEvnonorUser2");
                var request = new RestRequest(Method.POST);
                request.AddParameter("firstname", firstname);
                request.AddParameter("lastname", lastname);
                request.AddParameter("email", email);
                request.AddParameter("os", Phone.OS);
                request.AddParameter("build", Phone.Build);
                request.AddParameter("manufactures", Phone.Manufactures);
                client.ExecuteAsync<LoginEvnonorModel>(request, response =>
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        LoginEvnonorModel model = JsonConvert.DeserializeObject<LoginEvnonorModel>(response.Content);
                        tcs.SetResult(model);
                    }
                    else
                    {
                        tcs.SetResult(null);
                    }
                });
            }
            catch (Exception ex)
            {
                LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy Login",
                    Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                    { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                LogError(log);
                tcs.SetResult(null);
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Uploads a file as a base64 JSON string and resolves to a ResultUpload on each path
        /// shown: "Authentication Error" without an AuthKey, an empty message with the server's
        /// bool on 200, "Connection Error" on any other status, and the exception message when
        /// starting the request throws.
        /// </summary>
        public static async Task<ResultUpload> UploadCV(byte[] fileData, string ext, string target)
        {
            var tcs = new TaskCompletionSource<ResultUpload>();
            if (LoginModel.AuthKey == null)
            {
                tcs.SetResult(new ResultUpload("Authentication Error", false));
                // Returns early, so the rest of the method only runs with an AuthKey.
                return await tcs.Task;
            }
            try
            {
                // target and ext are concatenated without escaping, so they must already be valid
                // in a query string. The file name is always cv plus the extension; e.g. ext "pdf"
                // gives fileName=cv.pdf.
                String URL = MainApplication.PATH_API + "/Evnonor/UpdateFile?target="+target+"&fileName=cv."+ext;
                var client = new RestClient(URL);
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                request.AddHeader("Content-Type", "application/json");

                // Base64 output holds only letters, digits, '+', '/' and '=', so wrapping it in
                // double quotes forms a valid JSON string with no further escaping; bytes 01 02 03
                // become "AQID".
                string body = "\"" + Convert.ToBase64String(fileData) + "\"";

                // Sent as the raw request body under the application/json content type, so
                // RestSharp does not serialize the string again.
                request.AddParameter("application/json", body, ParameterType.RequestBody);

                client.ExecuteAsync<bool>(request, response =>
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The server's bool is passed through, so a 200 with a false body comes
                        // back as an empty message and false.
                        tcs.SetResult(new ResultUpload("", response.Data));
                    }
                    else
                    {
                        tcs.SetResult(new ResultUpload("Connection Error", false));
                    }
                });
            }
            catch (Exception ex)
            {
                LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy UploadCV",
                    Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                    { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                LogError(log);
                tcs.SetResult(new ResultUpload(ex.Message, false));
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Uploads image bytes as a base64 JSON string, with the image's metadata in the query, and
        /// resolves to the server's ResultImageUpload on 200. A missing AuthKey, another status or
        /// an exception gives null.
        /// </summary>
        public static async Task<ResultImageUpload> InsertImage(TypeOfID idType, int id, byte[] picData,
            string fileName, int[] dims, bool Iscolored)
        {
            var tcs = new TaskCompletionSource<ResultImageUpload>();
            // Reads the login data once into a local, so the AuthKey check and the header below
            // use the same object.
            LoginEvnonorModel loginModel = LoginModelAccess.Instance.InstanceLoginData;
            if (loginModel.AuthKey == null)
            {
                tcs.SetResult(null);
            }
            else
            {
                try
                {
                    // fileName is percent-escaped, idType is written by the enum's ToString (its
                    // member name for defined values) and Iscolored as True or False. dims must
                    // hold at least two entries, width then height; with fewer, indexing throws
                    // inside the try and the call logs and resolves to null. E.g. "a b.jpg", dims
                    // {640, 480}, colored, id 7 gives
                    // fileName=a%20b.jpg…&imageWidth=640&imageHeight=480&iscolored=True&id=7.
                    String URL = MainApplication.PATH_API + "/Evnonor/UpdateImage?fileName="+Uri.EscapeDataString(fileName)+"&idType="+ idType+
                                                                                "&imageWidth="+ dims[0]+"&imageHeight="+dims[1]+
                                                                                "&iscolored="+Iscolored.ToString()+"&id="+id;
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "Basic " + loginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");

                    // Built the same way as UploadCV's body, so the server receives one JSON
                    // string holding the whole image.
                    string body = "\"" + Convert.ToBase64String(picData) + "\"";

                    request.AddParameter("application/json", body, ParameterType.RequestBody);

                    client.ExecuteAsync<ResultImageUpload>(request, response =>
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            tcs.SetResult(response.Data);
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy InsertImage",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    LogError(log);
                    tcs.SetResult(null);
                }
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Asks for the current version without authentication, with a 10 second limit. Three
        /// outcomes are kept apart: the server's VersionUpdate on 200, a new VersionUpdate with
        /// TimedOut set when the limit is hit, and null for every other failure.
        /// </summary>
        public static async Task<VersionUpdate> GetLatestVersion()
        {
            var tcs = new TaskCompletionSource<VersionUpdate>();
            try
            {
                int timeMilliSeconds = 10000;
                String URL = MainApplication.PATH_API + "/Evnonor/GetVersionCode";
                // RestSharp's Timeout is in milliseconds, so 10000 is 10 seconds.
                var client = new RestClient(URL) { Timeout = timeMilliSeconds };
                var request = new RestRequest(Method.GET);
                request.AddHeader("Content-Type", "application/json");
                client.ExecuteAsync<VersionUpdate>(request, response =>
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        tcs.SetResult(response.Data);
                    }
                    else if (response.ResponseStatus == ResponseStatus.TimedOut)
                    {
                        VersionUpdate modelUpdate = new VersionUpdate();
                        modelUpdate.TimedOut = true;
                        tcs.SetResult(modelUpdate);
                    }
                    else
                    {
                        tcs.SetResult(null);
                    }
                });
            }
            catch (Exception ex)
            {
                LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy GetLatestVersion",
                    Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                    { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                LogError(log);
                tcs.SetResult(null);
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Fetches the welcome model, optionally with version data, under the same 10 second limit.
        /// It has no AuthKey guard: with a null AuthKey the header is just "Basic " and the request
        /// is still sent. Timeouts and 401 responses are reported inside model.Version through
        /// TimedOut or UnAuth, and other failures give null.
        /// </summary>
        public static async Task<WelcomeModel> GetWelcomeModel2(bool getVersion)
        {
            var tcs = new TaskCompletionSource<WelcomeModel>();
            try
            {
                int timeMilliSeconds = 10000;
                // getVersion is written by bool.ToString, giving getVersion=True or
                // getVersion=False.
                String URL = MainApplication.PATH_API + "/Evnonor/GetWelcomeModel?getVersion=" + getVersion.ToString();
                var client = new RestClient(URL) { Timeout = timeMilliSeconds };
                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                request.AddHeader("Content-Type", "application/json");
                client.ExecuteAsync<WelcomeModel>(request, response =>
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        tcs.SetResult(response.Data);
                    }
                    else if (response.ResponseStatus == ResponseStatus.TimedOut)
                    {
                        WelcomeModel model = new WelcomeModel();
                        VersionUpdate modelUpdate = new VersionUpdate();
                        modelUpdate.TimedOut = true;
                        model.Version = modelUpdate;
                        tcs.SetResult(model);
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        WelcomeModel model = new WelcomeModel();
                        VersionUpdate modelUpdate = new VersionUpdate();
                        modelUpdate.UnAuth = true;
                        model.Version = modelUpdate;
                        tcs.SetResult(model);
                    }
                    else
                    {
                        tcs.SetResult(null);
                    }
                });
            }
            catch (Exception ex)
            {
                // Logged under the "Proxy GetLatestVersion" title, the same one GetLatestVersion
                // uses.
                LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy GetLatestVersion",
                    Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                    { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                LogError(log);
                tcs.SetResult(null);
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Asks the server to send a mail to the given address, with lang fixed to EN and no
        /// authentication, and resolves to the server's int on 200. Non-200 responses and
        /// exceptions give 0, so a 0 from the server cannot be told apart from a failure.
        /// </summary>
        public static async Task<int> SendAccountEmail(string email)
        {
            var tcs = new TaskCompletionSource<int>();
            try
            {
                // Uri.EscapeDataString keeps the address intact in the query: '+' becomes %2B and
                // '@' becomes %40. A null email throws here, inside the try, and the call resolves
                // to 0.
                String URL = MainApplication.PATH_API + "/Evnonor/SendMail?email="+Uri.EscapeDataString(email)+"&lang=EN";
                var client = new RestClient(URL);
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                client.ExecuteAsync<int>(request, response =>
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        tcs.SetResult(response.Data);
                    }
                    else
                    {
                        tcs.SetResult(0);
                    }
                });
            }
            catch (Exception ex)
            {
                // Logged under the "Proxy GetWelcomeModel" title.
                LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy GetWelcomeModel",
                    Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                    { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                LogError(log);
                tcs.SetResult(0);
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Authenticated variant with no query parameter and no explicit timeout. It resolves to
        /// the server's WelcomeModel on 200, or null for no AuthKey, any other status or an
        /// exception, and sets no timeout or 401 markers the way GetWelcomeModel2 does.
        /// </summary>
        public static async Task<WelcomeModel> GetWelcomeModel()
        {
            var tcs = new TaskCompletionSource<WelcomeModel>();
            if (LoginModel.AuthKey == null)
            {
                tcs.SetResult(null);
            }
            if (LoginModel.AuthKey != null)
            {
                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/GetWelcomeModel";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.GET);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    client.ExecuteAsync<WelcomeModel>(request, response =>
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            tcs.SetResult(response.Data);
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy GetWelcomeModel",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    LogError(log);
                    tcs.SetResult(null);
                }
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Posts the payment model and resolves to true only for a 200 whose body is true. A false
        /// body and a non-200 status both resolve to false and also log a "Proxy PerformPayment
        /// Failed" entry that carries no message, status or body; a missing AuthKey gives false
        /// without logging.
        /// </summary>
        public static async Task<bool> PerformPayment(PaymentModel model)
        {
            var tcs = new TaskCompletionSource<bool>();
            if (LoginModel.AuthKey == null)
            {
                tcs.SetResult(false);
            }
            if (LoginModel.AuthKey != null)
            {
                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/PerformPayment";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    request.AddJsonBody(model);
                    client.ExecuteAsync<bool>(request, response =>
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            if (response.Data == true)
                            {
                                tcs.SetResult(response.Data);
                            }
                            else
                            {
                                tcs.SetResult(false);
                                LogError(new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy PerformPayment Failed" });
                            }
                        }
                        else
                        {
                            tcs.SetResult(false);
                            LogError(new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy PerformPayment Failed" });
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "Proxy PerformPayment",
                        Message = ex.Message, ExtendedProperties = new Dictionary<String, object>()
                        { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    LogError(log);
                    tcs.SetResult(false);
                }
            }
            return await tcs.Task;
        }

        /// <summary>
        /// Fills in device build, manufacturer and free memory, then posts the entry without
        /// waiting for the answer. With no AuthKey it goes to LogErrorAnonymous without an
        /// Authorization header; otherwise it goes to LogError with one. The empty callbacks and
        /// empty catch blocks mean a failed send is dropped silently and never calls back into
        /// LogError.
        /// </summary>
        public static void LogError(LogEntryNet entry)
        {
            // These reads sit outside the try blocks, so an exception from them propagates to
            // whoever called LogError, in most cases another method's catch block.
            entry.Build = ((MainApplication)MainApplication.Context).About.Build;
            entry.Manufactures = ((MainApplication)MainApplication.Context).About.Manufactures;
            entry.Memory = GetMemory();
            if (LoginModel.AuthKey == null)
            {
                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/LogErrorAnonymous";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Content-Type", "application/json");
                    request.AddJsonBody(entry);
                    // Severity is set to Error for every entry, whatever value the caller gave it.
                    entry.Severity = TraceEventType.Error;
                    client.ExecuteAsync<bool>(request, response =>
                    {
                    });
                }
                catch (Exception)
                {
                }
            }
            // Complements the check above, so each entry is posted to one of the two endpoints.
            if (LoginModel.AuthKey != null)
            {
                try
                {
                    String URL = MainApplication.PATH_API + "/Evnonor/LogError";
                    var client = new RestClient(URL);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    request.AddJsonBody(entry);
                    entry.Severity = TraceEventType.Error;
                    client.ExecuteAsync<bool>(request, response =>
                    {
                    });
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// returns in mb
        /// </summary>
        public static float GetMemory()
        {
            // Java's Runtime reports the VM heap in bytes: TotalMemory is the heap currently
            // reserved, FreeMemory the unused part of it, and MaxMemory the limit the heap may
            // grow to.
            var runtime = Java.Lang.Runtime.GetRuntime();
            // Dividing by 1048576 (2^20) converts bytes to MiB with integer division, so fractions
            // are dropped; e.g. 50,331,648 bytes in use gives 48.
            var used = (runtime.TotalMemory() - runtime.FreeMemory()) / 1048576L;
            var max = runtime.MaxMemory() / 1048576L;
            // This is the remaining room up to the heap limit, not FreeMemory; e.g. a 256 MiB
            // limit with 48 MiB used gives 208. The long result is converted to float on return.
            var free = (max - used);

            return free;
        }
    }
}
