using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
namespace Devices
{
    /// <summary>
    /// Класс LinIdentificator является собсвенно Linear параметром устройства
    /// </summary>
    public class LinIdentificator
    {
        /// <summary>
        /// Привязка к XDocument для удобства чтения Linear
        /// </summary>
        public XDocument doc;
        /// <summary>
        /// Привязка к Linear параметру
        /// </summary>
        public XElement elem;

        /// <summary>
        /// Функия выдергивает подходящий LinIdentificator
        /// </summary>
        /// <param name="a00">a00</param>
        /// <param name="a20">a20</param>
        /// <param name="classes">classes</param>
        /// <returns>LinIdentificator</returns>
        public static IEnumerable<LinIdentificator> GetIdentificator(ushort a00, ushort a20, string classes)
        {
            string[] splitClasses = classes.Split(' ');
            // Tokens of one character or fewer, including the empty ones from repeated spaces, are
            // dropped.
            IEnumerable<string> classArray = splitClasses.Where(x =>x.Length > 1); //массив классов Identification.lin.xml файла
            bool flag = false;
            foreach(FileInfo fileinfo in GetFiles())
            {//для всех файлов, подходяших под формат *.lin.xml
                foreach(LinIdentificator lin in GetIdFile(fileinfo.FullName, a00, a20, classArray.ToArray()))
                {//выдирает все Linear-параметры дсоответствующие данным, которые можно найти во всех lin-файлах в папке с программой
                    flag = true;
                    yield return lin;
                }
            }
            // Because this is an iterator, the exception comes only after every file has been
            // scanned with no match, once the caller has enumerated to the end; matches already
            // yielded stay delivered.
            if (!flag)
            {
                throw new KeyNotFoundException(
                    String.Format("Device with a00={0:X} and a20={1:X}  and classes=\"{2}\" hasn't been found",
                    a00, a20, classes));
            }
        }
        /// <summary>
        /// Функия выдергивает все подходящие LinIdentificator
        /// </summary>
        /// <param name="a00">a00</param>
        /// <param name="a20">a20</param>
        /// <returns>LinIdentificator</returns>
        public static IEnumerable<LinIdentificator> GetIdentificator(ushort a00, ushort a20)
        {
            bool flag = false;
            foreach (FileInfo fileinfo in GetFiles())
            {//для всех файлов, подходяших под формат *.lin.xml
                foreach (LinIdentificator lin in GetIdFile(fileinfo.FullName, a00, a20))
                {//выдирает все Linear-параметры дсоответствующие данным, которые можно найти во всех lin-файлах в папке с программой
                    flag = true;
                    yield return lin;
                }
            }
            
            if (!flag)
            {
                throw new KeyNotFoundException(
                    String.Format("Device with a00={0:X} and a20={1:X} hasn't been found", a00, a20));
            }

        }
        /// <summary>
        /// Функия выдергивает все Linear-параметры соответствующие классам
        /// </summary>
        /// <param name="classes">классы</param>
        /// <returns>IEnumerable Linear-параметров</returns>
        public static IEnumerable<LinIdentificator> GetAllIdentificator(string classes)
        {
            string[] splitClasses = classes.Split(' ');
            IEnumerable<string> classArray = splitClasses.Where(x => x.Length > 1); //массив классов Identification.lin.xml файла

            foreach (FileInfo fileinfo in GetFiles())
            {//для всех файлов, подходяших под формат *.lin.xml
                // Unlike the lookups by a00 and a20, this yields nothing instead of throwing when
                // no entry matches.
                foreach (LinIdentificator lin in GetAllFile(fileinfo.FullName,
                    classArray.ToArray()))
                {//выдирает все Linear-параметры дсоответствующие данным, которые можно найти во всех lin-файлах в папке с программой
                    yield return lin;
                }
            }
        }

        /// <summary>
        /// Возвращает файлы расширения *.lin.xml в папке с программой
        /// </summary>
        /// <returns>масив файлов</returns>
        private static FileInfo[] GetFiles()
        {
            string path = DeviceIdentificator.StartupPath();
            DirectoryInfo dir = new DirectoryInfo(path);
            // Only the program folder itself is searched, not subfolders.
            return dir.GetFiles("*.lin.xml");
        }

        /// <summary>
        /// Ищет все Linear-параметры соответствующие классам
        /// </summary>
        /// <param name="filename">файл который будем исследовать</param>
        /// <param name="classAr">классы</param>
        /// <returns>Linear-параметры</returns>
        private static IEnumerable<LinIdentificator> GetAllFile(string filename, string[] classAr)
        {
            // отрывает текущий файл
            XDocument doc = XDocument.Load(filename);
            // разбороа классов на два типа: те, которые объединеяем через И, и те, которые объединяем через ИЛИ
            IEnumerable<string> condOr = GetOr(classAr);
            IEnumerable<string> condAnd = GetAnd(classAr);

            foreach (var elem in doc.Descendants("Linear"))
            {//ищет все Linear параметры из файла filename
                // An entry without a class attribute matches no class and is skipped.
                if (elem.Attribute("class") == null)
                    continue;
                //берет строку классов для текущего Linear параметра
                string cl = elem.Attribute("class").Value;
                //разделение на классы
                string[] classes = cl.Split(' ');
                //оставляет только нормальные классы
                if (TestClass(classes.Where(x => x.Length > 1), condOr, condAnd))
                {//соотвествует ли текущий Linear параметр условиям
                    XAttribute desc  = elem.Attribute("Description");
                    string descr = "";
                    if (desc != null)
                    {
                        descr = desc.Value;
                    }
                    yield return new LinIdentificator(doc, elem,
                        elem.Attribute("Name").Value, descr);
                }
            }
        }

