/*
 * Reads the entire JSON file at path and deserializes it into a SettingDto. The reader is closed
 * before the result is returned.
 */
using Net7.Models;
using Net7.Herramientas;


namespace Net7.Services
{
    public class ValoresSetting
    {
        public static SettingDto AsignarValores(string path)
        {
            var wSetting = new SettingDto();
            using (StreamReader r = File.OpenText(path))
            {
                string json = r.ReadToEnd();
                wSetting = SerializarJson.DesSerializar<SettingDto>(json);
            }
            return wSetting;
        }
    }
}
