/*
 * Stand-in for the native client core (libhzclient) that the SDK imports in Module1 and
 * NativeApi, and for what stands behind it: the broker, the update service and the USB devices
 * and drives of a session. It is not the real core: it keeps its state in memory, touches no
 * network, answers each call from its input and logs a line for each call it serves.
 *
 * A server's address names the user, the broker host and an optional item to launch,
 * "user@host/Item", with flags after '?' ("saml", "ws1", "titan"). The update service reads the
 * key=value manifest at the path or file:// URL that the update URL names. Two calls of its own,
 * HzStubBrokerOffer and HzStubBrokerSend, let tests and the example play the broker's part.
 *
 * Every native object starts with an obj header. A 16-byte block is {object, unused} and is
 * copied and released like a shared pointer; an object whose last block is released drops its
 * callbacks. Objects are never freed, so a late call cannot touch freed memory.
 */
#include <stdarg.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* HzEvent: the same order as the C# enum. */
enum {
    Connecting, Connected, Handoff, ConnectionFailed, AuthenticationRequired, Authenticating,
    AuthenticationFailed, LoggedIn, Loaded, IconReady, AllIconsReady, Locked, Unlocking, Unlocked,
    GetAuthStatusDone, Launching, LaunchFailed, LaunchDone, PrelaunchFailed, IdleTimeoutWarning,
    IdleTimeout, Disconnected, SessionCreated, SessionDisconnected, SessionReconnected,
    SessionConnected, SessionShowMessageAfterConnect, SessionLoggedOff, SessionLogoffCancel,
    SessionLogoffFail, SessionConnectFail, SessionLogoffForceByAgent, SessionTrueSSOUnlock,
    SessionEnded, BrokerSessionTimeoutWarning, BrokerSessionTimeout, ShortcutsInstalled,
    ShortcutsUninstalled, LoggingOut, LogoutRequired, LoggedOut, SessionReceivedContent,
    SessionAuthorised, SessionSharingState, SessionFileTransferBegin, SessionFileTransferEnd,
    AppAssociationRegistered, AppAssociationUnregistered, SmartCardRemoved, IdleTimedOut,
    SkipClosingSessions, LaunchSwitchProtocol, LaunchRetry, BrokerErrorConfiguration,
    BrokerErrorKillSession, BrokerErrorNotAuthenticated, BrokerErrorNotEntitled,
    ServerErrorNotInCompliance, ErrorWarning, ErrorGeneral, SessionMediaStreamConfig,
    SessionMediaNegotiationEvent, CertificateError, TunnelGeneralError, TunnelDisconnected,
    TunnelNetworkInterrupted, TunnelSocketError, TunnelAttemptClientTLS, TunnelReconnectDisallowed,
    SessionBroken, PartnerAppLaunchRequest, SyncedAppStateChanged, ScreencastStateChanged,
    ScreencastAdvertise, EmbeddedPageEvent, RtanSessionStateChanged, SynctakNotification,
    SynctakEnableChanged, SynctakPlatformStateChanged, FileInstallInfoAllReady, FileInstallDone,
    FileInstallAllDone
};
/* HzCdsEvent, HzLogLevel, HzCertificateState and the device states, as in C#. */
enum { UPDATE_CHECK, DOWNLOAD_BEGIN, DOWNLOAD_PROGRESS, DOWNLOAD_END, DOWNLOAD_CANCEL,
       VERIFY_PROGRESS, UNINSTALL_BEGIN, UNINSTALL_PROGRESS, INSTALL_BEGIN, INSTALL_PROGRESS, ABORT };
enum { LOG_TRACE, LOG_DEBUG, LOG_INFO, LOG_WARNING, LOG_ERROR };
enum { CERT_UNKNOWN, CERT_VALID, CERT_INVALID };
enum { DEVICE_DISCONNECTED, DEVICE_CONNECTED };

#define MAX_ITEMS 32

