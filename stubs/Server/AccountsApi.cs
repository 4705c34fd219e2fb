// The accounts area of the cloud stand-in: sign-in, registration, passwords, account deletion, the country list,
// and the content files (PDF documents). Shapes as the app's UserServices sends and reads them.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public partial class CloudServer
    {
        private void MapAccounts(WebApplication app)
        {
            // {Username, Password, BrandId} -> ResObj {consumerId, consumerMasterId, countryId, access_token, expires_in}.
            // A wrong user name or password is an ordinary reply (HTTP 200) with IsSuccess false and no ResObj.
            app.MapPost("/api/Consumer/Login", async (HttpContext context) =>
            {
                var f = await ReadFields(context);
                string name = f["Username"]?.Trim(), password = f["Password"];
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
                    return Fail("mandatoryfieldsmissing", "User name and password are required.");
                CloudUser user;
                lock (Sync)
                {
                    if (!Users.TryGetValue(name, out user) || user.Password != password || !SameBrand(user.BrandId, f["BrandId"]))
                        return Fail("invalidusernameorpassword", "Invalid user name or password.");
                }
                var token = IssueToken(user);
                return Ok("Login successful.", new
                {
                    consumerId = user.ConsumerId,
                    consumerMasterId = user.ConsumerMasterId,
                    countryId = user.CountryId,
                    access_token = token,
                    expires_in = TokenLifetimeSeconds,
                });
            });

            // {EmailId, Password, UserName, CountryId, BrandId} -> envelope only.
            app.MapPost("/api/Consumer/RegisterConsumer", async (HttpContext context) =>
            {
                var f = await ReadFields(context);
                string email = f["EmailId"]?.Trim(), password = f["Password"], name = f["UserName"]?.Trim(), brand = f["BrandId"];
                int country = f.Int("CountryId") ?? 0;
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(name) || country <= 0)
                    return Fail("mandatoryfieldsmissing", "E-mail address, user name, password and country are required.");
                lock (Sync)
                {
                    if (!Countries.Any(c => c.Id == country))
                        return Fail("InvalidInput", "Unknown country.");
                    if (Users.TryGetValue(name, out var existing))
                        return SameText(existing.EmailId, email)
                            ? Fail("usernameandemailexists", "This user name is already registered with this e-mail address.")
                            : Fail("usernameexists", "This user name is already taken. Please choose another one.");
                    if (Users.Values.Any(u => SameText(u.EmailId, email) && SameBrand(u.BrandId, brand)))
                        return Fail("maxconsumersmappedtoemail", "This e-mail address already has an account.");
                    AddUser(name, email, password, country, brand);
                }
                return Ok("Registration successful. You can now log in.");
            });

            // POST with query ?emailId=&BrandId= (no body) -> ResObj {CountryId, CountryName}:
            // 0 = the e-mail is registered for this brand; the country of its account under another brand;
            // -1 = unknown, the app asks for the country.
            app.MapMethods("/api/Consumer/CheckIfEmailIsAlreadyRegistered", new[] { "POST", "GET" }, async (HttpContext context) =>
            {
                var f = await ReadFields(context);
                string email = f["emailId"]?.Trim(), brand = f["BrandId"];
                if (string.IsNullOrEmpty(email))
                    return Fail("mandatoryfieldsmissing", "E-mail address is required.");
                lock (Sync)
                {
                    var owners = Users.Values.Where(u => SameText(u.EmailId, email)).ToList();
                    if (owners.Any(u => SameBrand(u.BrandId, brand)))
                        return Ok("This e-mail address is already registered. Please log in.", new { CountryId = 0, CountryName = "" });
                    var other = owners.FirstOrDefault();
                    return other != null
                        ? Ok("E-mail address is not registered.", new { CountryId = other.CountryId, CountryName = CountryName(other.CountryId) })
                        : Ok("E-mail address is not registered.", new { CountryId = -1, CountryName = "" });
                }
            });

            // {EmailId, Password: null, UserName, CountryId: 0, BrandId} -> envelope; the new password goes by "e-mail".
            app.MapPost("/api/Consumer/ForgotPassword", async (HttpContext context) =>
            {
                var f = await ReadFields(context);
                string email = f["EmailId"]?.Trim(), name = f["UserName"]?.Trim();
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(name))
                    return Fail("mandatoryfieldsmissing", "User name and e-mail address are required.");
                lock (Sync)
                {
                    if (!Users.TryGetValue(name, out var user) || !SameText(user.EmailId, email) || !SameBrand(user.BrandId, f["BrandId"]))
                        return Fail("invalidusernameoremail", "The user name and e-mail address do not match an account.");
                    user.Password = TemporaryPassword();
                    var text = $"Dear {user.UserName}, your new password is {user.Password}. Please change it after you log in.";
                    SentMails.Add((user.EmailId, text));
                    Log?.WriteLine($"MAIL to {user.EmailId}: {text}");
                    return Ok($"A new password has been sent to {user.EmailId}.");
                }
            });

            // Bearer; body and query {UserName, Password, BrandId} -> envelope. The user name must be the token's user.
            app.MapPost("/api/Consumer/ChangePassword", async (HttpContext context) =>
            {
                var user = Authorize(context);
                if (user == null) return Unauthorized();
                var f = await ReadFields(context);
                string name = f["UserName"]?.Trim(), password = f["Password"];
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
                    return Fail("mandatoryfieldsmissing", "User name and password are required.");
                if (!SameText(name, user.UserName))
                    return Fail("InvalidInput", "The user name is not the signed-in user.");
                lock (Sync) user.Password = password;
                return Ok("Your password has been changed.");
            });

            // Bearer; body and query {Id (consumerId), EmailId, UserName, Password, BrandId} -> envelope.
            // The account goes with its tokens when e-mail and password match the token's user.
            app.MapPost("/api/Consumer/DeleteConsumer", async (HttpContext context) =>
            {
                var user = Authorize(context);
                if (user == null) return Unauthorized();
                var f = await ReadFields(context);
                string id = f["Id"], email = f["EmailId"], name = f["UserName"], password = f["Password"];
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                    return Fail("mandatoryfieldsmissing", "E-mail address and password are required.");
                if ((!string.IsNullOrEmpty(id) && id != user.ConsumerId) || (!string.IsNullOrEmpty(name) && !SameText(name, user.UserName)))
                    return Fail("InvalidInput", "The account is not the signed-in user's.");
                if (!SameText(email, user.EmailId) || password != user.Password)
                    return Fail("invalidemailorpassword", "The e-mail address or password is incorrect.");
                lock (Sync)
                {
                    Users.Remove(user.UserName);
                    foreach (var token in Tokens.Where(t => SameText(t.Value.UserName, user.UserName)).Select(t => t.Key).ToList())
                        Tokens.Remove(token);
                }
                return Ok("Your account has been deleted.");
            });

            // No auth -> ResObj [{Id, Name}].
            app.MapGet("/api/Common/GetCountryList", () =>
            {
                lock (Sync)
                    return Ok("", Countries.Select(c => new { c.Id, c.Name }).ToList());
            });
        }

        // GET /content/<any path>.pdf -> a blank one-page PDF, whatever the document (EULA, help, manuals...).
        private void MapContent(WebApplication app)
        {
            app.MapMethods("/content/{**path}", new[] { "GET", "HEAD" }, (string path) =>
                path != null && path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                    ? Results.File(BlankPdf, "application/pdf")
                    : Results.NotFound());
        }

        private string CountryName(int id) => Countries.FirstOrDefault(c => c.Id == id).Name ?? "";

        private static string TemporaryPassword()
        {
            const string letters = "abcdefghijkmnpqrstuvwxyz", digits = "23456789";
            var chars = Enumerable.Range(0, 10).Select(i => i % 3 == 2
                ? digits[RandomNumberGenerator.GetInt32(digits.Length)]
                : letters[RandomNumberGenerator.GetInt32(letters.Length)]);
            return new string(chars.ToArray());
        }

        /// <summary>A minimal valid PDF: one blank A4 page, with the cross-reference offsets computed.</summary>
        public static readonly byte[] BlankPdf = BuildBlankPdf();

        private static byte[] BuildBlankPdf()
        {
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << >> /Contents 4 0 R >>",
                "<< /Length 0 >>\nstream\n\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new int[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                offsets[i] = pdf.Length;
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
