// Runs the stand-in CMS site with the module deployed, drives the module's editor control through it and
// saves images for the workflow to resize.
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using EPiServer.Labs.Workflows.ImageResize;

class Tests
{
    static readonly string Site = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8089") + "/";

    static string Get(string page)
    {
        using (var client = new WebClient())
            return client.DownloadString(Site + page);
    }

    /// <summary>
    /// Collects the hidden inputs whose names begin with two underscores, as WebForms writes its
    /// postback state. The pattern expects name, id and value in that order and gives the name in
    /// group 1 and the value in group 2.
    /// </summary>
    static MatchCollection Hidden(string page)
    {
        return Regex.Matches(Get(page), "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"");
    }

    /// <summary>
    /// Each post first GETs the page so the hidden state is fresh, and writes that state into the
    /// caller's collection, changing it in place. Adding Save=Save names the button, so the page
    /// runs its Save_Click handler. Returns the answer body decoded as UTF-8.
    /// </summary>
    static string Post(string page, NameValueCollection fields)
    {
        foreach (Match hidden in Hidden(page))
            fields[hidden.Groups[1].Value] = hidden.Groups[2].Value;
        fields["Save"] = "Save";
        using (var client = new WebClient())
            return Encoding.UTF8.GetString(client.UploadValues(Site + page, fields));
    }

    // Saves the settings, then a width x height image (PNG for a .png path, else JPEG) at path through
    // Upload.aspx, and returns the copy once the host logs its save, or null when none comes in 5 s.
    static Image Resize(NameValueCollection settings, string path, int width, int height, string copy)
    {
        // The settings are posted first because the host copies its stored parameters when each
        // workflow starts, so the save below runs with them.
        Post("Default.aspx", settings);
        var form = new MultipartFormDataContent();
        foreach (Match hidden in Hidden("Upload.aspx"))
            form.Add(new StringContent(hidden.Groups[2].Value), hidden.Groups[1].Value);
        // The folder is the path up to its last slash, e.g. /images/sub/on.jpg gives /images/sub,
        // and the upload's file name is what follows that slash.
        form.Add(new StringContent(path.Substring(0, path.LastIndexOf('/'))), "Folder");
        form.Add(new StringContent("Save"), "Save");
        var image = new MemoryStream();
        // A blank bitmap is enough, since the checks look only at the copy's size and format.
        new Bitmap(width, height).Save(image, path.EndsWith(".png") ? ImageFormat.Png : ImageFormat.Jpeg);
        form.Add(new ByteArrayContent(image.ToArray()), "Upload", path.Substring(path.LastIndexOf('/') + 1));
        // Result blocks until the upload answers, and a non-success status throws and fails the
        // test.
        new HttpClient().PostAsync(Site + "Upload.aspx", form).Result.EnsureSuccessStatusCode();
        return Copy(copy);
    }

    static Image Copy(string copy)
    {
        // Polls the upload page's log 20 times, 250 ms apart, about 5 s in all. The trailing <
        // comes from the <br/> written after each encoded line, so a line for a longer path such
        // as /images/a.jpg.bak does not count as /images/a.jpg. The copy is then read from disk
        // under stubs/site, e.g. stubs/site/images/photo_small.jpg.
        for (int tries = 0; tries < 20; tries++, Thread.Sleep(250))
            if (Get("Upload.aspx").Contains("Saved " + copy + "<"))
                return Image.FromFile("stubs/site" + copy);
        return null;
    }

    static NameValueCollection Settings(string folder, bool subfolders)
    {
        // The field names are the editor control's inputs as the settings page renders them. With
        // limits of 800x600 and the pattern {0}_small.{1}, the tests expect photo.jpg to get a
        // copy named photo_small.jpg.
        var fields = new NameValueCollection { { "ctl01$VirtualPath", folder }, { "ctl01$FileNameMask", "*.jpg" }, { "ctl01$MaxWidth", "800" }, { "ctl01$MaxHeight", "600" }, { "ctl01$NewFileName", "{0}_small.{1}" } };
        // A checkbox is posted only when checked, so leaving this field out stores false.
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
        // The GET is not a postback, so the settings page hands the stored parameters to the
        // control's LoadStartParameters. The checks then read them back from the rendered inputs,
        // with ~/images already resolved to /images when it was saved.
        Post("Default.aspx", Settings("~/images", true));
        string page = Get("Default.aspx");
        Check(page.Contains("value=\"/images\" name=\"ctl01$VirtualPath\""), "folder not loaded");
        Check(page.Contains("value=\"{0}_small.{1}\" name=\"ctl01$NewFileName\""), "file name pattern not loaded");
        Check(Regex.IsMatch(page, "id=\"ctl01_IncludeSubfolders\" type=\"checkbox\" name=\"ctl01\\$IncludeSubfolders\" checked"), "subfolders not loaded");
    }

    // Job 5: the keys and types that ResizeImage's properties take, with ~/images resolved.
    static void SaveStartParametersReturnsTheWorkflowsParameters()
    {
        // Every parameter is a String except IncludeSubFolders, a Boolean. Its key has a capital
        // F, unlike the form field IncludeSubfolders.
        string page = Post("Default.aspx", Settings("~/images", false));
        foreach (string stored in new[] { "VirtualPath (String) = /images<", "FileNameMask (String) = *.jpg<", "MaxWidth (String) = 800<", "MaxHeight (String) = 600<", "IncludeSubFolders (Boolean) = False<", "NewFileName (String) = {0}_small.{1}<" })
            Check(page.Contains(stored), "not stored: " + stored);
    }

    static void RequiredFolderRefusesAnEmptyValue()
    {
        Post("Default.aspx", Settings("/images/", false));
        // The empty folder fails validation, so Save_Click stores nothing. The folder and the
        // unchecked flag from the first post must therefore still read as before, even though this
        // post checks the box.
        string page = Post("Default.aspx", Settings("", true));
        Check(page.Contains("The folder is required."), "no validator message");
        Check(page.Contains("VirtualPath (String) = /images/<") && page.Contains("IncludeSubFolders (Boolean) = False<"), "an invalid form was stored");
    }

    // Jobs 2 and 6: the condition takes the image and a copy within the limits is written beside it.
    static void ResizesASavedImageBesideIt()
    {
        // 1600x1200 under limits of 800x600 scales by half to 800x600 and stays JPEG.
        Image copy = Resize(Settings("~/images", false), "/images/photo.jpg", 1600, 1200, "/images/photo_small.jpg");
        Check(copy != null && copy.Size == new Size(800, 600) && copy.RawFormat.Equals(ImageFormat.Jpeg), "no 800x600 JPEG copy");
        // The copy's own save also reaches the host and matches *.jpg. Waiting the full 5 s with
        // no log line for photo_small_small.jpg shows that no second copy was made.
        Check(Copy("/images/photo_small_small.jpg") == null, "the copy was resized again");
    }

    // Job 1.
    static void RefusesAFileOutOfScope()
    {
        // A .png does not match the mask *.jpg, so no copy may appear, and this waits the full 5
        // s.
        Check(Resize(Settings("~/images", false), "/images/logo.png", 1600, 1200, "/images/logo_small.png") == null, "a .png was resized under *.jpg");
    }

    // Job 3.
    static void ImageResizeGivesTheAskedSize()
    {
        // Calls the module's resize directly: the asked 50x70 comes back even though it does not
        // keep the 3:2 ratio of 300x200.
        Check(ResizeImage.ImageResize(new Bitmap(300, 200), 50, 70).Size == new Size(50, 70), "wrong size");
    }

    static void ClampsWidthThenHeightWithTheRatio()
    {
        NameValueCollection settings = Settings("~/images", false);
        settings["ctl01$MaxHeight"] = "500";
        // Width is clamped first: 1600x1200 down to 800 wide gives 800x600. The height is then
        // over 500, which gives 500 high and 800*500/600 = 666.6, kept as 666.
        Check(Resize(settings, "/images/wide.jpg", 1600, 1200, "/images/wide_small.jpg").Size == new Size(666, 500), "not 666x500");
    }

    static void KeepsTheSizeWithinTheLimits()
    {
        NameValueCollection settings = Settings("~/images", false);
        // Empty limits must leave 1600x1200 unchanged, and an image already within 800x600 must
        // keep 400x300.
        settings["ctl01$MaxWidth"] = settings["ctl01$MaxHeight"] = "";
        Check(Resize(settings, "/images/free.jpg", 1600, 1200, "/images/free_small.jpg").Size == new Size(1600, 1200), "empty limits changed the size");
        Check(Resize(Settings("~/images", false), "/images/small.jpg", 400, 300, "/images/small_small.jpg").Size == new Size(400, 300), "a small image changed size");
    }

    static void MaskIgnoresCaseAndTakesWildcards()
    {
        Check(Resize(Settings("~/images", false), "/images/NAME.JPG", 1600, 1200, "/images/NAME_small.JPG") != null, "*.jpg refused NAME.JPG");
        NameValueCollection settings = Settings("~/images", false);
        // The ? stands for one character, so ?ask.jpg takes mask.jpg. Reusing the collection is
        // harmless because Post only overwrites the hidden fields it added before.
        settings["ctl01$FileNameMask"] = "?ask.jpg";
        Check(Resize(settings, "/images/mask.jpg", 1600, 1200, "/images/mask_small.jpg") != null, "?ask.jpg refused mask.jpg");
        // An empty mask must take any file, here a .png.
        settings["ctl01$FileNameMask"] = "";
        Check(Resize(settings, "/images/icon.png", 1600, 1200, "/images/icon_small.png") != null, "an empty mask refused a .png");
    }

    static void FolderAndSubfolders()
    {
        // /images/sub lies outside /images when subfolders are off and inside when they are on.
        // The last save checks that a stored folder with a trailing slash still matches.
        Check(Resize(Settings("~/images", false), "/images/sub/off.jpg", 1600, 1200, "/images/sub/off_small.jpg") == null, "a subfolder was resized with subfolders off");
        Check(Resize(Settings("~/images", true), "/images/sub/on.jpg", 1600, 1200, "/images/sub/on_small.jpg") != null, "a subfolder was not resized with subfolders on");
        Check(Resize(Settings("/images/", false), "/images/slash.jpg", 1600, 1200, "/images/slash_small.jpg") != null, "/images/ did not match /images");
    }

    static void ABadLimitTerminatesOnlyThatWorkflow()
    {
        NameValueCollection settings = Settings("~/images", false);
        // A limit that is not a number stops only that workflow. The host's WorkflowTerminated
        // handler logs it, and the next save with good settings must still get its copy.
        settings["ctl01$MaxWidth"] = "abc";
        Check(Resize(settings, "/images/bad.jpg", 1600, 1200, "/images/bad_small.jpg") == null, "a copy with MaxWidth abc");
        Check(Get("Upload.aspx").Contains("Workflow terminated"), "the terminated workflow was not logged");
        Check(Resize(Settings("~/images", false), "/images/good.jpg", 1600, 1200, "/images/good_small.jpg") != null, "the next save was not resized");
    }

    static int Main(string[] args)
    {
        // Starts with no images folder. Uploads recreate each folder, because building a
        // UnifiedDirectory creates its folder on disk.
        if (Directory.Exists("stubs/site/images"))
            Directory.Delete("stubs/site/images", true);
        var host = Process.Start("mono", "stubs/site/bin/CmsStandIn.exe stubs/site " + new Uri(Site).Port);
        int passed = 0, failed = 0;
        try
        {
            // Waits for the host to answer: 61 tries one second apart. After that the last
            // WebException escapes, and the finally block still kills the host.
            for (int tries = 0; ; tries++)
            {
                try { Get("Default.aspx"); break; }
                catch (WebException) { if (tries == 60) throw; Thread.Sleep(1000); }
            }
            // All tests run against one host whose stored parameters and log carry over. Each test
            // that saves posts its own settings and uses a file name not used before, since an
            // earlier log line would satisfy Copy.
            foreach (Action test in new Action[] { LoadStartParametersFillsTheControls, SaveStartParametersReturnsTheWorkflowsParameters, RequiredFolderRefusesAnEmptyValue,
                ResizesASavedImageBesideIt, RefusesAFileOutOfScope, ImageResizeGivesTheAskedSize, ClampsWidthThenHeightWithTheRatio,
                KeepsTheSizeWithinTheLimits, MaskIgnoresCaseAndTakesWildcards, FolderAndSubfolders, ABadLimitTerminatesOnlyThatWorkflow })
            {
                // A failure is counted and printed, and the next test still runs.
                try { test(); passed++; Console.WriteLine("PASS " + test.Method.Name); }
                catch (Exception e) { failed++; Console.WriteLine("FAIL " + test.Method.Name + ": " + e.Message); }
            }
        }
        finally
        {
            host.Kill();
        }
        Console.WriteLine(passed + " passed, " + failed + " failed");
        // The exit code is 1 when any test failed.
        return failed == 0 ? 0 : 1;
    }
}
