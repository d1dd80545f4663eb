/*
 * Keeps one process-wide login model inside a lazily created singleton and moves it between
 * memory, the server and private shared preferences. The two Login overloads and RefreshLoginModel
 * replace the held model with results from the server. RetrieveLoginModelFromPreferences restores
 * it from JSON stored under the "login" key, SaveLoginModel writes it back, and ClearLoginModel
 * drops it. Creating the singleton and the model both lock on the same static object.
 */
using Android.App;
using Android.Content;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Text;
using System.Threading.Tasks;
using DalreNia.ModelEntities;

namespace Evnonor.Droid.ModelEntities
{
    /// <summary>
    /// A login model access singleton.
    /// </summary>
    public class LoginModelAccess
    {
        #region Public Members

        //The instance data of the login with out password model
        private LoginEvnonorModel mInstanceLoginData;
        /// <summary>
        /// The getter never returns null because it creates an empty model on demand. After
        /// ClearLoginModel, the next read therefore gets a fresh empty model, while code that reads
        /// mInstanceLoginData directly still sees null.
        /// </summary>
        public LoginEvnonorModel InstanceLoginData
        {
            get
            {

                if (mInstanceLoginData == null)
                {
                    lock (mLockObj)
                    {
                        if (mInstanceLoginData == null)
                            mInstanceLoginData = new LoginEvnonorModel();
                    }
                }
                return mInstanceLoginData;
            }
            // The private setter skips lazy creation, so restore and clear can store any value,
            // including null.
            private set
            {
                mInstanceLoginData = value;
            }
        }

        /// <summary>
        /// Restores the login model from the shared preferences.
        /// </summary>
        public static bool RetrieveLoginModelFromPreferences()
        {
            var prefs = Application.Context.GetSharedPreferences("EvnonorOrgData", FileCreationMode.Private);
            // The null default marks "nothing saved", and that is the only case in which the
            // method returns false.
            var json = prefs.GetString("login", null);
            if (json != null)
            {
                var loginModel = JsonConvert.DeserializeObject<LoginEvnonorModel>(json);
                // Going through Instance creates the singleton if it does not exist yet, before
                // the deserialized model is assigned.
                LoginModelAccess.Instance.InstanceLoginData = loginModel;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Serializes the held model under the same preferences file and key that the restore
        /// reads. A null model leaves any earlier saved value unchanged.
        /// </summary>
        public static void SaveLoginModel()
        {
            var loginModel = LoginModelAccess.mLoginModelAccess.mInstanceLoginData;
            if (loginModel == null)
                return;
            var prefs = Application.Context.GetSharedPreferences("EvnonorOrgData", FileCreationMode.Private);
            var prefEditor = prefs.Edit();
            string json = JsonConvert.SerializeObject(loginModel);
            prefEditor.PutString("login", json);
            prefEditor.Commit();
        }

        /// <summary>
        /// Forgets the login model (log out).
        /// </summary>
        public static void ClearLoginModel()
        {
            Instance.InstanceLoginData = null;
        }

        /// <summary>
        /// gives the online instance of the login with out password model.
        /// </summary>
        public static void RefreshLoginModel()
        {
            // Re-validation needs the stored unique number and password, so with no model there is
            // nothing to send.
            if (LoginModelAccess.mLoginModelAccess.mInstanceLoginData == null)
                return;
            // The try covers only building and starting the request. The callback runs later,
            // outside this block.
            try
            {
                var client = new RestClient(MainApplication.PATH_API + "/Account/GetValidEvnonorUser");
                var request = new RestRequest(Method.POST);
                request.AddParameter("unique", LoginModelAccess.mLoginModelAccess.mInstanceLoginData.UniqueNum);
                request.AddParameter("password", LoginModelAccess.mLoginModelAccess.mInstanceLoginData.Password);
                // The method returns before the response arrives. Only an HTTP 200 replaces the
                // model, so any other status keeps the old one, and the refreshed model is not
                // saved to preferences.
                var asyncHandle = client.ExecuteAsync<LoginEvnonorModel>(request, (response) =>
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        LoginModelAccess.mLoginModelAccess.mInstanceLoginData = response.Data;
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Login the specified Unique and Password.
        /// </summary>
        /// <param name="unique">Unique.</param>
        /// <param name="password">Password.</param>
        public static async Task<LoginEvnonorModel> Login(string unique, string password)
        {
            // Stores whatever the proxy returns in place of the previous model and hands back that
            // same object. Nothing is written to preferences.
            LoginModelAccess.mLoginModelAccess.mInstanceLoginData = await Evnonor.Droid.Global.Proxy.Login(unique, password);
            return LoginModelAccess.mLoginModelAccess.mInstanceLoginData;
        }

        /// <summary>
        /// Works like the other overload but sends first name, last name and email instead of
        /// credentials.
        /// </summary>
        public static async Task<LoginEvnonorModel> Login(string firstname, string lastname, string email)
        {
            LoginModelAccess.mLoginModelAccess.mInstanceLoginData = await Evnonor.Droid.Global.Proxy.Login(firstname, lastname, email);
            return LoginModelAccess.mLoginModelAccess.mInstanceLoginData;
        }

        /// <summary>
        /// Gets the login model access instance.
        /// </summary>
        /// <value>The login model access instance.</value>
        public static LoginModelAccess Instance
        {
            // The check outside the lock avoids locking once the instance exists. The second check
            // inside the lock stops two racing threads from each creating an instance.
            get
            {
                if (mLoginModelAccess == null)
                {
                    lock (mLockObj)
                    {
                        if (mLoginModelAccess == null)
                            mLoginModelAccess = new LoginModelAccess();
                    }
                }
                return mLoginModelAccess;
            }
        }
        #endregion

        #region Priavte Members

        //Single instance
        private static LoginModelAccess mLoginModelAccess = null;

        // lock object
        private static readonly object mLockObj = new object();
        /// <summary>
        /// Prevents a default instance of the <see cref="LoginModelAccess"/> class from being created.
        /// </summary>
        private LoginModelAccess()
        {
        }
        #endregion
    }
}
