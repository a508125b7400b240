/*
 * Carries an accessory combination's integer id, its name and number strings, and a list of
 * additional texts as one serializable record.
 */
using System;
using System.Collections.Generic;
using Structure.ULDAccessories.Shared;
using DialIO = Dial.IO;


namespace Structure.ULDAccessories.ULDModifications
{
    [Serializable]
    public class ULDAccessoryCombination
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public List<string> AdditionalTexts { get; set; }
    }
}
