/*
 * Handles a password-reset request by finding the user whose email or username equals the typed
 * text. It stores a fresh random token with a one-hour expiry on that row, then emails a link
 * carrying the username and token to set-new.aspx. One open connection serves both the lookup and
 * the update, so the reader must be closed before the update runs.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Net.Configuration;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web.UI;
using MySql.Data.MySqlClient;

namespace SchoolApp
{
    public partial class forgot_password : System.Web.UI.Page
    {
        /// <summary>
        /// Read once per page instance; if no "connString" entry exists, the indexer returns null
        /// and this line throws.
        /// </summary>
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void RequestReset_Click(object sender, EventArgs e)
        {
            // The label keeps its text across postbacks, so it is cleared before a new outcome is
            // shown.
            lblMessage.Text = "";
            string input = txtUsernameOrEmail.Text.Trim();

            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();
                string query = "SELECT Id, Username, Email FROM Users WHERE Email = @input OR Username = @input";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@input", input);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first returned row is used, even if the input matches one
                        // user's username and another user's email.
                        if (reader.Read())
                        {
                            int id = reader.GetInt32(0);
                            string username = reader.GetString(1);
                            string email = reader.GetString(2);
                            // The connection allows only one open reader at a time, so the UPDATE
                            // below on the same connection would fail if this were not closed
                            // first.
                            reader.Close();

                            // A random single-use token, valid for one hour, that set-new.aspx asks for
                            byte[] tokenBytes = new byte[32];
                            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                            {
                                rng.GetBytes(tokenBytes);
                            }
                            // BitConverter gives dash-separated uppercase pairs, such as bytes
                            // 0xAB,0x0F becoming "AB-0F" and then "ab0f"; 32 bytes become 64 hex
                            // characters, which need no URL encoding.
                            string token = BitConverter.ToString(tokenBytes).Replace("-", "").ToLower();
                            using (MySqlCommand update = new MySqlCommand("UPDATE Users SET ResetToken = @token, ResetExpires = NOW() + INTERVAL 1 HOUR WHERE Id = @id", conn))
                            {
                                update.Parameters.AddWithValue("@token", token);
                                update.Parameters.AddWithValue("@id", id);
                                update.ExecuteNonQuery();
                            }

                            // The reset link goes to the user's email by Web.config's mailSettings (Mono's SmtpClient takes only their from: the rest is set here)
                            SmtpSection smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                            // The relative path is resolved against the current page's URL, so the
                            // link points to set-new.aspx in the same directory; the username is
                            // URL-encoded so characters like & or spaces cannot break the query
                            // string.
                            string link = new Uri(Request.Url, "set-new.aspx?user=" + Server.UrlEncode(username) + "&token=" + token).AbsoluteUri;
                            using (SmtpClient client = new SmtpClient { DeliveryMethod = smtp.DeliveryMethod, PickupDirectoryLocation = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation })
                            using (MailMessage mail = new MailMessage(smtp.From, email, "Reset your password", "Open this link to set a new password (valid for one hour):\n" + link))
                            {
                                client.Send(mail);
                            }
                            // This message is shown only after the token is stored and Send
                            // returns; a send failure throws before reaching it.
                            lblMessage.Text = "A link to reset your password has been sent to your email.";
                        }
                        else
                        {
                            lblMessage.Text = "User not found.";
                        }
                    }
                }
            }
        }
    }
}
