/*
 * Stores the four BuildingDetails strings in PlayerPrefs under fixed keys, reads them back, and
 * deletes them. Saving and deleting both call PlayerPrefs.Save, so the change is written at once
 * rather than waiting for the application to quit.
 */
using UnityEngine;

namespace Quamelio
{
    // Keeps the building details of the "remember for future designs" toggle in PlayerPrefs.
    public static class PlayerPrefsUtil
    {
        private const string BuildingNameKey = "BuildingName";
        private const string BuildingAddressKey = "BuildingAddress";
        private const string BuildingOwnerKey = "BuildingOwner";
        private const string NumberOfElevatorsKey = "NumberOfElevators";

        public static void SaveBuildingDetails(BuildingDetails details)
        {
            // A null field is stored as an empty string, so it comes back as "" and not as null.
            PlayerPrefs.SetString(BuildingNameKey, details.buildingName ?? "");
            PlayerPrefs.SetString(BuildingAddressKey, details.buildingAddress ?? "");
            PlayerPrefs.SetString(BuildingOwnerKey, details.buildingOwner ?? "");
            PlayerPrefs.SetString(NumberOfElevatorsKey, details.numberOfElevators ?? "");
            PlayerPrefs.Save();
        }

        public static BuildingDetails GetBuildingDetails()
        {
            // GetString returns "" for a missing key. Before any save, or after
            // DeleteBusinessDetails, every field therefore reads as an empty string.
            return new BuildingDetails
            {
                buildingName = PlayerPrefs.GetString(BuildingNameKey),
                buildingAddress = PlayerPrefs.GetString(BuildingAddressKey),
                buildingOwner = PlayerPrefs.GetString(BuildingOwnerKey),
                numberOfElevators = PlayerPrefs.GetString(NumberOfElevatorsKey),
            };
        }

        /// <summary>
        /// Removes exactly the four keys that GetBuildingDetails reads.
        /// </summary>
        public static void DeleteBusinessDetails()
        {
            PlayerPrefs.DeleteKey(BuildingNameKey);
            PlayerPrefs.DeleteKey(BuildingAddressKey);
            PlayerPrefs.DeleteKey(BuildingOwnerKey);
            PlayerPrefs.DeleteKey(NumberOfElevatorsKey);
            PlayerPrefs.Save();
        }
    }
}
