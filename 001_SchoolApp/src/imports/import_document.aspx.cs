/*
 * Declares an empty class named Dashboard that has only a parameterless constructor.
 */
using MySql.Data.MySqlClient;
using System.Web.UI;

namespace SchoolApp.imports
{
    public class Dashboard
    {
        public Dashboard()
        {
        }
    }
}
