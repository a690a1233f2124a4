/*
 * Hooks for the ASP.NET application and session lifecycle events; every handler body is empty, so
 * starting, ending or serving requests triggers no extra work from this class.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace PolClient {
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(Object sender, EventArgs e)
        {
        }

        protected void Session_Start(Object sender, EventArgs e)
        {
        } 

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
        }

        protected void Application_EndRequest(Object sender, EventArgs e)
        {
        }

        protected void Session_End(Object sender, EventArgs e)
        {
        }

        protected void Application_End(Object sender, EventArgs e)
        {
        }
    }
}
