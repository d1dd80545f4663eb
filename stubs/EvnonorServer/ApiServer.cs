// Stand-in for the app's web API (the maker's server): the routes the app calls, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalreNia.Enums;
using DalreNia.LogError;
using DalreNia.ModelEntities;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace EvnonorServer
{
    public class ApiServer : IDisposable
    {
        readonly WebApplication mApp;

        public Store Store { get; }
        public string BaseUrl { get; }
        public string ApiUrl { get { return BaseUrl + "/api"; } }
        public string RegisterUrl { get { return BaseUrl + "/api/register"; } }

        ApiServer(WebApplication app, Store store)
        {
            mApp = app;
            Store = store;
            BaseUrl = app.Urls.First().TrimEnd('/');
        }

        /// <summary>Starts the server on 127.0.0.1 (port 0: a free one); mails are also written to mailLog when given.</summary>
        public static ApiServer Start(int port, int latestVersionCode, int mustUpdateVersionCode, TextWriter mailLog = null)
        {
            var store = new Store
            {
                LatestVersionCode = latestVersionCode, MustUpdateVersionCode = mustUpdateVersionCode, MailLog = mailLog
            };
            var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore().UseUrls("http://127.0.0.1:" + port);
            builder.Services.AddRoutingCore();
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            MapRoutes(app, store);
            app.StartAsync().GetAwaiter().GetResult();
            return new ApiServer(app, store);
        }

        static void MapRoutes(WebApplication app, Store store)
        {
            IResult Locked(Func<object> work)
            {
                lock (store)
                {
                    var result = work();
                    return result as IResult ?? (result == null ? Results.NotFound() : Results.Ok(result));
                }
            }
            IResult Authed(HttpRequest request, Func<Account, object> work)
            {
                return Locked(() =>
                {
                    var account = store.FindByKey(request.Headers.Authorization);
                    return account == null ? Results.Unauthorized() : work(account);
                });
            }
            VersionUpdate Version()
            {
                return new VersionUpdate { VersionCode = store.LatestVersionCode, MustUpdate = store.MustUpdateVersionCode };
            }
            IResult Login(Account account)
            {
                return account == null ? Results.Unauthorized() : Results.Ok(account.Login());
            }

            app.MapPost("/api/register", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                return Locked(() => store.Register(form.ToDictionary(f => f.Key, f => f.Value.ToString())));
            });
            app.MapPost("/api/Account/GetValidEvnonorUser", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                return Locked(() => Login(store.Accounts.FirstOrDefault(a => a.Unique.ToString() == form["unique"].ToString().Trim()
                                                                             && a.Password == form["password"])));
            });
            app.MapPost("/api/Account/GetValidEvnonorUser2", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                return Locked(() => Login(store.Accounts.FirstOrDefault(a =>
                    string.Equals(a.Email, form["email"].ToString().Trim(), StringComparison.OrdinalIgnoreCase)
                    && string.Equals(a.Applicant.FirstName, form["firstname"].ToString().Trim(), StringComparison.OrdinalIgnoreCase)
                    && string.Equals(a.Applicant.LastName, form["lastname"].ToString().Trim(), StringComparison.OrdinalIgnoreCase))));
            });
            app.MapPost("/api/Evnonor/SendMail", (string email) => Locked(() => store.SendMail(email)));
            app.MapGet("/api/Evnonor/GetVersionCode", () => Locked(Version));
            app.MapPost("/api/Evnonor/LogErrorAnonymous", (LogEntryNet entry) => Locked(() =>
            {
                store.ErrorLogs.Add(new LoggedError { Entry = entry });
                return true;
            }));

            app.MapGet("/api/Evnonor/GetWelcomeModel", (HttpRequest r, bool? getVersion) => Authed(r, a => new WelcomeModel
            {
                MessageType = a.MessageType, FormStatus = a.Status,
                Version = getVersion == true ? Version() : null
            }));
            app.MapGet("/api/Evnonor/GetApplicantInformation", (HttpRequest r, int? typeOfID, bool? attachCV, int? thumbnailLargestSide) =>
                Authed(r, a => store.GetApplicant(a, typeOfID == (int)TypeOfID.SpouseUnique, attachCV == true,
                                                  thumbnailLargestSide ?? 0)));
            app.MapGet("/api/Evnonor/GetSpouseApplicantInformation", (HttpRequest r, bool? attachCV, int? thumbnailLargestSide) =>
                Authed(r, a => store.GetApplicant(a, true, attachCV == true, thumbnailLargestSide ?? 0)));
            app.MapPost("/api/Evnonor/SaveApplicantInformation", (HttpRequest r, ApplicantInformation info) =>
                Authed(r, a => store.SaveApplicant(a, info, false)));
            app.MapPost("/api/Evnonor/UpdateSpouseInformation", (HttpRequest r, ApplicantInformation info) =>
                Authed(r, a => store.SaveApplicant(a, info, true)));
            app.MapGet("/api/Evnonor/GetChildrenInformation", (HttpRequest r, int? thumbnailLargestSide) =>
                Authed(r, a => store.GetChildren(a, thumbnailLargestSide ?? 0)));
            app.MapPost("/api/Evnonor/SaveChildrenInformation", (HttpRequest r, List<ChildInformation> children) =>
                Authed(r, a => store.SaveChildren(a, children)));
            app.MapPost("/api/Evnonor/DeleteChildInformation", (HttpRequest r, int childId) => Authed(r, a => store.DeleteChild(a, childId)));
            app.MapGet("/api/Evnonor/GetContactDetailsInformation", (HttpRequest r) => Authed(r, a => a.Contact));
            app.MapPost("/api/Evnonor/UpdateContactDetails", (HttpRequest r, ContactDetailsInformation info) =>
                Authed(r, a => store.SaveContact(a, info)));
            app.MapPost("/api/Evnonor/UpdateImage", (HttpRequest r, string idType, int id, [FromBody] string data) =>
                Authed(r, a => Enum.TryParse(idType, out TypeOfID type) ? store.SaveImage(a, type, id, data) : null));
            app.MapPost("/api/Evnonor/UpdateFile", (HttpRequest r, string target, string fileName, [FromBody] string data) =>
                Authed(r, a => store.SaveFile(a, target, fileName, data)));
            app.MapPost("/api/Evnonor/SaveSubscribeToken", (HttpRequest r, ScribeToken token) => Authed(r, a =>
            {
                a.PushToken = token.Token;
                store.MailLog?.WriteLine("push token of " + a.Unique + ": " + token.Token);
                return true;
            }));
            app.MapPost("/api/Evnonor/LogError", (HttpRequest r, LogEntryNet entry) => Authed(r, a =>
            {
                store.ErrorLogs.Add(new LoggedError { Unique = a.Unique, Entry = entry });
                return true;
            }));
            app.MapPost("/api/Evnonor/PerformPayment", (HttpRequest r, PaymentModel model) =>
                Authed(r, a => store.PerformPayment(a)));
        }

        /// <summary>Blocks until the process is asked to stop (Ctrl+C, SIGTERM).</summary>
        public void WaitForShutdown()
        {
            mApp.WaitForShutdown();
        }

        public void Stop()
        {
            mApp.StopAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            Stop();
            mApp.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
