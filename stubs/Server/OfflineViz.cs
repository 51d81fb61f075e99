// Stands in for the reporting server's offline viz export: GET {sitePrefix}/vizql/offlineviz/{sheetId}
// answers the view as an HTML document with the headers X-Static-Asset-Version and
// X-Static-Asset-Urls; GET of each asset URL answers a zip of the assets under it, each in a folder.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace StandIn.Server
{
	using StandIn.Server.Model;

	public sealed partial class StandInServer
	{
		const string AssetVersion = "1", AssetUrl = "/offline/assets/v1";

		bool OfflineViz(Ctx c, string path)
		{
			var m = Regex.Match(path, "^/vizql/offlineviz/([0-9]+)$");
			if (m.Success)
			{
				var s = Principal(c);
				var view = s == null ? null : Store.Find(s.Site, "view", int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture));
				if (s == null)
					c.Json(Err(16, "Not signed in"), 401);
				else if (view == null)
					c.Json(Err(242000, "The sheet is inaccessible."), 403);
				else
				{
					int Arg(string name, int fallback) => int.TryParse(c.QueryAll(name).FirstOrDefault()?.Split('.')[0], out var x) ? x : fallback;
					var ratio = Math.Max(1, Arg(":pixelratio", 1));
					var png = Images.Chart(Math.Clamp(Arg("w", 320) * ratio, 1, 1024), Math.Clamp(Arg("h", 480) * ratio, 1, 1024), view.Id);
					c.Headers["X-Static-Asset-Version"] = AssetVersion;
					c.Headers["X-Static-Asset-Urls"] = AssetUrl;
					c.Html(view.Name, view.Workbook.Name + " / " + view.Name, 200, "<link rel=\"stylesheet\" href=\"" + AssetUrl + "/css/viz.css\"><script src=\"" + AssetUrl
						+ "/js/viz.js\"></script><img class=\"viz\" src=\"data:image/png;base64," + Convert.ToBase64String(png) + "\">");
				}
				return true;
			}
			if (path != AssetUrl)
				return false;
			var zip = new MemoryStream();
			using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
				foreach (var (name, text) in new[] { ("css/viz.css", "img.viz{width:100%;height:auto}body{margin:0;font-family:sans-serif}"), ("js/viz.js", "document.title += ' (offline)';") })
					using (var w = new StreamWriter(archive.CreateEntry(name).Open(), new UTF8Encoding(false)))
						w.Write(text);
			c.Bytes(zip.ToArray(), "application/zip");
			return true;
		}
	}
}
