/*
 * Loads four JSON files bundled with the app package into static properties that other code reads
 * as lookup data. LoadStaticData starts the four async void loaders without waiting, so it returns
 * before any property is set. Each property stays null until its file has been read and
 * deserialized. Every loader follows the same steps: it opens the package file, reads it whole,
 * deserializes it with Newtonsoft.Json, and swallows any exception, which leaves that property
 * unset.
 */
using System;
using System.IO;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using DorneVik.Models;

namespace DorneVik.Helpers
{
    public static class StaticDataCache
    {
        public static RegBasicBusinessData RegBasicBusinessData { get; set; }
        public static RegReligionBusinessData RegReligionBusinessData { get; set; }
        public static RegEducationOccInfo RegEducationOccInfo { get; set; }
        public static RegHabbitsBusinessData RegHabbitsBusinessData { get; set; }
        
        /// <summary>
        /// No caller can await completion, so reading a property right after this returns may still
        /// see null.
        /// </summary>
        public static void LoadStaticData()
        {
            GetStaticBasicData();
            GetStaticReligionData();
            GetEducationOccData();
            GetHobbiesHabbitsData();

        }

        /// <summary>
        /// Being async void, this cannot be awaited. Any exception not caught here would go to the
        /// synchronization context, so the catch below keeps it from surfacing.
        /// </summary>
        public static async void GetStaticBasicData()
        {
            try
            {
                using var openBasicFileStream = await FileSystem.OpenAppPackageFileAsync("BasicStaticData.json");
                if (openBasicFileStream != null)
                {
                    using var reader = new StreamReader(openBasicFileStream);
                    // ReadToEnd is synchronous, so the whole file is read on the thread where the
                    // continuation resumes after the await.
                    var basicContents = reader.ReadToEnd();
                    // JSON that is the literal null deserializes to null, which also leaves the
                    // property unset.
                    RegBasicBusinessData = JsonConvert.DeserializeObject<RegBasicBusinessData>(basicContents);
                }
            }
            catch (Exception)
            {
                // A missing or unreadable file leaves its list null.
            }
        }

        /// <summary>
        /// Follows the same steps as GetStaticBasicData, filling RegReligionBusinessData from its
        /// own file.
        /// </summary>
        public static async void GetStaticReligionData()
        {
            try
            {
                using var openReligionFileStream = await FileSystem.OpenAppPackageFileAsync("ReligionStaticData.json");
                if (openReligionFileStream != null)
                {
                    using var reader = new StreamReader(openReligionFileStream);
                    var religionContents = reader.ReadToEnd();
                    RegReligionBusinessData = JsonConvert.DeserializeObject<RegReligionBusinessData>(religionContents);
                }
            }
            catch (Exception)
            {
                // A missing or unreadable file leaves its list null.
            }
        }

        /// <summary>
        /// Follows the same steps, filling RegEducationOccInfo from its own file.
        /// </summary>
        public static async void GetEducationOccData()
        {
            try
            {
                using var openEduOccFileStream = await FileSystem.OpenAppPackageFileAsync("EducationOccupation.json");
                if (openEduOccFileStream != null)
                {
                    using var reader = new StreamReader(openEduOccFileStream);
                    var eduOccContents = reader.ReadToEnd();
                    RegEducationOccInfo = JsonConvert.DeserializeObject<RegEducationOccInfo>(eduOccContents);
                }
            }
            catch (Exception)
            {
                // A missing or unreadable file leaves its list null.
            }
        }

        /// <summary>
        /// Follows the same steps, filling RegHabbitsBusinessData from its own file.
        /// </summary>
        public static async void GetHobbiesHabbitsData()
        {
            try
            {
                using var openHobbiesHabbitsFileStream = await FileSystem.OpenAppPackageFileAsync("HabbitsHobbies.json");
                if (openHobbiesHabbitsFileStream != null)
                {
                    using var reader = new StreamReader(openHobbiesHabbitsFileStream);
                    var hobbiesHabbitsContents = reader.ReadToEnd();
                    RegHabbitsBusinessData = JsonConvert.DeserializeObject<RegHabbitsBusinessData>(hobbiesHabbitsContents);
                }
            }
            catch (Exception)
            {
                // A missing or unreadable file leaves its list null.
            }
        }
    }
}