typedef struct obj obj;
typedef struct reg { struct reg *next; obj *owner; void *fn; void *client; } reg;
struct obj { int refs; reg *regs; };
typedef struct { obj *object; void *unused; } block16;
typedef int (*event_fn)(block16 *self, int event, void *args, uint64_t size, void *client);
typedef void (*log_fn)(const char *source, int level, const char *message);

typedef struct device { obj h; const char *kind; char *name; int state; } device;
typedef struct server server;
typedef struct session { obj h; server *srv; block16 usb[MAX_ITEMS], drives[MAX_ITEMS]; bool ended; } session;
struct server {
    obj h; server *next; char *address; char user[128], host[128], item[128], token[300];
    bool connected, authenticating, logged_in, pending, failed, locked, unlocking, shortcuts;
    int cert;
};
typedef struct updater {
    obj h; char *url; bool found, aborted;
    char *fields[6]; /* CdsNewVersion: ProductName ... LearnMoreLink */
} updater;

static obj g_logger;
static server *g_servers;
static char *g_items, *g_usb, *g_drives; /* what the broker offers, comma-separated */
static int g_logins;

static void hzlog(const char *source, int level, const char *format, ...)
{
    char text[600];
    va_list args;
    va_start(args, format);
    vsnprintf(text, sizeof text, format, args);
    va_end(args);
    for (reg *r = g_logger.regs, *next; r; r = next) {
        next = r->next;
        ((log_fn)r->fn)(source, level, text);
    }
}

static void emit(obj *o, int event, void *args, uint64_t size)
{
    block16 self = { o, NULL };
    for (reg *r = o->regs, *next; r; r = next) {
        next = r->next;
        ((event_fn)r->fn)(&self, event, args, size, r->client);
    }
}

static void orphan(obj *o)
{
    for (reg *r = o->regs; r; r = r->next)
        r->owner = NULL;
    o->regs = NULL;
}

static block16 *new_block(obj *o)
{
    block16 *b = calloc(1, sizeof *b);
    b->object = o;
    o->refs++;
    return b;
}

/* Splits list at sep into at most max new strings; the caller frees them. */
static int split(const char *list, char sep, char **out, int max)
{
    int n = 0;
    for (const char *p = list; p && *p && n < max; ) {
        const char *end = strchr(p, sep);
        out[n++] = strndup(p, end ? (size_t)(end - p) : strlen(p));
        p = end ? end + 1 : NULL;
    }
    return n;
}

static void free_all(char **items, int n)
{
    while (n-- > 0) {
        memset(items[n], 0, strlen(items[n]));
        free(items[n]);
    }
}

static bool listed(const char *list, const char *name)
{
    char *items[MAX_ITEMS];
    int n = split(list, ',', items, MAX_ITEMS);
    bool found = false;
    for (int i = 0; i < n; i++)
        found |= strcmp(items[i], name) == 0;
    free_all(items, n);
    return found;
}

static char *dup_or_null(const char *text)
{
    return text ? strdup(text) : NULL;
}

/* ---- blocks, callbacks, logger ---- */

block16 *CopyBlock16(block16 *b) { return new_block(b->object); }

void ReleaseBlock16(block16 *b)
{
    obj *o = b->object;
    free(b);
    if (--o->refs == 0)
        orphan(o);
}

void *AddEventCallback(obj *o, void *fn, void *client)
{
    reg *r = calloc(1, sizeof *r);
    r->owner = o;
    r->fn = fn;
    r->client = client;
    r->next = o->regs;
    o->regs = r;
    return r;
}

void RemoveEventCallback(reg *r)
{
    if (r->owner) {
        reg **p = &r->owner->regs;
        while (*p != r)
            p = &(*p)->next;
        *p = r->next;
    }
    free(r);
}

void *GetLoggerInstance(void) { return &g_logger; }

void ReleaseLogger(obj *logger)
{
    hzlog("logger", LOG_INFO, "logger released");
    orphan(logger);
}

