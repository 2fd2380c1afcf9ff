/*
 * Stand-in for the USB token's PKCS#11 driver eps2003csp11.dll, which can't be had here; it is
 * not that driver. It keeps one slot with one always-present token in memory for the life of the
 * process (user PIN, who is logged in, objects), and exports the entry points that src/ClsPkcs11.cs
 * declares (all but C_SetAttributeValue, which nothing calls) with that file's layouts: packed structs,
 * 32-bit slot, session and object handles, attribute fields and token info counters (the Windows
 * driver's 4-byte CK_ULONG), 64-bit mechanism fields. OpenSSL's libcrypto does the RSA
 * work. Build: gcc -shared -fPIC -o libeps2003csp11.so eps2003csp11.c -lcrypto
 */
#include <stdint.h>
#include <string.h>
#include <openssl/evp.h>

#define INITIAL_PIN "12345678"

#define CKR_OK                             0x000
#define CKR_SLOT_ID_INVALID                0x003
#define CKR_FUNCTION_FAILED                0x006
#define CKR_ATTRIBUTE_TYPE_INVALID         0x012
#define CKR_ATTRIBUTE_VALUE_INVALID        0x013
#define CKR_DEVICE_MEMORY                  0x031
#define CKR_KEY_FUNCTION_NOT_PERMITTED     0x068
#define CKR_MECHANISM_INVALID              0x070
#define CKR_OBJECT_HANDLE_INVALID          0x082
#define CKR_OPERATION_NOT_INITIALIZED      0x091
#define CKR_PIN_INCORRECT                  0x0A0
#define CKR_PIN_LEN_RANGE                  0x0A2
#define CKR_SESSION_COUNT                  0x0B1
#define CKR_SESSION_HANDLE_INVALID         0x0B3
#define CKR_SESSION_PARALLEL_NOT_SUPPORTED 0x0B4
#define CKR_SIGNATURE_INVALID              0x0C0
#define CKR_USER_ALREADY_LOGGED_IN         0x100
#define CKR_USER_NOT_LOGGED_IN             0x101
#define CKR_USER_TYPE_INVALID              0x103
#define CKR_BUFFER_TOO_SMALL               0x150
#define CKR_CRYPTOKI_NOT_INITIALIZED       0x190

#define CKA_CLASS        0x000
#define CKA_LABEL        0x003
#define CKA_KEY_TYPE     0x100
#define CKA_MODULUS_BITS 0x121
#define CKO_PUBLIC_KEY   2
#define CKO_PRIVATE_KEY  3
#define CKK_RSA          0
#define CKM_RSA_PKCS_KEY_PAIR_GEN 0x00
#define CKM_SHA256_RSA_PKCS       0x40
#define CKF_SERIAL_SESSION        0x04
#define CKU_USER                  1

#define SLOT_ID      1
#define MAX_OBJECTS  64
#define MAX_SESSIONS 16
#define MAX_LABEL    64
#define MIN_PIN      4
#define MAX_PIN      32

#pragma pack(push, 1)
typedef struct { uint8_t major, minor; } version_t;
typedef struct {
    char label[32], manufacturerID[32], model[16], serialNumber[16];
    uint32_t flags, maxSessionCount, sessionCount, maxRwSessionCount, maxPinLen, minPinLen,
             totalPublicMemory, freePublicMemory, totalPrivateMemory, freePrivateMemory;
    version_t hardwareVersion, firmwareVersion;
    char utcTime[16];
} token_info_t;
typedef struct { uint32_t type; void *value; uint32_t len; } attribute_t;
typedef struct { uint64_t mechanism; void *parameter; uint64_t parameterLen; } mechanism_t;
#pragma pack(pop)

typedef struct {
    int used;
    uint32_t cls, bits, labelLen;
    char label[MAX_LABEL];
    EVP_PKEY *key;
} object_t;

typedef struct {
    int used, finding;
    uint32_t found[MAX_OBJECTS], foundCount, foundPos;
    uint32_t opKey[2]; /* the key of the C_VerifyInit [0] and C_SignInit [1] operation, or 0 */
} session_t;

/* Handles are indexes; 0 is never used. */
static object_t objects[MAX_OBJECTS + 1];
static session_t sessions[MAX_SESSIONS + 1];
static int initialized, loggedIn;
static char pin[MAX_PIN] = INITIAL_PIN;
static uint32_t pinLen = sizeof INITIAL_PIN - 1;

static int check_session(uint32_t h)
{
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    return h >= 1 && h <= MAX_SESSIONS && sessions[h].used ? CKR_OK : CKR_SESSION_HANDLE_INVALID;
}

