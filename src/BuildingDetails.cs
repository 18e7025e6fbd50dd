/*
 * Four string fields, elevator count included, copied whole as a struct.
 */
namespace Quamelio
{
    public struct BuildingDetails
    {
        public string buildingName;
        public string buildingAddress;
        public string buildingOwner;
        public string numberOfElevators;
    }
}