/* Releases what the first 8 bytes of a 64-byte block or buffer hold. */
void azi(void **block) { free(*block); *block = NULL; }
void axg(void **buffer) { free(*buffer); *buffer = NULL; }

/* ---- the broker's part, played by tests and the example ---- */

void HzStubBrokerOffer(const char *items, const char *usb, const char *drives)
{
    free(g_items), free(g_usb), free(g_drives);
    g_items = strdup(items ? items : "");
    g_usb = strdup(usb ? usb : "");
    g_drives = strdup(drives ? drives : "");
    hzlog("broker", LOG_INFO, "offers items [%s], USB devices [%s], drives [%s]", g_items, g_usb, g_drives);
}

/* Builds the event's payload from text, text2 and number, delivers it, then wipes it. */
static void deliver(server *s, int event, const char *text, const char *text2, int number)
{
    char *a = dup_or_null(text), *b = dup_or_null(text2), *keys[MAX_ITEMS], *values[MAX_ITEMS];
    int n = 0;
    union {
        struct { char *a, *b; } two;
        struct { char *a; int n; } text_number;
        struct { char *a; int n; char *b; } three;
        struct { char **keys, **values; int n; } shortcuts;
        struct { char *a; char **values; int n; } extensions;
    } p;
    void *args = &p;
    switch (event) {
    case SessionTrueSSOUnlock: case LaunchSwitchProtocol: case PartnerAppLaunchRequest:
        p.two.a = a, p.two.b = b;
        break;
    case BrokerSessionTimeoutWarning: case LaunchRetry:
        p.text_number.a = a, p.text_number.n = number;
        break;
    case CertificateError:
        s->cert = number;
        /* fall through */
    case FileInstallDone:
        p.three.a = a, p.three.n = number, p.three.b = b;
        break;
    case ShortcutsInstalled: /* text: "key=shortcut;key=shortcut" */
        s->shortcuts = true;
        n = split(text, ';', keys, MAX_ITEMS);
        for (int i = 0; i < n; i++) {
            char *eq = strchr(keys[i], '=');
            values[i] = eq ? (*eq = 0, eq + 1) : keys[i] + strlen(keys[i]);
        }
        p.shortcuts.keys = keys, p.shortcuts.values = values, p.shortcuts.n = n;
        break;
    case ShortcutsUninstalled:
        s->shortcuts = false;
        args = NULL;
        break;
    case AppAssociationRegistered: case AppAssociationUnregistered: /* text2: "ext,ext" */
        n = split(text2, ',', values, MAX_ITEMS);
        p.extensions.a = a, p.extensions.values = values, p.extensions.n = n;
        break;
    default:
        args = a;
    }
    hzlog("broker", LOG_INFO, "sends event %d to %s", event, s->address);
    emit(&s->h, event, args, args == a ? (a ? strlen(a) + 1 : 0) : sizeof p);
    memset(&p, 0, sizeof p);
    if (event == ShortcutsInstalled)
        free_all(keys, n);
    else if (n)
        free_all(values, n);
    free_all(&a, a ? 1 : 0);
    free_all(&b, b ? 1 : 0);
}

void HzStubBrokerSend(const char *address, int event, const char *text, const char *text2, int number)
{
    for (server *s = g_servers; s; s = s->next)
        if (s->h.refs && strcmp(s->address, address) == 0)
            deliver(s, event, text, text2, number);
}

/* ---- server ---- */

#define SERVE(s) hzlog("server", LOG_INFO, "%s %s", __func__, (s)->address)

static void emit_text(server *s, int event, const char *text)
{
    emit(&s->h, event, (void *)text, strlen(text) + 1);
}

static bool flag(server *s, const char *name)
{
    const char *options = strchr(s->address, '?');
    return options && strstr(options, name);
}

