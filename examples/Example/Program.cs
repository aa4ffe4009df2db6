// Example of the two libraries and the image tools:
//   Example.exe <site url> <text> <image path>
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Framework;
using System.Framework.Http;
using System.Framework.Security;
using System.IO;
using TallaTor;
using TallaTor.Entity;

public static class Program
{
    public static int Main(string[] args)
    {
        // Exactly three arguments are needed; anything else prints usage and exits with code 2.
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: Example.exe <site url> <text> <image path>");
            return 2;
        }
        string url = args[0], text = args[1], image = Path.GetFullPath(args[2]);
        // All outputs go to one folder under the temp directory. CreateDirectory does nothing if
        // it already exists.
        string output = Path.Combine(Path.GetTempPath(), "tallator-example");
        Directory.CreateDirectory(output);

        // HttpSTO: an admin action without a login answers State -401.
        JsonBase answer = new HttpSTO().GetData<JsonBase>(url.TrimEnd('/') + "/tools/post.ashx?controller=adminuser&action=list");
        Console.WriteLine("post.ashx list: State {0}, {1}", answer.State, answer.Msg);

        // Cryptography.
        const string key = "0123456789abcdefghijklmnopqrstuv";
        // The same key serves both ciphers, and each decrypted text printed next to its cipher
        // text should equal the input.
        string des = text.DES3Encrypt(key), aes = text.AESEncrypt(key);
        Console.WriteLine("DES3 {0} -> {1}", des, des.DES3Decrype(key));
        Console.WriteLine("AES  {0} -> {1}", aes, aes.AESDecrypt(key));
        Console.WriteLine("MD5  {0}", text.ToMD5());

        // SerializerHelp: an object to an XML file and back.
        string xml = Path.Combine(output, "slot.xml");
        SerializerHelp.XmlOTF(new ImageObjectInfo { Guid = Utils.GetGuid(), Name = text, Type = CutImageType.Cut_WH, Width = 300, Height = 100 }, xml);
        // Reads the XML file back into a new object, so the printed fields show the round trip.
        ImageObjectInfo slot = SerializerHelp.XmlFTT<ImageObjectInfo>(xml);
        Console.WriteLine("XML  {0}: {1} {2} {3}x{4}", xml, slot.Name, slot.Type, slot.Width, slot.Height);

        // ImageTools.
        foreach (ImageTools.ThumbnailStyle style in Enum.GetValues(typeof(ImageTools.ThumbnailStyle)))
        {
            // Makes one 160x120 thumbnail per ThumbnailStyle value; Print reads the saved file's
            // real size.
            Print("thumbnail " + style, Save(output, "thumb_" + style + ".jpg", path => ImageTools.CreateThumbnail(image, path, 160, 120, style)));
        }
        int[] size = ImageTools.GetImageWidthHeiht(image);
        // The source size drives the arguments. For an 800x600 image the four derived values are
        // 400, 300, 200 and 150.
        Print("CutImage", Save(output, "cut.jpg", path => ImageTools.CutImage(image, path, size[0] / 2f, size[1] / 2f, size[0] / 4f, size[1] / 4f, 0, 0, 100, 100)));
        string gif = Path.Combine(output, "source.gif");
        // The source is saved as a GIF first so that CutGifImage gets a GIF input. Disposing the
        // image releases the source file.
        using (Image source = Image.FromFile(image)) source.Save(gif, ImageFormat.Gif);
        Print("CutGifImage", Save(output, "cut.gif", path => ImageTools.CutGifImage(gif, path, size[0], size[1], size[0] / 2f, size[1] / 2f, 0, 0, 80, 60)));
        foreach (ImageStyle style in Enum.GetValues(typeof(ImageStyle)))
        {
            // Makes one PNG per ImageStyle value, stamping the text in bold red rotated by 15.
            Print("stamp " + style, Save(output, "stamp_" + style + ".png", path => ImageTools.CreateImageFeatures(new ImageFeaturesInfo
            {
                SavePath = path, Word = text, FontName = "DejaVu Sans", FontSize = 16, FStyle = FontStyle.Bold, PColor = Color.Red, PImageStyle = style, Rotate = 15
            })));
        }
        return 0;
    }

    /// <summary>
    /// Runs the save action on a path in the folder and returns that path so Print can read the
    /// file back.
    /// </summary>
    private static string Save(string folder, string name, Action<string> save)
    {
        string path = Path.Combine(folder, name);
        save(path);
        return path;
    }

    private static void Print(string what, string path)
    {
        // The size comes from the saved file, so it shows what the tool actually wrote.
        int[] size = ImageTools.GetImageWidthHeiht(path);
        Console.WriteLine("{0,-16} {1}x{2} {3}", what, size[0], size[1], path);
    }
}
