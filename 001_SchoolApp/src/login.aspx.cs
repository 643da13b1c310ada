/*
 * Authenticates a user by login code and password against the Users table, keeping a
 * failed-attempt counter and a lock flag for each account. Login_Click hashes the entered password
 * with ComputeSha256Hash and reads the stored hash, counter and lock flag. On a match it records
 * success via UpdateLoginStatus, copies the user's profile and school into session with
 * StoreUserSessionData, and redirects to the dashboard. On a mismatch it raises the counter
 * through UpdateFailedLoginAttempts and locks the account on the third failure. Each helper opens
 * its own connection from the shared connString, so its update runs while the outer reader is
 * still open on a different connection.
 */
using System;
using System.Configuration;
using System.Text;
using System.Security.Cryptography;
using MySql.Data.MySqlClient;
using System.Web.UI;

namespace SchoolApp
{
    public partial class login : System.Web.UI.Page
    {
        /// <summary>
        /// Read from the connString configuration entry when the page instance is created; every
        /// helper below builds a new connection from it.
        /// </summary>
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void Login_Click(object sender, EventArgs e)
        {
            // Cleared first so a message from an earlier postback does not linger when this
            // request succeeds or redirects.
            lblMessage.Text = "";

            string loginCode = txtLoginCodeOrUsername.Text.Trim();
            // Trimmed before hashing, so leading or trailing spaces typed into the password box
            // are not part of the hash.
            string password = password_field.Text.Trim();

            // Both fields are required; blank or whitespace-only input stops here without touching
            // the database or the attempt counter.
            if (string.IsNullOrWhiteSpace(loginCode) || string.IsNullOrWhiteSpace(password))
            {
                lblMessage.Text = "Please enter both login code and password.";
                return;
            }

            // Compared as a lowercase hex string against the stored Password column, so stored
            // values must be in the same form, as HashPassword in Add-new-user produces them.
            string hashedPassword = ComputeSha256Hash(password);

            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();
                // Attempts and Locked are read with the hash so the lock check and the counter
                // update both use this row's current values.
                string query = "SELECT Password, Attempts, Locked FROM Users WHERE LoginCode = @login";

                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@login", loginCode);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first matching row is used; an unknown login code falls through
                        // to the User not found branch.
                        if (reader.Read())
                        {
                            string storedPassword = reader.GetString(0);
                            int attempts = reader.GetInt32(1);
                            bool locked = reader.GetBoolean(2);

                            // A locked account is refused before the password is checked, so even
                            // the correct password is turned away and the counter is left
                            // unchanged.
                            if (locked)
                            {
                                lblMessage.Text = "Account is locked. Please contact support.";
                                return;
                            }

                            if (storedPassword == hashedPassword)
                            {
                                // Login success
                                UpdateLoginStatus(loginCode, true);
                                StoreUserSessionData(loginCode); // Store user data in session
                                // The redirect comes after the session has been filled, so the
                                // dashboard can read those values on its first request.
                                Response.Redirect("Dashboard/Dashboard.aspx");
                            }
                            else
                            {
                                // Counts this failure on top of the stored value. For example, a
                                // stored 2 becomes 3, which reaches the limit and locks the
                                // account instead of being saved.
                                attempts += 1;
                                if (attempts >= 3)
                                {
                                    // The lock path writes LoggedIn = 0, Attempts = 0 and Locked =
                                    // 1 in a single statement.
                                    UpdateLoginStatus(loginCode, false, lockAccount: true);
                                    lblMessage.Text = "Account is locked due to too many failed attempts.";
                                }
                                else
                                {
                                    // Below the limit only the Attempts column is written, leaving
                                    // LoggedIn and Locked as they were.
                                    UpdateFailedLoginAttempts(loginCode, attempts);
                                    lblMessage.Text = "Invalid login code/password. Attempts: " + attempts;
                                }
                            }
                        }
                        else
                        {
                            lblMessage.Text = "User not found.";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes LoggedIn, Attempts and Locked for one login code in a single UPDATE. Success
        /// stores 1, 0, 0. A lock stores 0, 0, 1. A failure without lockAccount would store 0, 3,
        /// 0.
        /// </summary>
        private void UpdateLoginStatus(string loginCode, bool isSuccess, bool lockAccount = false)
        {
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();
                string query = "UPDATE Users SET LoggedIn = @loggedIn, Attempts = @attempts, Locked = @locked WHERE LoginCode = @login";

                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@loggedIn", isSuccess ? 1 : 0);
                    cmd.Parameters.AddWithValue("@attempts", isSuccess ? 0 : (lockAccount ? 0 : 3));
                    cmd.Parameters.AddWithValue("@locked", lockAccount ? 1 : 0);
                    cmd.Parameters.AddWithValue("@login", loginCode);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        private void UpdateFailedLoginAttempts(string loginCode, int attempts)
        {
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();
                string query = "UPDATE Users SET Attempts = @attempts WHERE LoginCode = @login";

                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@attempts", attempts);
                    cmd.Parameters.AddWithValue("@login", loginCode);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the SHA-256 of the UTF-8 bytes of the input as 64 lowercase hex characters, two
        /// per byte through the x2 format.
        /// </summary>
        private string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                StringBuilder builder = new StringBuilder();
                foreach (byte b in bytes)
                {
                    builder.Append(b.ToString("x2"));  // hexadecimal string
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Reads the user's profile joined to their school by SchoolId and stores nine values in
        /// session. Because this is an inner JOIN, a user whose SchoolId matches no Schools row
        /// returns no row, and nothing is stored.
        /// </summary>
        private void StoreUserSessionData(string loginCode)
        {
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();

                string query = @"
            SELECT u.Id, u.Name, u.Username, u.Email, u.Phone, u.SchoolId, 
                   s.Name AS SchoolName, s.SchoolCode,u.Role 
            FROM Users u
            JOIN Schools s ON u.SchoolId = s.Id
            WHERE u.LoginCode = @login";

                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@login", loginCode);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Store user info in session for later access on the dashboard
                            Session["UserId"] = reader.GetInt32("Id");
                            // The typed getters throw on a NULL column, so each of these Users and
                            // Schools columns needs a value for the session to be filled.
                            Session["UserName"] = reader.GetString("Name");
                            Session["UserUsername"] = reader.GetString("Username");
                            Session["UserEmail"] = reader.GetString("Email");
                            Session["UserPhone"] = reader.GetString("Phone");
                            Session["UserSchoolId"] = reader.GetInt32("SchoolId");
                            Session["UserSchoolName"] = reader.GetString("SchoolName");
                            Session["UserSchoolCode"] = reader.GetString("SchoolCode");
                            Session["UserRole"] = reader.GetString("Role");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up one school's name by Id and stores it under UserSchoolName, using N/A when no
        /// row matches.
        /// </summary>
        private void StoreSchoolNameInSession(int schoolId)
        {
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();
                string query = "SELECT Name FROM Schools WHERE Id = @schoolId";

                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@schoolId", schoolId);

                    object result = cmd.ExecuteScalar();
                    Session["UserSchoolName"] = result != null ? result.ToString() : "N/A";
                }
            }
        }
    }
}
