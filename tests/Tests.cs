// Runs the stand-in CMS site with the module deployed and drives the module's editor control through it.
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

class Tests
{
    static readonly string Site = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8089") + "/";

    static string Get(string page)
    {
        using (var client = new WebClient())
            return client.DownloadString(Site + page);
    }

    static string Post(string page, NameValueCollection fields)
    {
        foreach (Match hidden in Regex.Matches(Get(page), "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
            fields[hidden.Groups[1].Value] = hidden.Groups[2].Value;
        fields["Save"] = "Save";
        using (var client = new WebClient())
            return Encoding.UTF8.GetString(client.UploadValues(Site + page, fields));
    }

    static NameValueCollection Settings(string folder, bool subfolders)
    {
        var fields = new NameValueCollection { { "ctl01$VirtualPath", folder }, { "ctl01$FileNameMask", "*.jpg" }, { "ctl01$MaxWidth", "800" }, { "ctl01$MaxHeight", "600" }, { "ctl01$NewFileName", "{0}_small.{1}" } };
        if (subfolders)
            fields["ctl01$IncludeSubfolders"] = "on";
        return fields;
    }

    static void Check(bool condition, string what)
    {
        if (!condition)
            throw new Exception(what);
    }

    // Job 4, through the control that the host loads from the plug-in attribute's Url.
    static void LoadStartParametersFillsTheControls()
    {
        Post("Default.aspx", Settings("~/images", true));
        string page = Get("Default.aspx");
        Check(page.Contains("value=\"/images\" name=\"ctl01$VirtualPath\""), "folder not loaded");
        Check(page.Contains("value=\"{0}_small.{1}\" name=\"ctl01$NewFileName\""), "file name pattern not loaded");
        Check(Regex.IsMatch(page, "id=\"ctl01_IncludeSubfolders\" type=\"checkbox\" name=\"ctl01\\$IncludeSubfolders\" checked"), "subfolders not loaded");
    }

    // Job 5: the keys and types that ResizeImage's properties take, with ~/images resolved.
    static void SaveStartParametersReturnsTheWorkflowsParameters()
    {
        string page = Post("Default.aspx", Settings("~/images", false));
        foreach (string stored in new[] { "VirtualPath (String) = /images<", "FileNameMask (String) = *.jpg<", "MaxWidth (String) = 800<", "MaxHeight (String) = 600<", "IncludeSubFolders (Boolean) = False<", "NewFileName (String) = {0}_small.{1}<" })
            Check(page.Contains(stored), "not stored: " + stored);
    }

    static void RequiredFolderRefusesAnEmptyValue()
    {
        Post("Default.aspx", Settings("/images/", false));
        string page = Post("Default.aspx", Settings("", true));
        Check(page.Contains("The folder is required."), "no validator message");
        Check(page.Contains("VirtualPath (String) = /images/<") && page.Contains("IncludeSubFolders (Boolean) = False<"), "an invalid form was stored");
    }

    static int Main(string[] args)
    {
        var host = Process.Start("mono", "stubs/site/bin/CmsStandIn.exe stubs/site " + new Uri(Site).Port);
        int passed = 0, failed = 0;
        try
        {
            for (int tries = 0; ; tries++)
            {
                try { Get("Default.aspx"); break; }
                catch (WebException) { if (tries == 60) throw; Thread.Sleep(1000); }
            }
            foreach (Action test in new Action[] { LoadStartParametersFillsTheControls, SaveStartParametersReturnsTheWorkflowsParameters, RequiredFolderRefusesAnEmptyValue })
            {
                try { test(); passed++; Console.WriteLine("PASS " + test.Method.Name); }
                catch (Exception e) { failed++; Console.WriteLine("FAIL " + test.Method.Name + ": " + e.Message); }
            }
        }
        finally
        {
            host.Kill();
        }
        Console.WriteLine(passed + " passed, " + failed + " failed");
        return failed == 0 ? 0 : 1;
    }
}
