/*
 * Holds the file and measurement details of a luminaire: filename, laboratory, report number,
 * dates, tilt, nearfield distances, and a table of raw text entries that maps each name to a list
 * of strings. The same fields are reachable through a read-write interface and a read-only
 * interface. The copy constructors build an instance from either the read-only view or the
 * serializable form. They differ in how missing nearfield distances are handled and in whether the
 * raw value lists are shared or duplicated.
 */
namespace Dial.PhotometrySuite.Core.BaseFormat
{
    #region Using statements

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dial.PhotometrySuite.Core.Public;
    using Dial.PhotometrySuite.Core.Serializable;

    #endregion

    internal sealed class Metadata : IMetadataMutable, IMetadataImmutable
    {
        #region Constructors

        /// <summary>
        /// Leaves strings empty, Tilt at zero, NearfieldDistances null and the raw table empty.
        /// </summary>
        public Metadata()
        {
        }

        public Metadata(IMetadataImmutable source)
        {
            _tilt = source.Tilt;
            _filename = source.Filename;
            _fileInfos = source.FileInfos;
            _laboratory = source.Laboratory;
            _reportNumber = source.ReportNumber;
            _measuringDate = source.MeasuringDate;
            _dateAndOperator = source.DateAndOperator;
            // A missing array is replaced by three zeros, so this constructor never leaves
            // NearfieldDistances null.
            if (source.NearfieldDistances == null)
            {
                _nearfieldDistances = new double[3];
            }
            else
            {
                _nearfieldDistances = new double[source.NearfieldDistances.Length];
                Array.Copy(source.NearfieldDistances, _nearfieldDistances, source.NearfieldDistances.Length);
            }

            // Each key is added with the source's own list object, so later edits to one of those
            // lists are seen by both instances.
            foreach (var item in source.RawInformation)
            {
                this._rawData.Add(item.Key, item.Value);
            }
        }

        public Metadata(MetadataSerializable source)
        {
            _tilt = source.Tilt;
            _filename = source.Filename;
            _fileInfos = source.FileInfos;
            _laboratory = source.Laboratory;
            _reportNumber = source.ReportNumber;
            _measuringDate = source.MeasuringDate;
            _dateAndOperator = source.DateAndOperator;
            // Unlike the read-only-view constructor, this one keeps a null array as null.
            if (source.NearfieldDistances != null)
            {
                _nearfieldDistances = new double[source.NearfieldDistances.Length];
                Array.Copy(source.NearfieldDistances, _nearfieldDistances, source.NearfieldDistances.Length);
            }

            foreach (var item in source.RawInformation)
            {
                // ToList makes a separate list for each key, so the new instance shares no value
                // lists with the source.
                this._rawData.Add(item.Key, item.Value.ToList());
            }
        }
        #endregion

        #region IMetadataMutable Members

        string IMetadataMutable.Filename { get => _filename; set => _filename = value; }

        string IMetadataMutable.FileInfos { get => _fileInfos; set => _fileInfos = value; }

        string IMetadataMutable.Laboratory { get => _laboratory; set => _laboratory = value; }

        string IMetadataMutable.ReportNumber { get => _reportNumber; set => _reportNumber = value; }

        string IMetadataMutable.MeasuringDate { get => _measuringDate; set => _measuringDate = value; }

        string IMetadataMutable.DateAndOperator { get => _dateAndOperator; set => _dateAndOperator = value; }

        double[] IMetadataMutable.NearfieldDistances { get => _nearfieldDistances; set => _nearfieldDistances = value; }

        double IMetadataMutable.Tilt { get => _tilt; set => _tilt = value; }

        /// <summary>
        /// The setter accepts any IDictionary, but the read-only getter casts the stored object. An
        /// assigned object that does not also implement IReadOnlyDictionary makes that getter throw
        /// InvalidCastException.
        /// </summary>
        IDictionary<string, List<string>> IMetadataMutable.RawInformation { get => _rawData; set => _rawData = value; }
        #endregion

        #region IMetadataImmutable Members

        string IMetadataImmutable.Filename => _filename;

        string IMetadataImmutable.FileInfos => _fileInfos;

        string IMetadataImmutable.Laboratory => _laboratory;

        string IMetadataImmutable.ReportNumber => _reportNumber;

        string IMetadataImmutable.MeasuringDate => _measuringDate;

        string IMetadataImmutable.DateAndOperator => _dateAndOperator;

        double[] IMetadataImmutable.NearfieldDistances => _nearfieldDistances;

        double IMetadataImmutable.Tilt => _tilt;

        IReadOnlyDictionary<string, List<string>> IMetadataImmutable.RawInformation => (IReadOnlyDictionary<string, List<string>>)_rawData;
        #endregion

        #region Private Fields

        private string _filename = string.Empty;
        private string _fileInfos = string.Empty;
        private string _laboratory = string.Empty;
        private string _reportNumber = string.Empty;
        private string _measuringDate = string.Empty;
        private string _dateAndOperator = string.Empty;
        private double[] _nearfieldDistances;
        private double _tilt;
        /// <summary>
        /// Starts as an empty Dictionary, which implements both dictionary interfaces, so the
        /// constructors can add entries to it directly.
        /// </summary>
        private IDictionary<string, List<string>> _rawData = new Dictionary<string, List<string>>();
        #endregion
    }
}
