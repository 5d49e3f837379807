/*
 * Pairs a graphic id with a relative bitmap path built from the file name: "logo" becomes
 * \GSD\logo.bmp. No file is read or checked.
 */
namespace Dorroro.Gsdml {
    public class GraphicItem {

        public GraphicItem(string id, string filePath) {
            this.ID = id;
            this.ImagePath = string.Empty;
            LoadBitmap(filePath);
        }

        public string ID  { get; set; }
        public string ImagePath { get; set; }

        private void LoadBitmap(string file) {
            string path = @"\GSD\" + file + ".bmp";

            this.ImagePath = path;
        }
    }
}