block16 *CreateServer(const char *address)
{
    server *s = calloc(1, sizeof *s);
    const char *at = strchr(address, '@'), *rest = at ? at + 1 : address;
    size_t host = strcspn(rest, "/?");
    s->address = strdup(address);
    snprintf(s->user, sizeof s->user, "%.*s", at ? (int)(at - address) : 0, address);
    snprintf(s->host, sizeof s->host, "%.*s", (int)host, rest);
    if (rest[host] == '/')
        snprintf(s->item, sizeof s->item, "%.*s", (int)strcspn(rest + host + 1, "?"), rest + host + 1);
    s->pending = s->item[0] != 0;
    s->next = g_servers;
    g_servers = s;
    SERVE(s);
    return new_block(&s->h);
}

/* The state getters, each logged at trace level. */
#define GETTER(type, name, value) \
    type name(server *s) { hzlog("server", LOG_TRACE, "%s %s", #name, s->address); return (value); }

static char *signed_in_user(server *s)
{
    static char user[260];
    snprintf(user, sizeof user, "%s@%s", s->user, s->host);
    return user;
}

GETTER(bool, IsAnonymousAuthenticated, s->logged_in && !s->user[0])
GETTER(bool, IsSAMLAuthenticated, s->logged_in && flag(s, "saml"))
GETTER(bool, IsLoggedIn, s->logged_in)
GETTER(bool, HasPendingLaunches, s->pending)
GETTER(bool, IsLaunchingFailed, s->failed)
GETTER(bool, IsWs1Mode, flag(s, "ws1"))
GETTER(bool, IsTitanMode, flag(s, "titan"))
GETTER(bool, IsReauthAvailable, s->token[0] != 0)
GETTER(bool, IsShortcutsConfigured, s->shortcuts)
GETTER(int, GetCertificateState, s->cert)
GETTER(const char *, GetSignedInUser, s->logged_in ? signed_in_user(s) : NULL)
GETTER(const char *, GetSignedInUserName, s->logged_in ? s->user : NULL)
GETTER(const char *, GetRefreshToken, s->token[0] ? s->token : NULL)

bool Connect(server *s)
{
    SERVE(s);
    emit(&s->h, Connecting, NULL, 0);
    if (!s->host[0]) {
        char message[300];
        snprintf(message, sizeof message, "no broker host in address '%s'", s->address);
        hzlog("server", LOG_ERROR, "%s", message);
        emit_text(s, ConnectionFailed, message);
        return false;
    }
    s->connected = true;
    s->cert = CERT_VALID;
    emit(&s->h, Connected, NULL, 0);
    s->authenticating = true;
    struct { const char *user, *domain; } info = { s->user, s->host };
    emit(&s->h, AuthenticationRequired, &info, sizeof info);
    return true;
}

void AuthenticationCanceled(server *s)
{
    SERVE(s);
    s->authenticating = false;
    s->logged_in = false;
}

static void launch(server *s)
{
    hzlog("broker", LOG_INFO, "launches '%s' for '%s'", s->item, s->user);
    if (!listed(g_items, s->item)) {
        char message[300];
        snprintf(message, sizeof message, "'%s' is not offered to '%s'", s->item, s->user);
        s->failed = true;
        emit_text(s, LaunchFailed, message);
        return;
    }
    struct { const char *name; } entitlement = { s->item };
    block16 item = { (obj *)&entitlement, NULL };
    emit(&s->h, Launching, &item, sizeof item);

    session *x = calloc(1, sizeof *x);
    char *names[MAX_ITEMS];
    x->srv = s;
    x->h.refs = 1; /* the server's */
    for (int d = 0; d < 2; d++) {
        int n = split(d ? g_drives : g_usb, ',', names, MAX_ITEMS);
        for (int i = 0; i < n; i++) {
            device *dev = calloc(1, sizeof *dev);
            dev->kind = d ? "drive" : "usb";
            dev->name = names[i];
            dev->h.refs = 1; /* the session's */
            (d ? x->drives : x->usb)[i].object = &dev->h;
        }
    }
    block16 created = { &x->h, NULL };
    emit(&s->h, SessionCreated, &created, sizeof created);
    emit(&s->h, SessionConnected, NULL, 0);
    s->pending = s->failed = false;
    emit(&s->h, LaunchDone, NULL, 0);
}

bool ContinueAuthentication(server *s)
{
    SERVE(s);
    if (!s->authenticating) {
        emit_text(s, AuthenticationFailed, "no authentication is in progress");
        return false;
    }
    s->authenticating = false;
    emit(&s->h, Authenticating, NULL, 0);
    s->logged_in = true;
    snprintf(s->token, sizeof s->token, "%s@%s#%d", s->user, s->host, ++g_logins);
    emit(&s->h, LoggedIn, NULL, 0);
    if (s->pending)
        launch(s);
    return true;
}

void RetryLaunch(server *s)
{
    SERVE(s);
    if (s->pending && s->logged_in)
        launch(s);
}

void CancelLaunchItemConnect(server *s)
{
    SERVE(s);
    s->pending = s->failed = false;
}

static bool signed_in(server *s)
{
    if (!s->logged_in)
        emit_text(s, BrokerErrorNotAuthenticated, "not signed in");
    return s->logged_in;
}

void RefreshLaunchItemList(server *s)
{
    SERVE(s);
    if (signed_in(s))
        emit_text(s, Loaded, g_items ? g_items : "");
}

void DownloadAllIcons(server *s)
{
    SERVE(s);
    if (!signed_in(s))
        return;
    char *items[MAX_ITEMS];
    int n = split(g_items, ',', items, MAX_ITEMS);
    for (int i = 0; i < n; i++)
        emit_text(s, IconReady, items[i]);
    free_all(items, n);
    emit(&s->h, AllIconsReady, NULL, 0);
}

void LockSSO(server *s)
{
    SERVE(s);
    s->locked = true;
    emit(&s->h, Locked, NULL, 0);
}

/* A handler of Unlocking may call CancelUnlockSSO: the server then stays locked. */
bool UnlockSSO(server *s)
{
    SERVE(s);
    if (!s->locked)
        return false;
    s->unlocking = true;
    emit(&s->h, Unlocking, NULL, 0);
    if (!s->unlocking)
        return false;
    s->unlocking = s->locked = false;
    emit(&s->h, Unlocked, NULL, 0);
    return true;
}

void CancelUnlockSSO(server *s)
{
    SERVE(s);
    s->unlocking = false;
}

void RequestGetAuthStatus(server *s)
{
    SERVE(s);
    emit(&s->h, GetAuthStatusDone, NULL, 0);
}

bool Disconnect(server *s, bool fullyLogout)
{
    SERVE(s);
    if (!s->connected)
        return false;
    if (fullyLogout && s->logged_in) {
        emit(&s->h, LoggingOut, NULL, 0);
        s->token[0] = 0;
        s->logged_in = false;
        emit(&s->h, LoggedOut, NULL, 0);
    }
    s->connected = s->logged_in = s->authenticating = false;
    emit(&s->h, Disconnected, NULL, 0);
    return true;
}

/* ---- session and its devices ---- */

static block16 *nth_device(block16 *devices, int index)
{
    return index >= 0 && index < MAX_ITEMS && devices[index].object ? &devices[index] : NULL;
}

block16 *GetSessionUsbDevice(session *x, int index) { return nth_device(x->usb, index); }
block16 *GetSessionStorageDrive(session *x, int index) { return nth_device(x->drives, index); }

void DisconnectSession(session *x)
{
    SERVE(x->srv);
    if (x->ended)
        return;
    x->ended = true;
    block16 ended = { &x->h, NULL };
    emit(&x->srv->h, SessionEnded, &ended, sizeof ended);
}

/* No window system here: the session object stands for its remote window. */
void *AttachSessionWindow(session *x, void *parent)
{
    hzlog("session", LOG_INFO, "remote window put into %p", parent);
    return x;
}

static int device_state(device *d)
{
    hzlog(d->kind, LOG_DEBUG, "state of '%s': %d", d->name, d->state);
    return d->state;
}

/* False when the device is already in that state. */
static bool set_state(device *d, int state)
{
    hzlog(d->kind, LOG_INFO, "%s '%s'", state == DEVICE_CONNECTED ? "connect" : "disconnect", d->name);
    if (d->state == state)
        return false;
    d->state = state;
    emit(&d->h, state == DEVICE_CONNECTED ? Connected : Disconnected, NULL, 0);
    return true;
}

int bky(device *d) { return device_state(d); }
bool bkz(device *d) { return set_state(d, DEVICE_CONNECTED); }
bool bla(device *d) { return set_state(d, DEVICE_DISCONNECTED); }
int blb(device *d) { return device_state(d); }
bool blc(device *d) { return set_state(d, DEVICE_CONNECTED); }
bool bld(device *d) { return set_state(d, DEVICE_DISCONNECTED); }

/* ---- update service ---- */

block16 *EdsCreateUpdateManager(const char *url)
{
    updater *u = calloc(1, sizeof *u);
    u->url = strdup(url ? url : "");
    hzlog("updater", LOG_INFO, "update manager for '%s'", u->url);
    return new_block(&u->h);
}

void EdsCheckForUpdate(updater *u)
{
    static const char *keys[6] = { "ProductName", "MarketVersion", "BuildVersion", "BuildNumber", "WhatIsNew", "LearnMoreLink" };
    const char *path = strncmp(u->url, "file://", 7) == 0 ? u->url + 7 : u->url;
    FILE *manifest = fopen(path, "r");
    char line[1024];
    u->found = manifest != NULL;
    while (manifest && fgets(line, sizeof line, manifest)) {
        char *eq = strchr(line, '=');
        line[strcspn(line, "\r\n")] = 0;
        for (int i = 0; eq && i < 6; i++)
            if ((size_t)(eq - line) == strlen(keys[i]) && strncmp(line, keys[i], strlen(keys[i])) == 0)
                free(u->fields[i]), u->fields[i] = strdup(eq + 1);
    }
    if (manifest)
        fclose(manifest);
    hzlog("updater", LOG_INFO, "check '%s': %s", path, u->found ? "new version" : "no manifest");
    emit(&u->h, UPDATE_CHECK, NULL, 0);
}

void *EdsGetNewVersion(updater *u) { return u->found ? u->fields : NULL; }

/* Reports progress in steps up to 100; false when aborted on the way. */
static bool steps(updater *u, int event)
{
    for (int progress = 25; progress <= 100; progress += 25) {
        emit(&u->h, event, &progress, sizeof progress);
        if (u->aborted)
            return false;
    }
    return true;
}

void EdsDownloadUpdatePackage(updater *u)
{
    hzlog("updater", LOG_INFO, "download from '%s'", u->url);
    u->aborted = false;
    if (u->found)
        emit(&u->h, DOWNLOAD_BEGIN, NULL, 0);
    emit(&u->h, u->found && steps(u, DOWNLOAD_PROGRESS) ? DOWNLOAD_END : DOWNLOAD_CANCEL, NULL, 0);
}

/* Verifies the package, removes the old version, installs the new one. */
void EdsInstallUpdatePackage(updater *u)
{
    hzlog("updater", LOG_INFO, "install from '%s'", u->url);
    u->aborted = false;
    if (!u->found || !steps(u, VERIFY_PROGRESS))
        return;
    emit(&u->h, UNINSTALL_BEGIN, NULL, 0);
    if (!steps(u, UNINSTALL_PROGRESS))
        return;
    emit(&u->h, INSTALL_BEGIN, NULL, 0);
    steps(u, INSTALL_PROGRESS);
}

void EdsAbortUpdateProgress(updater *u)
{
    hzlog("updater", LOG_INFO, "abort");
    u->aborted = true;
    emit(&u->h, ABORT, NULL, 0);
}
