// Stands in for the school portal's files (School_portal and Quasarex_portal): photos, the default avatar,
// notice files, event pictures and homework pictures. Seeded files are tiny placeholders made here; files the
// app uploads (homework pictures, notice files) are served back as they came.
using System.Text;

public static class Portal
{
    // A 1x1 PNG.
    public static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNQnPYZAAKGAau/g5UFAAAAAElFTkSuQmCC");

    // A one-page PDF.
    static readonly byte[] Pdf = Encoding.ASCII.GetBytes(
        "%PDF-1.1\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj\n" +
        "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 100]>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");

    public static byte[] Placeholder(string path) =>
        Path.GetExtension(path).ToLower() == ".pdf" ? Pdf : IsPicture(path) ? Png : Encoding.UTF8.GetBytes(Path.GetFileName(path) + "\n");

    static bool IsPicture(string path) => new[] { ".png", ".jpg", ".jpeg", ".gif", ".bmp" }.Contains(Path.GetExtension(path).ToLower());

    static string Type(string path) => Path.GetExtension(path).ToLower() switch
    {
        ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".gif" => "image/gif", ".pdf" => "application/pdf",
        _ => "application/octet-stream",
    };

    public static void Map(WebApplication app, Db db)
    {
        foreach (var root in new[] { "/School_portal", "/Quasarex_portal" })
            app.MapGet(root + "/{**path}", (string path) =>
            {
                lock (db)
                    return db.files.TryGetValue("/" + path, out var bytes) ? Results.Bytes(bytes, Type(path)) : Results.NotFound();
            });
    }

    // Keeps an uploaded file; returns its portal path in the form the API answers ("../dir/name").
    public static string Keep(Db db, string dir, string name, byte[] bytes)
    {
        db.files["/" + dir + "/" + name] = bytes;
        return "../" + dir + "/" + name;
    }
}
