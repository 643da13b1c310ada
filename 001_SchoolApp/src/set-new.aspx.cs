/*
 * Sets a new password for the user named in the query string, but only when the query string's
 * token matches the unexpired token stored by forgot-password.aspx. Page_Load sends visitors
 * without a user parameter back to the request page. The click handler checks strength, hashes the
 * password to SHA-256 hex, and runs one conditional UPDATE. Its affected-row count decides the
 * message. The same UPDATE also resets Attempts and Locked.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using System.Text;
using System.Security.Cryptography;

namespace SchoolApp
{
    public partial class set_new : System.Web.UI.Page
    {
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Redirect ends the response, so a request with an empty or missing user never reaches
            // the click handler.
            if (string.IsNullOrEmpty(Request.QueryString["user"]))
            {
                Response.Redirect("forgot-password.aspx");
            }
        }

        protected void SetPassword_Click(object sender, EventArgs e)
        {
            string username = Request.QueryString["user"];
            // Leading and trailing spaces are dropped before both the strength check and the hash,
            // so they never become part of the stored password.
            string newPassword = txtNewPassword.Text.Trim();

            if (IsPasswordStrong(newPassword))
            {
                string passwordHash = ComputeSha256Hash(newPassword);

                using (MySqlConnection conn = new MySqlConnection(connString))
                {
                    conn.Open();
                    // Only with the unexpired token forgot-password.aspx mailed to the user, which it then clears (single use)
                    string updateQuery = "UPDATE Users SET Password = @password, Attempts = 0, Locked = 0, ResetToken = NULL, ResetExpires = NULL " +
                        "WHERE Username = @username AND ResetToken = @token AND ResetExpires > NOW()";

                    using (MySqlCommand cmd = new MySqlCommand(updateQuery, conn))
                    {
                        cmd.Parameters.AddWithValue("@password", passwordHash);
                        cmd.Parameters.AddWithValue("@username", username);
                        cmd.Parameters.AddWithValue("@token", Request.QueryString["token"]);

                        // Zero rows results from a wrong username or token, or from a token that
                        // is expired or already cleared, because NULL never equals the parameter;
                        // all of these cases give the same error message.
                        int rowsAffected = cmd.ExecuteNonQuery();
                        if (rowsAffected > 0)
                        {
                            lblMessage.Text = "Password has been successfully reset.";
                        }
                        else
                        {
                            lblMessage.Text = "Error resetting password. Please try again.";
                        }
                    }
                }
            }
            else
            {
                lblMessage.Text = "Password must be at least 8 characters long and include upper/lowercase letters, numbers, and symbols.";
            }
        }
        private string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                StringBuilder builder = new StringBuilder();
                foreach (byte b in bytes)
                {
                    // "x2" pads each byte to two lowercase digits, so 0x0A becomes "0a" and the
                    // result is always 64 characters.
                    builder.Append(b.ToString("x2"));  // hexadecimal string
                }
                return builder.ToString();
            }
        }

        private bool IsPasswordStrong(string password)
        {
            // "Passw0rd!" passes with 9 characters, lowercase, P, 0 and !; "Password1" fails
            // because nothing matches [\W_], which counts underscore and any non-word character as
            // a symbol.
            return password.Length >= 8 &&
                   Regex.IsMatch(password, @"[a-z]") &&
                   Regex.IsMatch(password, @"[A-Z]") &&
                   Regex.IsMatch(password, @"[0-9]") &&
                   Regex.IsMatch(password, @"[\W_]");
        }

    }
}
