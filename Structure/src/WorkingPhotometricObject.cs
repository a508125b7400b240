/*
 * Loads a photometry into a light-emitting object from the Dial UnifiedLuminaireData library,
 * copies its intensity grid into a sortable table, and can mirror the distribution and write it
 * back out. Each constructor first links product, data item and light-emitting object, then loads
 * from a file or bytes if one is given. Each load rebuilds PhotoTable, which Rotate180AroundC0C180
 * changes and copies back into the object's arrays. GetPhotometry saves the object and can fill
 * two empty header lines before returning the bytes.
 */
namespace Structure
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Dial.Dialux.UnifiedLuminaireData;

    public class WorkingPhotometricObject
    {
        /// <summary>
        /// One entry per C plane: Key is the C angle and Value holds (gamma angle, intensity)
        /// pairs. It stays in the object's index order until rotation sorts it.
        /// </summary>
        readonly List<KVP<double, List<KVP<double, double>>>> PhotoTable = new();

        private readonly IProduct P = new ProductClass();
        private readonly IDataItem DI = new DataItemClass();

        private readonly LightEmittingObj LEO = new LightEmittingObjClass();

        /// <summary>
        /// Without a load PhotoTable stays empty, and rotating then writes PhotoTable[0] while
        /// NrCPlanes or NrGAngles is above zero, which throws.
        /// </summary>
        public WorkingPhotometricObject()
        {
            this.P.AddDataItem(this.DI);
            this.DI.AddLightEmittingObj((ILightEmittingObj)this.LEO);
        }
        public WorkingPhotometricObject(string fileName)
        {
            this.P.AddDataItem(this.DI);
            this.DI.AddLightEmittingObj((ILightEmittingObj)this.LEO);

            this.LoadFromFile(fileName);
        }

        public WorkingPhotometricObject(byte[] content)
        {
            this.P.AddDataItem(this.DI);
            this.DI.AddLightEmittingObj((ILightEmittingObj)this.LEO);

            this.LoadFromBytes(content);
        }

        public void LoadFromFile(string fileName)
        {
            this.LEO.LoadFile(fileName);

            this.ConvertToPhotoTable();
        }

        /// <summary>
        /// Clear makes a second load replace the table instead of appending to it; each intensity
        /// is read from I2Value[cPlane, gAngle].
        /// </summary>
        void ConvertToPhotoTable()
        {
            this.PhotoTable.Clear();
            for (var cPlaneIndex = 0; cPlaneIndex < this.LEO.PhotometricObj.NrCPlanes; cPlaneIndex++)
            {
                var vectorList = new List<KVP<double, double>>();
                for (var gAngleIndex = 0; gAngleIndex < this.LEO.PhotometricObj.NrGAngles; gAngleIndex++)
                {
                    vectorList.Add(new KVP<double, double>(this.LEO.PhotometricObj.GAngle[gAngleIndex],
                                                           this.LEO.PhotometricObj.I2Value[cPlaneIndex, gAngleIndex]));
                }
                this.PhotoTable.Add(new KVP<double, List<KVP<double, double>>>(this.LEO.PhotometricObj.CPlane[cPlaneIndex], vectorList));
            }
        }

        public void LoadFromBytes(byte[] content)
        {
            object contentObject = content;
            // The bytes are boxed into an object because LoadFromSafearray takes a ref object
            // argument.
            this.LEO.LoadFromSafearray(ref contentObject);
            this.ConvertToPhotoTable();
        }

        /// <summary>
        /// Mirrors C angles as 360 - C with 360 folded to 0 (0 stays 0, 90 becomes 270) and gamma
        /// angles as 180 - G with negatives raised by 360 (0 becomes 180, 190 becomes 350), then
        /// re-sorts both levels.
        /// </summary>
        public void Rotate180AroundC0C180()
        {
            for (var i = 0; i < this.PhotoTable.Count; i++)
            {
                this.PhotoTable[i].Key = 360 - this.PhotoTable[i].Key;
                if (this.PhotoTable[i].Key >= 360)
                {
                    this.PhotoTable[i].Key -= 360;
                }
                for (var j = 0; j < this.PhotoTable[i].Value.Count; j++)
                {
                    this.PhotoTable[i].Value[j].Key = 180 - this.PhotoTable[i].Value[j].Key;
                    if (this.PhotoTable[i].Value[j].Key < 0)
                    {
                        this.PhotoTable[i].Value[j].Key += 360;
                    }
                }
                this.PhotoTable[i].Value.Sort();
            }
            this.PhotoTable.Sort();

            // Copies back by index, so PhotoTable must have NrCPlanes entries with NrGAngles pairs
            // each, as ConvertToPhotoTable builds it.
            for (var i = 0; i < this.LEO.PhotometricObj.NrCPlanes; i++)
            {
                this.LEO.PhotometricObj.CPlane[i] = this.PhotoTable[i].Key;
            }
            for (var i = 0; i < this.LEO.PhotometricObj.NrGAngles; i++)
            {
                // Gamma angles come from the first plane only, because every plane gets the same
                // sorted gamma set.
                this.LEO.PhotometricObj.GAngle[i] = this.PhotoTable[0].Value[i].Key;
            }
            for (var i = 0; i < this.LEO.PhotometricObj.NrCPlanes; i++)
            {
                for (var j = 0; j < this.LEO.PhotometricObj.NrGAngles; j++)
                {
                    this.LEO.PhotometricObj.I2Value[i, j] = this.PhotoTable[i].Value[j].Value;
                }
            }
            // EtaB becomes its complement to 100, for example 30 becomes 70.
            this.LEO.PhotometricObj.EtaB = 100 - this.LEO.PhotometricObj.EtaB;
        }
        public double EtaB => this.LEO.PhotometricObj.EtaB;

        public double EtaA => this.LEO.PhotometricObj.EtaA;

        /// <summary>
        /// Without addDMTInfo the saved bytes are returned unchanged; with it the text is decoded,
        /// changed line by line and encoded again with the same encoding.
        /// </summary>
        public byte[] GetPhotometry(bool addDMTInfo, string newFileName)
        {
            var byteArray = this.LEO.SaveAsSafearray(1);
            if (addDMTInfo)
            {
                Encoding encoding;
                // A UTF-8 byte order mark selects UTF-8 decoding, and anything else is read as
                // ISO-8859-1 so every byte is kept. The array must hold at least three bytes.
                if (byteArray[0] == (char)0xEF && byteArray[1] == (char)0xBB && byteArray[2] == (char)0xBF)
                {
                    encoding = new UTF8Encoding();
                }
                else
                {
                    encoding = Encoding.GetEncoding(28591);
                }
                var ll = encoding.GetString(byteArray).Split(new[] {"\r\n"}, StringSplitOptions.None);
                if (string.IsNullOrEmpty(ll[10]) && !string.IsNullOrEmpty(newFileName))
                {
                    // The file name goes in only when that line is empty and a non-empty name was
                    // passed.
                    ll[10] = newFileName;
                }
                if (string.IsNullOrEmpty(ll[11]))
                {
                    ll[11] = "DIALux Database Editor";
                }
                var sb = new StringBuilder();
                // AppendLine ends every element with Environment.NewLine, the last one included,
                // so a trailing empty element from a final CRLF adds one more line end.
                foreach (var s in ll)
                {
                    sb.AppendLine(s);
                }
                byteArray = encoding.GetBytes(sb.ToString());
            }
            return byteArray;
        }

        /// <summary>
        /// Has a settable Key that rotation overwrites in place. CompareTo looks only at Key, so
        /// Sort orders by angle, and entries with equal keys may change places because List.Sort is
        /// not stable.
        /// </summary>
        private class KVP<T1, T2> : IComparable<KVP<T1, T2>> where T1: IComparable<T1>
        {
            public KVP(T1 key, T2 value)
            {
                this.Key = key;
                this.Value = value;
            }

            public T1 Key { get; set; }
            public T2 Value { get; set; }

            public int CompareTo(KVP<T1, T2> other)
            {
                return this.Key.CompareTo(other.Key);
            }
        }
    }
}