        /// <summary>
        /// возвращает классы, соответствующие ИЛИ
        /// </summary>
        /// <param name="cl">массив классов</param>
        /// <returns>массив классов</returns>
        private static IEnumerable<string> GetOr(string[] cl)
        {
            // Classes without a leading underscore form the OR group: at least one must be
            // present. Each token must be non-empty, otherwise c[0] throws.
            return cl.Where(c => c[0] != '_');
        }
        /// <summary>
        /// возвращает классы, соответствующие И
        /// </summary>
        /// <param name="cl">массив классов</param>
        /// <returns>массив классов</returns>
        private static IEnumerable<string> GetAnd(string[] cl)
        {
            foreach(string c in cl.Where(c => c[0] == '_'))
            {
                // A leading underscore marks a required class; it is stripped so "_abc" demands
                // the class "abc".
                yield return c.Substring(1); 
            }
        }

        /// <summary>
        /// Проверка Linear-класса
        /// </summary>
        /// <param name="classLin">классы текущего Linear-параметра</param>
        /// <param name="conditionOr">классы условия ИЛИ</param>
        /// <param name="conditionAnd">классы условия И</param>
        /// <returns>true, если Linear-класс подходит под условия</returns>
        private static bool TestClass(IEnumerable<string> classLin, IEnumerable<string> conditionOr, 
            IEnumerable<string> conditionAnd)
        {
            // With no OR classes the OR test passes by default, so only the required classes
            // decide.
            bool contOr = (conditionOr.Count() == 0) ? (true) : (false);
            foreach (string s in conditionAnd)
            {//рассматриваем все классы для условия И
                // Every required class must appear; one missing class rejects the entry at once.
                if (!classLin.Contains(s))
                    return false;
            }
            foreach (string s in conditionOr)
            {//есть ли нужные классы для условия ИЛИ, хотя бы одного
                if (classLin.Contains(s))
                    contOr = true;
            }
            return contOr;
        }
        /// <summary>
        /// Ищет Linear-параметры по конкретным a00 и a20
        /// </summary>
        /// <param name="filename">файл который будем исследовать</param>
        /// <param name="a00">a00</param>
        /// <param name="a20">a20</param>
        /// <param name="classes">возможные классы</param>
        /// <returns>Linear-параметры</returns>
        private static IEnumerable<LinIdentificator> GetIdFile(string filename, ushort a00, ushort a20, string[] classes = null)
        {
            // отрывает текущий файл
            XDocument doc = XDocument.Load(filename);
            IEnumerable<string> condOr = (classes != null) ? GetOr(classes) : null;
            IEnumerable<string> condAnd = (classes != null) ? GetAnd(classes) : null;
            // a00 and a20 attributes are parsed as hexadecimal and must exist on every Linear
            // element, otherwise the lookup throws. For example, "1F" matches 31.
            foreach (var elem in doc.Descendants("Linear").Where(x => 
                    (Convert.ToUInt16(x.Attribute("a00").Value, 16) == a00 &&
                    Convert.ToUInt16(x.Attribute("a20").Value, 16) == a20)))
            {//поиск Linear-параметра для данных a00 и a20 из файла filename
                if (classes != null)
                {
                    // An entry without a class attribute matches no class and is skipped.
                    if (elem.Attribute("class") == null)
                        continue;
                    //берет строку классов для текущего Linear параметра
                    string cl = elem.Attribute("class").Value;
                    //разделение на классы
                    string[] classesLin = cl.Split(' ');
                    //оставление только правильных классов
                    if (!TestClass(classesLin.Where(x => x.Length > 1), condOr, condAnd))
                        continue;
                    // Entries found this way carry only name and class; doc and elem stay null.
                    yield return new LinIdentificator(
                           elem.Attribute("Name").Value, "", cl);
                    continue;
                }
                // Without a class filter, entries lacking a class attribute are skipped.
                if (elem.Attribute("class") != null)
                {
                    yield return new LinIdentificator(
                           elem.Attribute("Name").Value, "", elem.Attribute("class").Value);
                }
            }
        }

        public string Name { get; set; }

        private LinIdentificator(string name)
        {
            Name = name;
        }
        private LinIdentificator(string name, string desc, string cl = "")
        {
            Name = name;
            Description = desc;
            Class = cl;
        }
        public LinIdentificator(XDocument doc, XElement elem, string name, string desc = "")
        {
            this.doc = doc;
            this.elem = elem;
            Name = name;
            Description = desc;
        }

        public string Description { get; set; }
        public string Class { get; set; }
    }

}
