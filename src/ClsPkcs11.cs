using System;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// Thin P/Invoke layer over the token's PKCS#11 driver. Every native entry point returns a CK_RV
/// code, with CKR_OK (0) as the only success value, so each result must be checked before any
/// output parameter is used.
/// </summary>
public class ClsPkcs11
{
    //Non-standard
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CK_VERSION
    {
        public byte major;
        public byte minor;
    };

    /// <summary>
    /// Pack = 1 removes all padding, so every field must match the native header byte for byte. A
    /// wrong field type here shifts every field after it when this is marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CK_INFO
    {
        public CK_VERSION cryptokiVersion;
        /// <summary>
        /// Array fields without a MarshalAs SizeConst are marshalled as pointers, not inline
        /// buffers, so this layout would not match a native structure that embeds fixed-length
        /// arrays.
        /// </summary>
        public byte[] manufacturerID;
        public char[] flags; // must be zero
        public byte libraryDescription;
        public CK_VERSION libraryVersion;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CK_SLOT_INFO
    {
        public byte[] slotDescription;
        public byte[] manufacturerID;
        public bool flags;
        public CK_VERSION hardwareVersion;  /* version of hardware */
        public CK_VERSION firmwareVersion;  /* version of firmware */
    }

    /// <summary>
    /// The four strings are blank-padded fixed buffers with no terminator. ByValTStr with SizeConst
    /// keeps them inline at 32, 32, 16 and 16 characters, so the counts must stay in step with the
    /// native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CK_TOKEN_INFO
    {
        // All arrays are null padded
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
        public string token_label;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string manufacturerID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string model;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string serialNumber;
        /// <summary>
        /// These counters are CK_ULONG, which is 4 bytes in this Windows driver, so they are 32-bit
        /// here; a wider type would shift every later field to the wrong offset.
        /// </summary>
        public UInt32 flags;
        public UInt32 ulMaxSessionCount;    
        public UInt32 ulSessionCount;       
        public UInt32 ulMaxRwSessionCount;  
        public UInt32 ulMaxPinLen;          
        public UInt32 ulMinPinLen;          
        public UInt32 ulTotalPublicMemory;  
        public UInt32 ulFreePublicMemory;   
        public UInt32 ulTotalPrivateMemory; 
        public UInt32 ulFreePrivateMemory;  
        public CK_VERSION hardwareVersion;
        public CK_VERSION firmwareVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string utcTime;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CK_ATTRIBUTE
    {
        /// <summary>
        /// The 32-bit attribute type and length, combined with a pointer-sized pValue and Pack = 1,
        /// give 12 bytes per element on a 32-bit process and 16 on a 64-bit one. The native
        /// template array must use the same stride.
        /// </summary>
        public uint attrtype;
        public IntPtr pValue;
        /// <summary>
        /// For C_GetAttributeValue the driver writes the real value length back into this field.
        /// The caller must allocate at least that many bytes at pValue before a second call reads
        /// the value.
        /// </summary>
        public UInt32 ulValueLen;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CK_MECHANISM
    {
        /// <summary>
        /// Here the mechanism and parameter length are 64-bit, while CK_ATTRIBUTE uses 32-bit
        /// fields. Both structs follow one driver ABI, so a widening or narrowing change must be
        /// made to both together.
        /// </summary>
        public UInt64 mechanism; 
        public  IntPtr pParameter;
        public UInt64 ulParameterLen;
    };

    /// <summary>
    /// All DllImports resolve this name at the first call through the normal DLL search order, so
    /// the driver must sit beside the executable or on the search path.
    /// </summary>
    public const string dllName = "eps2003csp11.dll";

    //CK_RV returns: Daca functia returneaza CKR_OK apelul a avut succes, in caz contrar folositi C_GetErrorString
    public const int CKR_OK                   = 0;
    /// <summary>
    /// In this class the error codes are declared as signed int to match the int return type of the
    /// imports.
    /// </summary>
    public const int CKR_DEVICE_ERROR         = 0x30;
    public const int CKR_USER_ALREADY_LOGGED_IN = 0x100;
    public const int CKR_SIGNATURE_INVALID    = 0xC0;
    public const int CKR_TOKEN_NOT_PRESENT    = 0xE0;   // Daca C_GetSlotList identifica un singur slot si apelul C_GetSlotList
                                                       // returneaza CKR_TOKEN_NOT_PRESENT, EPSCrypto.dll nu poate detecta token-ul ePass1000. 
                                                       // Acest cod de eroare va fi returnat in special in cazul CSP11. 
                                                       // Pentru a evita aceasta situatie, se recomanda folosirea CSP API VPN_DEVICE_ID_INDEX.

    public const int CKR_FUNCTION_FAILED      = 0x0006;

    /// <summary>
    /// A session opened for signing or key generation normally passes both flags ORed together (0x2
    /// | 0x4 = 0x6). Omitting CKF_SERIAL_SESSION makes a conforming driver reject the open.
    /// </summary>
    public const int CKF_RW_SESSION = 0x00000002;
    public const int CKF_SERIAL_SESSION = 0x00000004;

    //Attribute Types
    //Standard
    public const int CKO_CERTIFICATE         = 0x00000001;    //Public and private certificates
    /// <summary>
    /// The CKO_ values are compared against CKA_CLASS in search templates. The value stored in
    /// pValue must have the driver's CK_ULONG width, or the match fails.
    /// </summary>
    public const int CKO_PUBLIC_KEY          = 0x00000002;    //Public RSA key(s)
    public const int CKO_PRIVATE_KEY         = 0x00000003;    //Private RSA key

    public const int CKA_CLASS               = 0x00000000;    
    public const int CKA_TOKEN               = 0x00000001;
    public const int CKA_PRIVATE             = 0x00000002;
    public const int CKA_LABEL               = 0x00000003;
    /// <summary>
    /// For certificates this attribute holds the DER encoding. A caller usually queries it twice:
    /// once with a zero pValue to get the length, then again with a buffer of that size.
    /// </summary>
    public const int CKA_VALUE               = 0x00000011;    //CKO_CERTIFICATE/CKO_PUBLIC_KEY  
    public const int CKA_ID                  = 0x00000102;    //CKO_CERTIFICATE, CKO_PUBLIC_KEY, CKO_PRIVATE_KEY, CKO_SECRET_KEY 
    public const int CKA_CERTIFICATE_TYPE    = 0x00000080;    //CKO_CERTIFICATE
    public const int CKA_KEY_TYPE            = 0x00000100;    //CKO_SECRET_KEY, CKO_PUBLIC_KEY, CKO_PRIVATE_KEY 
    public const int CKA_SUBJECT             = 0x00000101;    //CKO_CERTIFICATE, CKO_PUBLIC_KEY, CKO_PRIVATE_KEY 
    public const int CKA_SENSITIVE           = 0x00000103;    //Secret-, public-, privat key..
    public const int CKA_ENCRYPT             = 0x00000104;    //CKO_SECRET_KEY, CKO_PUBLIC_KEY 
    public const int CKA_DECRYPT             = 0x00000105;    //CKO_SECRET_KEY, CKO_PRIVATE_KEY 
    public const int CKA_PUBLIC_EXPONENT     = 0x00000122;    //RSA publickey : BigInteger 
    public const int CKA_VERIFY              = 0x0000010A;    //CKO_SECRET_KEY, CKO_PUBLIC_KEY 
    public const int CKA_WRAP                = 0x00000106;    //CKO_SECRET_KEY, CKO_PUBLIC_KEY  
    public const int CKA_UNWRAP              = 0x00000107;    //CKO_SECRET_KEY, CKO_PRIVATE_KEY
    public const int CKA_SIGN                = 0x00000108;    //CKO_SECRET_KEY, CKO_PRIVATE_KEY 
    public const int CKA_MODULUS_BITS        = 0x00000121;
    public const int CKA_EXTRACTABLE         = 0x00000162;


    //CKA types
    public const int CKK_RSA = 0;

    //Mechanisms
    public const int CKM_RSA_PKCS                  = 0x00000001;
    /// <summary>
    /// With this mechanism the driver hashes the data itself. The matching C_Sign receives the raw
    /// message, not a digest; CKM_RSA_PKCS expects data that has already been hashed and encoded.
    /// </summary>
    public const int CKM_SHA256_RSA_PKCS           = 0x00000040;
    /// <summary>
    /// This mechanism value is 0, the same as CKA_CLASS and CKK_RSA. Meaning comes only from the
    /// field the value is placed in.
    /// </summary>
    public const int CKM_RSA_PKCS_KEY_PAIR_GEN     = 0x00000000;

    //User types
    public const int CKU_USER = 1;

    //Functii dll:
    //Estructura CK_FUNCTION_LIST. Retine numarul versiunii si punctele de intrare ale functiilor (pointer) pentru fiecare functie:
    //Finalizarea functiilor C_Finalize pot avea valori fie null fie NULL_PTR
    //pReserved: trebuie sa fie NULL_PTR, pentru extentile viitoare
    //NULL_PTR "Points to a parameter structure of an implementation-defined cryptoki function that was called with a pointer parameter "set to NULL" (this is valid). The actual name of this symbol may vary from " +
    //                          "one operating system to the next. Refer to the appropriate operating system platform-specific appendix for the value of this symbol. " +
    //                          "Programmers should only use this symbol in cases where the need to do so is not avoidable.";
    //Toate functiile returneaza CK_RV: 
    //Returns: daca daca apelul functiei reuseste, CKR_OK este returnat, in caz contrar este returnata valoarea corespunzatoare erorii



    //initialize - specifica utilizarea PKCS 11. Trebuie sa fie primul apel inainte de orice apel. In caz contrar se aresteapa eroarea CKR_CRYPTOKI_NOT_INITIALIZED
    //General purpose
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_Initialize(IntPtr pReserved);


    //C_Finalize - "should be called once by an application for each time that C_Initialize was called" 
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_Finalize(IntPtr pReserved);


    //Slot and token management
    //C_GetSlotList: Afiseaza lista ID-urilor pentru toate6 slot-urile gasite in sistem.
    //Returns: CKR_FUNCTION_FAILED In cazul urmator: pulCount = NULL sau pulCount != NULL si <pulCount != 0 si pSlotList = NULL>:  
    //         CKR_BUFFER_TOO_SMALL: pulCount = NULL sau pulCount != NULL si pulCount != 0 si pSlotList = NULL
    //tokenPresent: CK_BBOOL
    //pSlotList:  CK_SLOT_ID_Ptr po
    //pulCount:   CK_ULONG_PTR_pulCount
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_GetSlotList(bool tokenPresent, IntPtr pSlotList, ref int pulCount);

    //Session management:
    //C_OpenSession: obtinerea unei noi sesiuni cu token-ul conectat la slot-ul cu numarul slotID
    //Returns: CKR_OK deschiderea cu succes a sesiunii
    //         CKR_DEVICE_ERROR 
    //         CKR_SESSION_COUNT
    //         CKR_SLOT_ID_INVALID
    //slotID:        CK_SLOT_ID
    //flags:         CK_FLAGS : CKF_SERIAL_SESSION si CKF_RW_SESSION (skf_vpn1000.mdl seteaza doar primul flag), 
    //Notify:        CK_VOID_PTR 
    //pApplication:  CK_VOID_PTR  
    //pSession:      CK_SESSION_HANDLE
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_OpenSession(int slotID, int flags, IntPtr pApplication, IntPtr Notify, ref UInt32 pSession);
    //C_CloseSession: inchiderea unei sesiuni, daca operarea a reusit CKR_OK, iar in caz contratar o valoare de eroare e returnata   
    //Returns: CKR_OK deschiderea cu succes a sesiunii
    //         CKR_DEVICE_ERROR 
    //         CKR_SESSION_HANDLE_INVALID
    //hSession:   CK_SESSION_HANDLE
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_CloseSession(UInt32 hSession);
    //C_Login: logarea primului user de tip CKU_SO (ofiter in securitate) 


    //,  logarea primului user de tip CKU_USER(user)
    //daca operatiune reuseste CKR_OK state este logat de acelasi tip. 
    //Returns: CKR_USER_TYPE_INVALID:  userType variabila este invalida.
    //         CKR_USER_ALREADY_LOGGED_IN userului ii este cerut sa execute doua login-uri in cadrul aplicatiei si seteaza userType variabila cu CKU_SO dar starea sesiunii es logata pentru user. Daca asta se intampla acesta etorna acest cod de eroare.
    //         CKR_USER_ANOTHER_ALREADY_LOGGED_IN User-ul incearca tianul login-ul, dar alt user este deja logat.
    //         CKR_USER_TOO_MANY_TYPES: Daca user-ul incearca sa modifice userType variabila, but sau CKU_READ_WRITE_USER sau CKU_READ_WRITE_SO exista deja si userType este deja egal 
    //hSession:   CK_SESSION_HANDLE
    //userType:   CK_USER_TYPE
    //pPin:       CK_UTF8CHAR_PTR
    //pPinLen:    CK_ULONG
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_Login(UInt32 hSession, UInt32 userType, String pPin, UInt32 pinLen);

    //C_Logout:  cand operatiunne reuseste CKR_OK este returnata, in caz zcontrat o valoarea de eroare
    //           Cand este apelata e posibila ca alte aplicatii sa ramana logate. Proprietatea/functiile token-ului poate contine aceste informatii
    //Returns: CKR_USER_NOT_LOGGED_IN Apelul sau userul nu este logat la token
    //hSession:   CK_SESSION_HANDLE
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_Logout(UInt32 hSession);
    //C_GetTokenInfo: obtine informatii despre tioken-ul din slotul slotID.
    //Returns: CKR_TOKEN_NOT_PRESENT Token-ul pentru slot nu este prezent.
    //slotID:    CK_SLOT_ID
    //pInfo:     CK_TOKEN_INFO
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_GetTokenInfo(int slotID, ref CK_TOKEN_INFO pInfo);

    //Key management:
    //C_GenerateKeyPair:
    //hSession:   CK_SESSION_HANDLE
    //pMechanism:  CK_MECHANISM_PTR
    //pPublicKeyTemplate:   CK_ATTRIBUTE_PTR
    //pPrivateKeyTemplate: CK_ATTRIBUTE_PTR
    //pulPublicKeyAttributeCount: CK_ULONG
    //pulPuivateKeyAttributeCount: CK_ULONG
    //phPublicKey:  CK_OBJECT_HANDLE_PTR
    //phPrivateKey: CK_OBJECT_HANDLE_PTR
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_GenerateKeyPair(UInt32 hSession, ref CK_MECHANISM pMechanism, [In, Out] CK_ATTRIBUTE[] pPublicKeyTemplate, UInt32 ulPublicKeyAttributeCount, [In, Out] CK_ATTRIBUTE[] pPrivateKeyTemplate, UInt32 ulPrivateKeyAttributeCount, ref UInt32 phPublicKey, ref UInt32 phPrivateKey);

    //Signing and MACing
    //C_SignInit:
    //hSession:   CK_SESSION_HANDLE
    //pMechanism:  CK_MECHANISM_PTR
    //hKey: CK_OBJECT_HANDLE
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_SignInit(UInt32 hSession, ref CK_MECHANISM pMechanism,  UInt32 hKey);
    //C_Sign: semnarea unor date :
    //hSession:  CK_SESSION_HANDLE
    //pData:  CK_BYTE_PTR
    //ulDataLen: CK_ULONG
    //pSignature: CK_BYTE_PTR
    //pulSignatureLen: CK_ULONG_PTR
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_Sign(UInt32 hSession, byte[] pData, UInt32 ulDataLen, [In, Out] byte[] pSignature, ref UInt32 pulSignatureLen);

    //Verify a signature on a single part of data - non multiple calls to underlying device layer are required 
    //C_VerifyInit:
    //hSession:     CK_SESSION_HANDLE
    //pMechanism:   CK_MECHANISM_PTR
    //hKey:          CK_OBJECT_HANDLE
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_VerifyInit(UInt32 hSession, ref CK_MECHANISM pMechanism, UInt32 hKey);
    //C_Verify: verifyc datele
    //hSession  CK_SESSION_HANDLE
    //pData:    CK_BYTE_PTR
    //ulDataLen: CK_ULONG
    //pSignature: CK_BYTE_PTR
    //ulSignatureLen: CK_ULONG
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_Verify(UInt32 hSession, byte[] pData, UInt32 ulDataLen, byte[] pSignature, UInt32 ulSignatureLen);
    //SetPIN - geseste valoarea pin-ul curent cu cel nou, nu presupune o logare anterioara inseamna ca pinul curent este pinul de default
    //C_SetPIN: seteaza valoarea pin-ul curent cu cel nou
    //hSession:   CK_SESSION_HANDLE
    //pOldPin:    CK_UTF8CHAR_PTR
    //ulOldLen:   CK_ULONG
    //pNewPin:  CK_UTF8CHAR_PTR
    //ulNewLen: CK_ULONG
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_SetPIN(UInt32 hSession, ref byte pOldPin, UInt32 ulOldLen, ref byte pNewPin, UInt32 ulNewLen);


    //Object management functions
    //C_FindObjectsInit: initiaza o cautare
    //hSession:   CK_SESSION_HANDLE
    //pTemplate:  CK_ATTRIBUTE_PTR
    //ulCount:    CK_ULONG
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_FindObjectsInit(UInt32 hSession, CK_ATTRIBUTE[] pTemplate, UInt32 ulCount);
    //C_FindObjects: continua cauatrea  dupa ce a fost initializata cu C_FindObjectsInit
    //hSession:           CK_SESSION_HANDLE
    //phObject: CK_OBJECT_HANDLE_PTR
    //ulMaxObjectCount:   CK_ULONG
    //pulObjectCount:     CK_ULONG_PTR
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_FindObjects(UInt32 hSession, ref UInt32 phObject, UInt32 ulMaxObjectCount, ref UInt32 pulObjectCount);
    //C_FindObjectFinal: termina cautarea
    //hSession:    CK_SESSION_HANDLE
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_FindObjectsFinal(UInt32 hSession);
    //C_GetAtributeValue: obtine valoarea atributului selectat pentru un anumit obiect
    // hSession:
    // hObject:    CK_OBJECT_HANDLE
    // pTemplate:  CK_ATTRIBUTE_PTR
    // ulCount:
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_GetAttributeValue(UInt32 hSession, UInt32 hObject, CK_ATTRIBUTE[] pTemplate, UInt32 ulCount);


    //Object management functions
    //C_SetAttributeValue: modifica valorile atributelor unui obiect
    //hSession:       CK_SESSION_HANDLE
    //hObject:        CK_OBJECT_HANDLE
    //pTemplate:      CK_ATTRIBUTE_PTR
    //ulCount:        CK_ULONG
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_SetAttributeValue(UInt32 hSession, UInt32 hObject, CK_ATTRIBUTE[] pTemplate, UInt32 ulCount);
    //C_DesrtoyObject: distrug obiectul
    //hSession:  CK_SESSION_HANDLE
    //hObject:  CK_OBJECT_HANDLE
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int C_DestroyObject(UInt32 hSession, UInt32 hObject);
}