/* A private object is there only while the user is logged in. */
static int find_object(uint32_t h, object_t **o)
{
    if (h < 1 || h > MAX_OBJECTS || !objects[h].used) return CKR_OBJECT_HANDLE_INVALID;
    if (objects[h].cls == CKO_PRIVATE_KEY && !loggedIn) return CKR_USER_NOT_LOGGED_IN;
    *o = &objects[h];
    return CKR_OK;
}

/* Copies the attribute's value to buf unless buf is NULL; returns its length, -1 if o has none. */
static int attribute(const object_t *o, uint32_t type, void *buf)
{
    uint32_t number;
    const void *value = &number;
    int len = sizeof number;
    switch (type) {
    case CKA_CLASS: number = o->cls; break;
    case CKA_KEY_TYPE: number = CKK_RSA; break;
    case CKA_MODULUS_BITS: number = o->bits; break;
    case CKA_LABEL: value = o->label; len = o->labelLen; break;
    default: return -1;
    }
    if (buf) memcpy(buf, value, len);
    return len;
}

static attribute_t *lookup(attribute_t *t, uint32_t n, uint32_t type)
{
    for (uint32_t i = 0; i < n; i++)
        if (t[i].type == type) return &t[i];
    return NULL;
}

static int pin_matches(const char *p, uint32_t len)
{
    return len == pinLen && memcmp(p, pin, len) == 0;
}

static void pad(char *field, size_t size, const char *text)
{
    memset(field, ' ', size);
    memcpy(field, text, strlen(text));
}

int C_Initialize(void *reserved)
{
    initialized = 1;
    return CKR_OK;
}

/* Closes every session; the token itself, its login among it, stays as it is. */
int C_Finalize(void *reserved)
{
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    memset(sessions, 0, sizeof sessions);
    initialized = 0;
    return CKR_OK;
}

int C_GetSlotList(int tokenPresent, uint32_t *list, int *count)
{
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    int room = *count;
    *count = 1;
    if (!list) return CKR_OK;
    if (room < 1) return CKR_BUFFER_TOO_SMALL;
    list[0] = SLOT_ID;
    return CKR_OK;
}

int C_GetTokenInfo(int slot, token_info_t *info)
{
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    if (slot != SLOT_ID) return CKR_SLOT_ID_INVALID;
    memset(info, 0xFF, sizeof *info); /* counters not given: CK_UNAVAILABLE_INFORMATION */
    pad(info->label, sizeof info->label, "P11_Demo stand-in token");
    pad(info->manufacturerID, sizeof info->manufacturerID, "stubs/eps2003csp11.c");
    pad(info->model, sizeof info->model, "software token");
    pad(info->serialNumber, sizeof info->serialNumber, "0000000001");
    pad(info->utcTime, sizeof info->utcTime, "");
    info->flags = 0x40D; /* CKF_RNG | CKF_LOGIN_REQUIRED | CKF_USER_PIN_INITIALIZED | CKF_TOKEN_INITIALIZED */
    info->maxSessionCount = info->maxRwSessionCount = MAX_SESSIONS;
    info->sessionCount = 0;
    for (int h = 1; h <= MAX_SESSIONS; h++) info->sessionCount += sessions[h].used;
    info->maxPinLen = MAX_PIN;
    info->minPinLen = MIN_PIN;
    info->hardwareVersion = info->firmwareVersion = (version_t){1, 0};
    return CKR_OK;
}

int C_OpenSession(int slot, int flags, void *application, void *notify, uint32_t *session)
{
    if (!initialized) return CKR_CRYPTOKI_NOT_INITIALIZED;
    if (slot != SLOT_ID) return CKR_SLOT_ID_INVALID;
    if (!(flags & CKF_SERIAL_SESSION)) return CKR_SESSION_PARALLEL_NOT_SUPPORTED;
    for (uint32_t h = 1; h <= MAX_SESSIONS; h++) {
        if (sessions[h].used) continue;
        memset(&sessions[h], 0, sizeof sessions[h]);
        sessions[h].used = 1;
        *session = h;
        return CKR_OK;
    }
    return CKR_SESSION_COUNT;
}

int C_CloseSession(uint32_t h)
{
    int rv = check_session(h);
    if (rv) return rv;
    sessions[h].used = 0;
    return CKR_OK;
}

int C_Login(uint32_t h, uint32_t userType, const char *p, uint32_t len)
{
    int rv = check_session(h);
    if (rv) return rv;
    if (userType != CKU_USER) return CKR_USER_TYPE_INVALID;
    if (loggedIn) return CKR_USER_ALREADY_LOGGED_IN;
    if (!pin_matches(p, len)) return CKR_PIN_INCORRECT;
    loggedIn = 1;
    return CKR_OK;
}

