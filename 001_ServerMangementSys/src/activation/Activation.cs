/*
 * Derives an activation code from the machine's disk serial number and checks it against a value
 * kept in a local file. getHDDS queries WMI for physical media and fixed disk drives and picks one
 * serial. manager reverses that serial, turns each character into its decimal character code, and
 * runs the digits through complex to produce URN. master.activated compares URN with what recorder
 * reads from TestFile.dll, where 0 means they are equal. manager_backup and master_backup run the
 * same pipeline with different constants in complex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Management;
using System.Runtime;

namespace activation
{
    class formater
    {
        /// <summary>
        /// Input of 20 characters or fewer comes back trimmed and unchanged; longer input is read
        /// as hex in groups of four characters, each group giving two characters with its two byte
        /// pairs swapped.
        /// </summary>
        public string refomart(string s)
        {
            string x = "";
            s = s.Trim();
            int len = Microsoft.VisualBasic.Strings.Len(s);
            
            if(len > 20)
            {
                string shektel;
                string c;
                string q;
                // Mid is 1-based, so for the group "4142" Mid(s, m+2, 2) is "42" and Mid(s, m, 2)
                // is "41", and the output gets 'B' then 'A'.
                for (int m = 1; m < s.Length; m = (m + 4))
                {
                    c = "&h" + Microsoft.VisualBasic.Strings.Mid(s, (m + 2), 2);
                    shektel = c.ToString();
                    q = "&h" + Microsoft.VisualBasic.Strings.Mid(s, m, 2);
                   
                    double H = 0;
                    double H1 = 0;
                    // Val reads the "&h" prefix as hexadecimal, and Chr turns the resulting code
                    // into a character.
                    H = Microsoft.VisualBasic.Conversion.Val(shektel);  
                    H1=Microsoft.VisualBasic.Conversion.Val(q);
                    x= (x+Microsoft.VisualBasic.Strings.Chr((int)H) + Microsoft.VisualBasic.Strings.Chr((int)H1));
                }
            }
            else
            {
                x = s;
            }
            return x.Trim();

        }

    }
    public class HDD
    {
        public HDD(string s, int i, string t)
        {
            Serial = s;
            Index = i;
            Tag = t;
        }
        public string Serial { get; set; }
        public int Index { get; set; }
        public string Tag { get; set; }
    }
    public class getHDDS
    {
        /// <summary>
        /// Prefers a sole Win32_PhysicalMedia serial, then a sole fixed disk serial; otherwise it
        /// returns the first serial found in both lists, or "Not Matching" if none is shared or
        /// both queries return nothing.
        /// </summary>
        public string getserial()
        {
            string cpuUNIQNo = "Not Matching";
            ManagementObjectSearcher searcher1 = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia where SerialNumber<> null ");

            var listHDD_1 = new System.Collections.Generic.List<HDD>();
            foreach (ManagementObject wmi_HD in searcher1.Get())
            {
                var sn = wmi_HD["SerialNumber"].ToString().Trim();
                var i = 0;
                var tag = wmi_HD["tag"].ToString().Trim();
                // Physical media entries carry no usable index, so each gets 0 and is ordered by
                // Tag instead.
                listHDD_1.Add(new HDD(sn, i, tag));
               
            }

            var listHDD_2 = new System.Collections.Generic.List<HDD>();
            ManagementObjectSearcher searcher2 = new ManagementObjectSearcher("SELECT * FROM Win32_Diskdrive where MediaType='Fixed hard disk media'");
            foreach (ManagementObject wmi_HD in searcher2.Get())
            {
                var sn = wmi_HD["SerialNumber"].ToString().Trim();
                int ii_i = 0;
                
                   // A non-numeric index leaves ii_i at 0.
                   Int32.TryParse(wmi_HD["index"].ToString().Trim(),out ii_i);
                var i = ii_i;
                var tag = wmi_HD["Name"].ToString().Trim();
                listHDD_2.Add(new HDD(sn, i, tag));
                
            }

            var arr_listHDD_1 = listHDD_1.OrderBy(o => o.Tag).ToArray();
            var arr_listHDD_2 = listHDD_2.OrderBy(o => o.Index).ToArray();



            if (arr_listHDD_1.Length == 1)
            {
                cpuUNIQNo = listHDD_1.First().Serial;
            }
            else
            {
                if (arr_listHDD_2.Length == 1)
                {
                    cpuUNIQNo = listHDD_2.First().Serial;
                }
                else
                {
                    // The scan walks the physical media in Tag order and the disks in Index order,
                    // so the earliest such pair decides which shared serial is returned.
                    foreach (var item_1 in arr_listHDD_1)
                    {
                        foreach(var item_2 in arr_listHDD_2)
                        {
                            if(item_1.Serial==item_2.Serial)
                            {
                                cpuUNIQNo = item_1.Serial;
                                return cpuUNIQNo;
                            }
                        }
                    }
                    return cpuUNIQNo;
                }
            }
               
            return cpuUNIQNo;
        }
    }
    class manager
    {
        private struct All
        {
            public string a;
            public string b;
            public string c;
            public string d;
        }
        All all = new All();
        /// <summary>
        /// URN is recomputed from the hardware on every read, since it calls modify each time.
        /// </summary>
        public string URN
        {
            get
            {
                modify();
                return (all.a);
            }
        }
        /// <summary>
        /// Stores the trimmed serial in b, the character-code digits in c, and the code from
        /// complex in a. rev is passed by ref, so after complex it holds ten digits; trimming 2
        /// from the end and 3 from the front leaves 5 digits in d.
        /// </summary>
        public void modify()
        {
            getHDDS sn = new getHDDS();
            string temp = sn.getserial().Trim();
            string rev = "";
               all.b = temp;
            
               for (int i = (temp.Length - 1); i >= 0; i--)
                {
                    // chr returns only the decimal character code, so serial "AB" becomes "6665":
                    // 'B' is 66 and 'A' is 65.
                    rev += chr(temp[i]);
                
                }
                all.c = rev;
                string comp = complex(ref rev);
                rev = rev.Remove(rev.Length-2);
                rev = rev.Remove(0, 3);
                all.d = rev;
                all.a = comp ;
            
        }
        protected string chr(char c)
        {
            string x = "";
            x = c.ToString();
            string ss = "";
           ss = Microsoft.VisualBasic.Strings.Asc(x).ToString();
           x = ss + "ijss" + c.ToString();
            
            return ss;
        }
        /// <summary>
        /// Works on the digit string from modify. For y = "666564", q is "6" and number is 24. y
        /// becomes "24094803854654654", and inserting "8" at index 5 gives "240948803854654654".
        /// That is 18 characters, so it is returned whole. y then becomes the first ten digits of
        /// 5879602188.
        /// </summary>
        protected string complex(ref string y)
        {
            int Zhk = 0;
            string Zh = "20";
              
            int.TryParse(Zh, out Zhk);
         
            
           
            decimal number = 0;
            // y needs at least 5 characters, or Substring throws.
            string q = y.Substring(0, (y.Length - 5));
          
            // A q that is not a valid decimal, or is too long for decimal, leaves number at 0.
            decimal.TryParse(q, out number);
            decimal number1 = number;
            number =number * 4;
            y = number.ToString();
            number1 += 4654664;
            number += 5879602164;
            y += "094803854654654";
            string IS = "5";
            int LI = 0;
            int.TryParse(IS, out LI);
            y = y.Insert(LI, "8");
            string OUID="";
            // Zhk is 20, so the returned code is capped at 20 characters.
            if (y.Length > Zhk)
            {
                OUID = y.Remove(Zhk);
            }
            else
            {
                OUID = y;
            }

            // Adding the 10-digit constant to a non-negative number gives at least ten digits, so
            // Substring(0, 10) has enough characters.
            y=number.ToString().Substring(0,10);
            return OUID;
        }
    }

    class master
    {
        public string GetUserNo()
        {
            getHDDS s = new getHDDS();
            return s.getserial();
        }
        /// <summary>
        /// Returns string.Compare of URN against the file contents. 0 means activated; any other
        /// value only gives the order of the two strings, and the switch does not change it.
        /// </summary>
        public int activated()
        {
            recorder r = new recorder();
            // A missing or unreadable file makes Read return "", which a non-empty URN never
            // equals.
            int result = string.Compare(GetSN(""), r.Read());
            switch (result)
            {
                case 1: break;
                case 2: break;
                case 3: break;
                case 4: break;
                default:

                    break;
            }
            return result;
        }
        /// <summary>
        /// The sn argument is not used; the code always comes from the current hardware.
        /// </summary>
        public string GetSN(string sn)
        {
            manager m = new manager();

            return m.URN;

        }
    }
    sealed class recorder
    {
        /// <summary>
        /// A relative path, so the file lives in the process's current working directory.
        /// </summary>
        string file = "TestFile.dll";
        getHDDS sn = new getHDDS();

        /// <summary>
        /// Stores s reversed. Read does not reverse it back, so the file matches URN only when
        /// Write was given the reversed URN.
        /// </summary>
        public void Write(string s)
        {
            string x = "";
            for (int i = s.Length - 1; i >= 0; i--)
            {
                x += s[i].ToString();
            }
            StreamWriter sr = new StreamWriter(file);
            sr.WriteLine(x, file);
            sr.Close();

        }
        /// <summary>
        /// Joins all lines with no separator and returns "" on any exception.
        /// </summary>
        public string Read()
        {
            try
            {
                string read = "";
                StreamReader end = new StreamReader(file);
                string ss;
                while ((ss = end.ReadLine()) != null)
                {

                    read += ss;

                }
                end.Close();
                return read;
            }
            catch
            {
                return "";
            }
        }
    }
}

namespace activation
{
    /// <summary>
    /// Same as manager except in complex: it multiplies by 5, inserts "7" at index 8 and caps the
    /// code at 18 characters.
    /// </summary>
    class manager_backup
    {
        private struct All
        {
            public string a;
            public string b;
            public string c;
            public string d;
        }
        All all = new All();
        public string URN
        {
            get
            {
                modify();
                return (all.a);
            }
        }
        public void modify()
        {
            getHDDS sn = new getHDDS();
            string temp = sn.getserial().Trim();
            string rev = "";
            all.b = temp;

            for (int i = (temp.Length - 1); i >= 0; i--)
            {
                rev += chr(temp[i]);

            }
            all.c = rev;
            string comp = complex(ref rev);
            rev = rev.Remove(rev.Length - 2);
            rev = rev.Remove(0, 3);
            all.d = rev;
            all.a = comp;

        }
        protected string chr(char c)
        {
            string x = "";
            x = c.ToString();
            string ss = "";
            ss = Microsoft.VisualBasic.Strings.Asc(x).ToString();
            x = ss + "ijss" + c.ToString();

            return ss;
        }
        protected string complex(ref string y)
        {
            int Zhk = 0;
            string Zh = "18";

            int.TryParse(Zh, out Zhk);



            decimal number = 0;
            // Like manager.complex, this needs y to have at least 5 characters, or Substring
            // throws.
            string q = y.Substring(0, (y.Length - 5));

            decimal.TryParse(q, out number);
            decimal number1 = number;
            number = number * 5;
            y = number.ToString();
            number1 += 4654664;
            number += 5879602164;
            y += "094803854654654";
            string IS = "8";
            int LI = 0;
            int.TryParse(IS, out LI);
            // After the constant is appended y has at least 16 characters, so index 8 is always in
            // range.
            y = y.Insert(LI, "7");
            string OUID = "";
            if (y.Length > Zhk)
            {
                OUID = y.Remove(Zhk);
            }
            else
            {
                OUID = y;
            }

            y = number.ToString().Substring(0, 10);
            return OUID;
        }
    }

    /// <summary>
    /// Same as master, but it builds its code with manager_backup and compares it with the same
    /// TestFile.dll contents.
    /// </summary>
    class master_backup
    {
        public string GetUserNo()
        {
            getHDDS s = new getHDDS();
            return s.getserial();
        }
        public int activated()
        {
            recorder r = new recorder();
            int result = string.Compare(GetSN(""), r.Read());
            switch (result)
            {
                case 1: break;
                case 2: break;
                case 3: break;
                case 4: break;
                default:

                    break;
            }
            return result;
        }
        public string GetSN(string sn)
        {
            manager_backup m = new manager_backup();

            return m.URN;

        }
    }
}
