/*
 * Defines the shared enums, constants and plain data structs that the event bridges and interfaces
 * pass around. Enum members take ordinals from 0 in declaration order, so any code that stores or
 * compares them as integers depends on that order. The structs are value types: assigning one
 * copies its fields, but the List and IDictionary fields inside them still point to the same
 * collection after a copy. Only QuoteData is marked [System.Serializable], which lets Unity's
 * serializer handle it.
 */
using UnityEngine;

namespace Quamelio
{
    public enum Layout
    {
        /// <summary>
        /// Desktop is 0 and Mobile is 1.
        /// </summary>
        Desktop, Mobile
    }

    public enum Option
    {
        /// <summary>
        /// NA is 0, so default(Option) and an unset Option field read as NA.
        /// </summary>
        NA, Ceiling, Wall, Bumper, RailMaterial, SupportFront, SupportBack, LPTrim
    }

    public enum LightingOption
    {
        /// <summary>
        /// SpotOnly is 0, SpotAndPerimeter 1 and PerimeterOnly 2.
        /// </summary>
        SpotOnly,
        SpotAndPerimeter,
        PerimeterOnly
    };


    public enum QuamelioKeyValueResult
    {
        /// <summary>
        /// NotFound is 0, so an unassigned result reads as NotFound rather than OK.
        /// </summary>
        NotFound, OK, InvalidFormat
    }

    public enum FloorColor
    {
        Light, Medium, Dark
    }

    /// <summary>
    /// Combines whether a bool is required with the required value, giving three states in one
    /// field.
    /// </summary>
    public enum IsBoolRequired
    {
        No, YesAndFalse, YesAndTrue
    }

    public static class ResponseCode
    {
        /// <summary>
        /// 200 and 404 are the HTTP status codes for OK and Not Found; as const values they are
        /// compiled into each caller.
        /// </summary>
        public const int OK = 200;
        public const int NotFound = 404;
    }

    public enum Scroller
    {
        /// <summary>
        /// Passed as the Scroller argument of EventBridge.UX.onSetScrollViewFocus.
        /// </summary>
        Single, CeilingTex, HandrailTex, PanelLayout, PanelTex, Buttons, FlooringTex
    }

    public enum KickChoices
    {
        /// <summary>
        /// InspectorName changes only the label shown in Unity's Inspector, here 4" Kicks through
        /// the escaped quote; the code names and ordinals (FourInch 0, SixInch 1, All 2, None 3)
        /// stay the same.
        /// </summary>
        [InspectorName("4\" Kicks")]
        FourInch,
        [InspectorName("6\" Kicks")]
        SixInch,
        [InspectorName("All")]
        All,
        [InspectorName("None")]
        None
    }
    /// <summary>
    /// Holds the same ten flags as the matching bools in QuoteData; floor/noFloor and
    /// supplyOnly/supplyInstall are separate bools, and nothing here keeps either pair exclusive.
    /// </summary>
    public struct OptionalItems
    {
        public bool cladDoor;
        public bool cladFrontReturn;
        public bool cladTransom;
        public bool cladDoorPosts;
        public bool includePadPins;
        public bool includeProtectivePads;
        public bool floor;
        public bool noFloor;
        public bool supplyOnly;
        public bool supplyInstall;
    }

    public enum UserType
    {
        User,
        Guest
    }

    public struct UserQuote
    {
        public string id;
        public string name;
        public int completed;
        public string timeStamp;
        public string pdfEndpoint;
        public string coverImageEndpoint;
        public string coverImageName;
        public string frontImageName;
        public string backImageName;
        public string flatBackImageName;
        public string flatLeftImageName;
        public string flatRightImageName;
        public string flatCeilingImageName;
        public string flatFloorImageName;
        /// <summary>
        /// A reference field, so copies of a UserQuote share one dictionary.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, object> data;
    }

    public struct UserProfile
    {
        public int id;
        public string apiToken;
        public bool isPending;
        public bool isValid;
        public bool isElevated;
        public int profileId;
        public string firstName;
        public string lastName;
        public string email;
        public string address;
        public string city;
        public string province;
        public string postalCode;
        public UserType userType;
        /// <summary>
        /// In default(UserProfile), quotes and every string field are null until assigned.
        /// </summary>
        public System.Collections.Generic.List<UserQuote> quotes;
    }

    public struct UserClient
    {
        public int id;
        public string firstName;
        public string lastName;
        public string email;
        public string phoneNumber;
        public string address;
        public string city;
        public string state;
        public string zipCode;
        public System.Collections.Generic.List<UserQuote> quotes;
    }

    [System.Serializable]
    public struct QuoteData
    {
        public string cabinetSize;
        public string panelLayout;
        public string passThrough;
        public string ceilingStyle;
        public string ceilingTexture;
        public string lightingStyle;
        public string perimeterLighting;
        public string handrailTexture;
        public string handrailShape;
        public string handrailSides;
        public string handrailBack;
        public string handrailBend;
        public string bumperTexture;
        public string bumperShape;
        public string bumperSides;
        public string bumperBack;
        public string bumperBend;
        public string kickSize;
        public string kickVents;
        public string buttonLayout;
        public bool cladDoor;
        public bool cladFrontReturn;
        public bool cladTransom;
        public bool cladDoorPosts;
        public bool includePadPins;
        public bool includeProtectivePads;
        public bool floor;
        public bool noFloor;
        public bool supplyOnly;
        public bool supplyInstall;
        /// <summary>
        /// The only flag here with no counterpart in OptionalItems.
        /// </summary>
        public bool optionalTrim;
        public Budget budget;
        public string buildingName;
        public string buildingAddress;
        public string buildingOwner;
        public string numberOfElevators;
    }


    public struct Notification
    {
        public string heading;
        public string body;
    }

    public struct User
    {
        public int id;
        public string apiToken;
        public bool isValid;
        public string email;
        public UserType userType;
    }

    public struct ServerSave
    {
        public string json;
        public string filename; 
        public Sprite icon;
    }

    public enum PopUpEnum
    {
        NA, MainFooter, EditingFooter
    }

    public enum PopUpType
    {
        Name, Email, Address, Password
    }

    public enum HighlightStyle
    {
        EnableState, Color
    }

    /// <summary>
    /// Passed to IState.OnStateUpdate to say which Unity update loop made the call.
    /// </summary>
    public enum StateEvent
    {
        Unity_Update, Unity_LateUpdate, Unity_FixedUpdate
    }
}