int C_Logout(uint32_t h)
{
    int rv = check_session(h);
    if (rv) return rv;
    if (!loggedIn) return CKR_USER_NOT_LOGGED_IN;
    loggedIn = 0;
    return CKR_OK;
}

int C_SetPIN(uint32_t h, const char *oldPin, uint32_t oldLen, const char *newPin, uint32_t newLen)
{
    int rv = check_session(h);
    if (rv) return rv;
    if (!pin_matches(oldPin, oldLen)) return CKR_PIN_INCORRECT;
    if (newLen < MIN_PIN || newLen > MAX_PIN) return CKR_PIN_LEN_RANGE;
    memcpy(pin, newPin, newLen);
    pinLen = newLen;
    return CKR_OK;
}

/* Each object takes its CKA_LABEL from its own template; the public one names the size. */
int C_GenerateKeyPair(uint32_t h, mechanism_t *m, attribute_t *pub, uint32_t pubCount,
                      attribute_t *priv, uint32_t privCount, uint32_t *hPub, uint32_t *hPriv)
{
    int rv = check_session(h);
    if (rv) return rv;
    if (!loggedIn) return CKR_USER_NOT_LOGGED_IN;
    if (m->mechanism != CKM_RSA_PKCS_KEY_PAIR_GEN) return CKR_MECHANISM_INVALID;
    attribute_t *bits = lookup(pub, pubCount, CKA_MODULUS_BITS);
    attribute_t *labels[2] = {lookup(pub, pubCount, CKA_LABEL), lookup(priv, privCount, CKA_LABEL)};
    if (!bits || bits->len != sizeof(uint32_t)) return CKR_ATTRIBUTE_VALUE_INVALID;
    uint32_t spare[2], found = 0;
    for (uint32_t o = 1; o <= MAX_OBJECTS && found < 2; o++)
        if (!objects[o].used) spare[found++] = o;
    if (found < 2) return CKR_DEVICE_MEMORY;
    for (int i = 0; i < 2; i++)
        if (labels[i] && labels[i]->len > MAX_LABEL) return CKR_ATTRIBUTE_VALUE_INVALID;

    EVP_PKEY *key = EVP_PKEY_Q_keygen(NULL, NULL, "RSA", (size_t)*(uint32_t *)bits->value);
    if (!key) return CKR_FUNCTION_FAILED;
    EVP_PKEY_up_ref(key);
    for (int i = 0; i < 2; i++) {
        object_t *o = &objects[spare[i]];
        memset(o, 0, sizeof *o);
        o->used = 1;
        o->cls = i ? CKO_PRIVATE_KEY : CKO_PUBLIC_KEY;
        o->bits = *(uint32_t *)bits->value;
        o->key = key;
        if (labels[i]) memcpy(o->label, labels[i]->value, o->labelLen = labels[i]->len);
    }
    *hPub = spare[0];
    *hPriv = spare[1];
    return CKR_OK;
}

int C_DestroyObject(uint32_t h, uint32_t hObject)
{
    object_t *o;
    int rv = check_session(h);
    if (rv || (rv = find_object(hObject, &o))) return rv;
    EVP_PKEY_free(o->key);
    memset(o, 0, sizeof *o);
    return CKR_OK;
}

int C_GetAttributeValue(uint32_t h, uint32_t hObject, attribute_t *t, uint32_t count)
{
    object_t *o;
    int rv = check_session(h);
    if (rv || (rv = find_object(hObject, &o))) return rv;
    for (uint32_t i = 0; i < count; i++) {
        int len = attribute(o, t[i].type, NULL);
        if (len < 0 || (t[i].value && t[i].len < (uint32_t)len)) {
            rv = len < 0 ? CKR_ATTRIBUTE_TYPE_INVALID : CKR_BUFFER_TOO_SMALL;
            t[i].len = (uint32_t)-1;
            continue;
        }
        if (t[i].value) attribute(o, t[i].type, t[i].value);
        t[i].len = len;
    }
    return rv;
}

/* An object matches when it has every attribute of the template with the same value. */
int C_FindObjectsInit(uint32_t h, attribute_t *t, uint32_t count)
{
    int rv = check_session(h);
    if (rv) return rv;
    session_t *s = &sessions[h];
    s->foundCount = s->foundPos = 0;
    for (uint32_t hObject = 1; hObject <= MAX_OBJECTS; hObject++) {
        object_t *o;
        char value[MAX_LABEL];
        uint32_t i = 0;
        if (find_object(hObject, &o)) continue;
        for (; i < count; i++) {
            int len = attribute(o, t[i].type, value);
            if (len < 0 || (uint32_t)len != t[i].len || memcmp(value, t[i].value, len)) break;
        }
        if (i == count) s->found[s->foundCount++] = hObject;
    }
    s->finding = 1;
    return CKR_OK;
}

int C_FindObjects(uint32_t h, uint32_t *found, uint32_t max, uint32_t *count)
{
    int rv = check_session(h);
    if (rv) return rv;
    session_t *s = &sessions[h];
    if (!s->finding) return CKR_OPERATION_NOT_INITIALIZED;
    for (*count = 0; *count < max && s->foundPos < s->foundCount; ) found[(*count)++] = s->found[s->foundPos++];
    return CKR_OK;
}

int C_FindObjectsFinal(uint32_t h)
{
    int rv = check_session(h);
    if (rv) return rv;
    if (!sessions[h].finding) return CKR_OPERATION_NOT_INITIALIZED;
    sessions[h].finding = 0;
    return CKR_OK;
}

/* Begins the operation of a key of class cls: verifying with a public key, signing with a private one. */
static int begin(uint32_t h, const mechanism_t *m, uint32_t hKey, uint32_t cls)
{
    object_t *o;
    int rv = check_session(h);
    if (rv) return rv;
    if (m->mechanism != CKM_SHA256_RSA_PKCS) return CKR_MECHANISM_INVALID;
    if ((rv = find_object(hKey, &o))) return rv;
    if (o->cls != cls) return CKR_KEY_FUNCTION_NOT_PERMITTED;
    sessions[h].opKey[cls - CKO_PUBLIC_KEY] = hKey;
    return CKR_OK;
}

/* The key of the operation that begin() started in this session for class cls. */
static int operation_key(uint32_t h, uint32_t cls, EVP_PKEY **key)
{
    object_t *o;
    int rv = check_session(h);
    if (rv) return rv;
    uint32_t *op = &sessions[h].opKey[cls - CKO_PUBLIC_KEY];
    if (!*op) return CKR_OPERATION_NOT_INITIALIZED;
    if ((rv = find_object(*op, &o))) *op = 0;
    else *key = o->key;
    return rv;
}

int C_SignInit(uint32_t h, mechanism_t *m, uint32_t hKey)
{
    return begin(h, m, hKey, CKO_PRIVATE_KEY);
}

/* SHA-256 and PKCS#1 v1.5. A NULL signature asks for the length and leaves the operation on. */
int C_Sign(uint32_t h, const uint8_t *data, uint32_t dataLen, uint8_t *signature, uint32_t *signatureLen)
{
    EVP_PKEY *key;
    int rv = operation_key(h, CKO_PRIVATE_KEY, &key);
    if (rv) return rv;
    size_t size = EVP_PKEY_get_size(key);
    uint32_t room = *signatureLen;
    *signatureLen = size;
    if (!signature) return CKR_OK;
    if (room < size) return CKR_BUFFER_TOO_SMALL;
    sessions[h].opKey[CKO_PRIVATE_KEY - CKO_PUBLIC_KEY] = 0;
    EVP_MD_CTX *ctx = EVP_MD_CTX_new();
    int ok = EVP_DigestSignInit(ctx, NULL, EVP_sha256(), NULL, key) == 1
          && EVP_DigestSign(ctx, signature, &size, data, dataLen) == 1;
    EVP_MD_CTX_free(ctx);
    *signatureLen = size;
    return ok ? CKR_OK : CKR_FUNCTION_FAILED;
}

int C_VerifyInit(uint32_t h, mechanism_t *m, uint32_t hKey)
{
    return begin(h, m, hKey, CKO_PUBLIC_KEY);
}

int C_Verify(uint32_t h, const uint8_t *data, uint32_t dataLen, const uint8_t *signature, uint32_t signatureLen)
{
    EVP_PKEY *key;
    int rv = operation_key(h, CKO_PUBLIC_KEY, &key);
    if (rv) return rv;
    sessions[h].opKey[0] = 0;
    EVP_MD_CTX *ctx = EVP_MD_CTX_new();
    int ok = EVP_DigestVerifyInit(ctx, NULL, EVP_sha256(), NULL, key) == 1
          && EVP_DigestVerify(ctx, signature, signatureLen, data, dataLen) == 1;
    EVP_MD_CTX_free(ctx);
    return ok ? CKR_OK : CKR_SIGNATURE_INVALID;
}
