/*
 * Stand-in for the game service's native plugin "ngserv": it exports every function that
 * 001_part imports with DllImport("ngserv"), with the same C types (bool = 4-byte int, strings
 * returned as malloc'd copies that the runtime frees, never null). It plays the service as
 * reachable, without any network: login succeeds (the user gets client id 1, an id and the alias
 * "Player" on that network), the version check answers valid (invalid while the file
 * version_invalid exists), incentive offers initialise, and the friend list comes from a file.
 *
 * Replies are queued at request time and sent one per NGS_Update as the message
 * <code char><value char> (value 1 = success, 2 = failure; for 0x28 the login flow event) through
 * UnitySendMessage to the object and method named by NGS_SetCallBackHandler. NGSNotify_* and the
 * other detail getters (caches, response data, current file name, payload) report the message
 * sent last. Login flow events (0x28) are sent only while CNGSLoginFlow runs. The inbox is read at
 * login and then every message poll period (120000 ms unless set), but not while CNGSLoginFlow runs:
 * a read due then (the one at login too) waits until the flow has ended; new envelopes send 0x1a.
 * NGS_Init starts a new run: no user, no replies or requests pending, default poll period.
 *
 * Files, under <persistentDataPath>/ngserv (persistentDataPath = $GAME_DATA_PATH, else "data" in
 * the working folder):
 *   <clientId>/<file>               profile files of the device (clientId -1 = anonymous user)
 *   server/<clientId>/profile       profile attributes saved to the service
 *   server/<clientId>/content/<n>   content files (uploads and file-backed profile data)
 *   server/<clientId>/inbox         messages and gifts sent to that user
 *   server/<clientId>/invites       invitations sent (and whether their incentive was rewarded)
 *   server/<clientId>/nickname      the nickname sent with UpdateUserInfo
 *   notifications                   local notifications scheduled and not yet fired or cancelled
 *   push                            a push notification's payload, provided by a run: the game is started
 *                                   by it (0x1f with value 1 at the first NGS_Update); read and removed
 *   friends.json                    the friend list, provided by a run
 *   version_invalid                 provided by a run (any content): the client version is invalid
 *   upload_refused                  provided by a run (any content): file-backed profile uploads
 *                                   fail to start (the request answers false, no reply)
 *   cdn/<uri>                       files of the download server, provided by a run; a direct
 *                                   download of <uri> is copied to cache/<name> (absent: it fails
 *                                   and leaves the queue without completing)
 * Attribute files (profile, device profile files, file-backed content) hold one attribute per
 * line: name TAB data type TAB collection type TAB value (strings with \\ \t \n \r escaped,
 * base64 data as base64 text). Lines of the other files are also tab-separated.
 *
 * friends.json: an array of objects, parsed by hand (one level, no nested objects):
 *   [{"id":2,"name":"Ann"}, {"id":3,"name":"Bob","sn":2,"snid":"200003"}, {"name":"Cid"}]
 *   id    the friend's client id on the service; > 0 means the friend plays the game and is in
 *         the friend list, 0 or absent means only a friend on the social network (invitable);
 *   name  nickname and alias; sn: social network type (default 2 = FACEBOOK);
 *   snid  id on that network (default sn followed by the id in 5 digits, e.g. "200002";
 *         the name when there is no id). The local user's id on network sn is sn + "00001".
 * The friend lists keep the file's order.
 * Data of a friend (profile attributes, content files) is read from server/<friend id>/.
 */
#include <dirent.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

extern void UnitySendMessage(const char *obj, const char *method, const char *msg);

/* CNGSLoginFlow.EventID values sent with message 0x28 (001_part/src/CNGSLoginFlow.cs) */
#define EV_SUCCESS              1	/* Success = LOGIN_EVENT */
#define EV_LOGIN                1
#define EV_VERSION_VALID        7	/* VersionSuccess = VERSION_VALID_EVENT */
#define EV_VERSION_INVALID      8	/* VersionInvalid = VERSION_INVALID_EVENT */
#define EV_LOGOUT               14
#define EV_FRIENDS_LIST_UPDATED 17

/* message codes: the index into CNGS.NotifyHandler's table */
#define M_CONTENT_UPLOADED   0x01
#define M_CONTENT_DELETED    0x02
#define M_CONTENT_SELF       0x03
#define M_CONTENT_FRIEND     0x04
#define M_POST_MESSAGE       0x05
#define M_ACHIEVEMENT        0x07
#define M_SCORE              0x08
#define M_LOGIN              0x09
#define M_LOGOUT             0x0a
#define M_FRIEND_LIST        0x0d
#define M_RANDOM_LIST        0x0e
#define M_VERSION_INVALID    0x14
#define M_VERSION_SUCCESS    0x15
#define M_OFFERS             0x17
#define M_SEND_INVITE        0x18
#define M_INCENTIVE          0x19
#define M_RECEIVED_ENVELOPE  0x1a
#define M_POST_ENVELOPE      0x1b
#define M_LOCAL_NOTIFICATION 0x1e
#define M_PUSH_NOTIFICATION  0x1f
#define M_LOAD_FROM_SERVER   0x21
#define M_SAVE_TO_SERVER     0x22
#define M_LOAD_FRIEND_DATA   0x23
#define M_RESOLVE_CONFLICTS  0x24
#define M_PROFILE_UPLOADED   0x25
#define M_PROFILE_DOWNLOADED 0x26
#define M_PROFILE_FRIEND     0x27
#define M_LOGIN_FLOW         0x28
#define OK   1
#define FAIL 2

enum { T_STRING, T_UINT8, T_UINT16, T_UINT32, T_UINT64, T_INT8, T_INT16, T_INT32, T_INT64, T_BASE64 };
enum { SN_FACEBOOK = 2, NSN = 7 };
enum { ENV_GIFT = 40, SUB_TEXT = 3, SUB_GIFT = 5 };
enum { CMS_UPLOADING, CMS_DOWNLOADING, CMS_DELETING, CMS_IDLE, CMS_LOCK };
enum { GOFFER_SUCCESS = 0, GOFFER_ERROR_UNINITIALIZED = 1, GOFFER_ERROR_INVALID_USER = 2, GOFFER_ERROR_INVALID_OFFER_ID = 4,
	GOFFER_ERROR_NO_QUEUED_INVITES = 6, GOFFER_ERROR_FRIEND_PREVIOUSLY_INVITED = 8 };

#define ALIAS           "Player"
#define OFFER_ID        38
#define OFFER_SHORT     "Invite your friends"
#define OFFER_LONG      "Invite your friends to play and earn coins for every invitation and every friend who starts playing."
#define INVITE_QUANTITY 5
#define INSTALL_QUANTITY 10
#define INCENTIVE_UNIT  "coins"
#define QUEUED_INVITES_LIMIT 20
#define POLL_PERIOD     120000
#define PATHN 2048

typedef long long ll;

typedef struct attr { char *name; int type, coll; ll num; unsigned char *data; int len; } attr;
typedef struct { attr **a; int n; } alist;
typedef struct user { int id, sn, seen; char nick[128], snid[128]; } user;
typedef struct { user **u; int n; } ulist;
typedef struct msg {
	struct msg *next;
	int idx, val, code, sn, sender;
	char *text;			/* NGSNotify_message, payload, current file name */
	alist attrs; int *types, ntypes; user *friend_;
	unsigned char *data; int len;
} msg;
typedef struct { ll id, sc, hc, xp, iq, it; int env, sub, sender; char *nick, *text; } envelope;
typedef struct { int sn, rewarded; char snid[128]; } invite;
typedef struct { ll at; char *text, *action; } notification;
typedef struct { char *name, *uri, *path; int type; } download;

static char root[PATHN];
static int game_id, flow_running, flow_sn = -1, locked, notifications_on = 1;
static unsigned poll_period = POLL_PERIOD;
static double poll_ms;
static char client_version[64], server_url[512], goffer_url[512], handler_obj[256], handler_method[256];
static struct timeval start_time;

static user me = { -1, -1 }, none;
static int logged[NSN];
static user *friends[512];
static int nfriends;
static ulist friend_list, random_list;
static user socials[9];		/* one per SocialNetworkType -2..6; sn is the network */

static msg *qhead, **qtail = &qhead, cur;
static alist cache_attrs;
static int *cache_types, cache_ntypes;
static user *cache_friend;

static envelope *inbox;
static int ninbox, acks;
static ll announced, msg_seq;
static invite *invites;
static int ninvites, offers_ready, offer_index = -1, *incentives, nincentives;
static invite *queued;
static int nqueued;
static notification *notes;
static int nnotes;
static download *downloads[2];	/* RequestList: 0 completed, 1 queued */
static int ndownloads[2], downloads_off;
static struct { int kind; } H_PROFILE, H_QUEUE, H_SESSION, H_FUNCTOR, H_FONT;

/* ---------------------------------------------------------------- helpers */

static char *dupstr(const char *s)
{
	return strdup(s ? s : "");
}

static user *U(void *h)
{
	return h ? (user *)h : &none;
}

static void set_root(void)
{
	const char *base = getenv("GAME_DATA_PATH");

	snprintf(root, sizeof root, "%s/ngserv", base && *base ? base : "data");
}

static char *pth(char *buf, const char *fmt, ...)
{
	va_list ap;
	int n;

	if (!root[0])
		set_root();
	n = snprintf(buf, PATHN, "%s/", root);

	va_start(ap, fmt);
	vsnprintf(buf + n, PATHN - n, fmt, ap);
	va_end(ap);
	return buf;
}

static void mkdirs(const char *file)
{
	char p[PATHN], *s;

	snprintf(p, sizeof p, "%s", file);
	for (s = p + 1; (s = strchr(s, '/')); s++) {
		*s = 0;
		mkdir(p, 0777);
		*s = '/';
	}
}

static unsigned char *file_read(const char *p, int *len)
{
	FILE *f = fopen(p, "rb");
	unsigned char *d;
	long n;

	if (!f)
		return NULL;
	fseek(f, 0, SEEK_END);
	n = ftell(f);
	fseek(f, 0, SEEK_SET);
	d = malloc(n + 1);
	*len = (int)fread(d, 1, n, f);
	d[*len] = 0;
	fclose(f);
	return d;
}

static FILE *file_create(const char *p)
{
	mkdirs(p);
	return fopen(p, "wb");
}

static int file_write(const char *p, const void *d, int len)
{
	FILE *f = file_create(p);

	if (!f)
		return 0;
	if (len > 0)
		fwrite(d, 1, len, f);
	return fclose(f) == 0;
}

static void put_esc(FILE *f, const char *s)
{
	for (; *s; s++) {
		if (*s == '\\') fputs("\\\\", f);
		else if (*s == '\t') fputs("\\t", f);
		else if (*s == '\n') fputs("\\n", f);
		else if (*s == '\r') fputs("\\r", f);
		else fputc(*s, f);
	}
}

static char *unesc(char *s)
{
	char *r = s, *w = s;

	for (; *r; r++) {
		if (*r == '\\' && r[1]) {
			r++;
			*w++ = *r == 't' ? '\t' : *r == 'n' ? '\n' : *r == 'r' ? '\r' : *r;
		} else
			*w++ = *r;
	}
	*w = 0;
	return s;
}

/* splits a line at tabs in place (after cutting the line end); returns the number of fields */
static int split(char *line, char **f, int max)
{
	int n = 0;

	line[strcspn(line, "\r\n")] = 0;
	if (!*line || *line == '#')
		return 0;
	f[n++] = line;
	while (n < max && (line = strchr(line, '\t'))) {
		*line++ = 0;
		f[n++] = line;
	}
	return n;
}

static FILE *lines_open(const char *p, char **line, size_t *cap)
{
	*line = NULL;
	*cap = 0;
	return fopen(p, "rb");
}

static const char B64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

static char *b64_enc(const unsigned char *d, int n)
{
	char *o = malloc(n / 3 * 4 + 5), *w = o;
	int i;

	for (i = 0; i < n; i += 3) {
		unsigned v = d[i] << 16 | (i + 1 < n ? d[i + 1] << 8 : 0) | (i + 2 < n ? d[i + 2] : 0);
		*w++ = B64[v >> 18 & 63];
		*w++ = B64[v >> 12 & 63];
		*w++ = i + 1 < n ? B64[v >> 6 & 63] : '=';
		*w++ = i + 2 < n ? B64[v & 63] : '=';
	}
	*w = 0;
	return o;
}

static unsigned char *b64_dec(const char *s, int *n)
{
	unsigned char *o = malloc(strlen(s) / 4 * 3 + 4);
	unsigned v = 0;
	int bits = 0;
	const char *p;

	*n = 0;
	for (; *s; s++) {
		if (!(p = strchr(B64, *s)))
			continue;
		v = v << 6 | (unsigned)(p - B64);
		if ((bits += 6) >= 8) {
			bits -= 8;
			o[(*n)++] = v >> bits & 255;
		}
	}
	return o;
}

static ll now_ms(void)
{
	struct timeval t;

	gettimeofday(&t, NULL);
	return (ll)t.tv_sec * 1000 + t.tv_usec / 1000;
}

static int *dup_ints(const int *v, int n)
{
	int *r = malloc((n > 0 ? n : 1) * sizeof *r);

	if (n > 0 && v)
		memcpy(r, v, n * sizeof *r);
	return r;
}

static int int_in(int v, const int *l, int n)
{
	while (n-- > 0)
		if (l[n] == v)
			return 1;
	return 0;
}

/* ---------------------------------------------------------------- attributes */

static attr *attr_new(const char *name, int type, int coll, ll num)
{
	attr *a = calloc(1, sizeof *a);

	a->name = dupstr(name);
	a->type = type;
	a->coll = coll;
	a->num = num;
	a->data = (unsigned char *)dupstr("");
	return a;
}

/* sets the value from its text form: a string, base64 text or a decimal number */
static void attr_set_text(attr *a, const char *text)
{
	free(a->data);
	a->data = NULL;
	if (a->type == T_BASE64)
		a->data = b64_dec(text, &a->len);
	else if (a->type == T_STRING)
		a->len = (int)strlen(text);
	else if (a->type >= T_UINT8 && a->type <= T_UINT64)
		a->num = (ll)strtoull(text, NULL, 10);
	else
		a->num = strtoll(text, NULL, 10);
	if (!a->data)
		a->data = (unsigned char *)dupstr(a->type == T_STRING ? text : "");
}

static char *attr_text(attr *a)
{
	char b[32];

	if (a->type == T_STRING)
		return dupstr((char *)a->data);
	if (a->type == T_BASE64)
		return b64_enc(a->data, a->len);
	if (a->type >= T_UINT8 && a->type <= T_UINT64)
		snprintf(b, sizeof b, "%llu", (unsigned long long)a->num);
	else
		snprintf(b, sizeof b, "%lld", a->num);
	return dupstr(b);
}

static ll attr_num(attr *a)
{
	return a->type == T_STRING ? strtoll((char *)a->data, NULL, 10) : a->num;
}

static void al_add(alist *l, attr *a)
{
	l->a = realloc(l->a, (l->n + 1) * sizeof *l->a);
	l->a[l->n++] = a;
}

static int attrs_read(const char *p, alist *out)
{
	char *line, *f[4];
	size_t cap;
	FILE *in = lines_open(p, &line, &cap);
	attr *a;

	if (!in)
		return 0;
	while (getline(&line, &cap, in) > 0) {
		if (split(line, f, 4) < 4)
			continue;
		a = attr_new(unesc(f[0]), atoi(f[1]), atoi(f[2]), 0);
		attr_set_text(a, unesc(f[3]));
		al_add(out, a);
	}
	free(line);
	fclose(in);
	return 1;
}

static int attrs_write(const char *p, attr **a, int n)
{
	FILE *f = file_create(p);
	char *t;
	int i;

	if (!f)
		return 0;
	fprintf(f, "# name\tdata type\tcollection type\tvalue\n");
	for (i = 0; i < n; i++) {
		put_esc(f, a[i]->name);
		fprintf(f, "\t%d\t%d\t", a[i]->type, a[i]->coll);
		put_esc(f, t = attr_text(a[i]));
		fputc('\n', f);
		free(t);
	}
	return fclose(f) == 0;
}

static void set_cache_attrs(alist l)
{
	free(cache_attrs.a);	/* the attributes stay: C# may still hold them */
	cache_attrs = l;
}

/* ---------------------------------------------------------------- message queue */

static msg *post(int idx, int val)
{
	msg *m = calloc(1, sizeof *m);

	m->idx = idx;
	m->val = val;
	m->sn = -1;
	*qtail = m;
	qtail = &m->next;
	return m;
}

static msg *post_sn(int idx, int val, int sn)
{
	msg *m = post(idx, val);

	m->sn = sn;
	return m;
}

static void flow_event(int ev)
{
	post(M_LOGIN_FLOW, ev);
}

static void msg_free(msg *m)
{
	free(m->text);
	free(m->attrs.a);
	free(m->types);
	free(m->data);
}

/* whether a reply with one of the given codes is still queued */
static int pending(const char *codes)
{
	msg *m;

	for (m = qhead; m; m = m->next)
		if (strchr(codes, m->idx))
			return 1;
	return 0;
}

/* ---------------------------------------------------------------- users and friends */

static const char *user_snid(user *u, int sn, char *buf)
{
	if (u == &me) {
		if (sn < 0 || sn >= NSN || !logged[sn])
			return "";
		snprintf(buf, 32, "%d%05d", sn, me.id);
		return buf;
	}
	return u->sn == sn ? u->snid : "";
}

static const char *user_alias(user *u, int sn)
{
	if (u == &me)
		return sn >= 0 && sn < NSN && logged[sn] ? ALIAS : "";
	return u->sn == sn ? u->nick : "";
}

static int json_str(const char *o, const char *key, char *out, int size)
{
	char k[64];
	const char *s;
	int n = 0;

	snprintf(k, sizeof k, "\"%s\"", key);
	if (!(s = strstr(o, k)) || !(s = strchr(s + strlen(k), ':')) || !(s = strchr(s, '"')))
		return 0;
	for (s++; *s && *s != '"'; s++) {
		if (*s == '\\' && s[1])
			s++;
		if (n < size - 1)
			out[n++] = *s;
	}
	out[n] = 0;
	return 1;
}

static int json_int(const char *o, const char *key, int def)
{
	char k[64];
	const char *s;

	snprintf(k, sizeof k, "\"%s\"", key);
	if (!(s = strstr(o, k)) || !(s = strchr(s + strlen(k), ':')))
		return def;
	return (int)strtol(s + 1, NULL, 10);
}

/* (re)reads friends.json; a friend keeps its handle (matched by id, else by network id) and takes
   its place in the file's order */
static void load_friends(void)
{
	char p[PATHN], name[128], snid[128], *s, *o, *e;
	int len, id, sn, i, n = 0;
	user *u;

	for (i = 0; i < nfriends; i++)
		friends[i]->seen = 0;
	if (!(s = (char *)file_read(pth(p, "friends.json"), &len)))
		return;
	for (o = s; (o = strchr(o, '{')) && (e = strchr(o, '}')); o = e + 1) {
		*e = 0;
		id = json_int(o, "id", 0);
		sn = json_int(o, "sn", SN_FACEBOOK);
		if (!json_str(o, "name", name, sizeof name))
			name[0] = 0;
		if (!json_str(o, "snid", snid, sizeof snid)) {
			if (id > 0)
				snprintf(snid, sizeof snid, "%d%05d", sn, id);
			else
				snprintf(snid, sizeof snid, "%s", name);
		}
		for (i = 0; i < nfriends && !(id > 0 ? friends[i]->id == id : friends[i]->id <= 0 && !strcmp(friends[i]->snid, snid)); i++)
			;
		if (i == nfriends && nfriends == (int)(sizeof friends / sizeof *friends))
			break;
		if (i == nfriends)
			friends[nfriends++] = calloc(1, sizeof *u);
		/* the lists follow the file's order */
		u = friends[i];
		friends[i] = friends[n];
		friends[n++] = u;
		u->id = id;
		u->sn = sn;
		u->seen = 1;
		snprintf(u->nick, sizeof u->nick, "%s", name);
		snprintf(u->snid, sizeof u->snid, "%s", snid);
	}
	free(s);
}

static user *social_friend(int sn, int index, int *count)
{
	int i, n = 0;

	if (sn >= 0 && sn < NSN && logged[sn])
		for (i = 0; i < nfriends; i++)
			if (friends[i]->seen && friends[i]->sn == sn && n++ == index)
				return friends[i];
	if (count)
		*count = n;
	return NULL;
}

static void ul_add(ulist *l, user *u)
{
	l->u = realloc(l->u, (l->n + 1) * sizeof *l->u);
	l->u[l->n++] = u;
}

static void ul_remove(ulist *l, int i)
{
	if (i < 0 || i >= l->n)
		return;
	memmove(l->u + i, l->u + i + 1, (l->n - i - 1) * sizeof *l->u);
	l->n--;
}

static void set_logged(int sn, int on)
{
	char p[PATHN];
	int i, any = 0;
	unsigned char *d;

	if (sn < 0 || sn >= NSN)
		return;
	logged[sn] = on;
	for (i = 0; i < NSN; i++)
		any |= logged[i];
	if (any && me.id == -1) {
		me.id = 1;
		if ((d = file_read(pth(p, "server/%d/nickname", me.id), &i))) {
			snprintf(me.nick, sizeof me.nick, "%s", (char *)d);
			free(d);
		}
		if (!me.nick[0])
			snprintf(me.nick, sizeof me.nick, "%s", ALIAS);
		poll_ms = poll_period;
	} else if (!any)
		me.id = -1;
}

/* ---------------------------------------------------------------- inbox, invites, notifications */

static void inbox_free(void)
{
	while (ninbox > 0) {
		ninbox--;
		free(inbox[ninbox].nick);
		free(inbox[ninbox].text);
	}
}

static void inbox_load(void)
{
	char p[PATHN], *line, *f[11];
	size_t cap;
	FILE *in = lines_open(pth(p, "server/%d/inbox", me.id), &line, &cap);
	envelope *e;

	inbox_free();
	if (!in)
		return;
	while (getline(&line, &cap, in) > 0) {
		if (split(line, f, 11) < 11)
			continue;
		inbox = realloc(inbox, (ninbox + 1) * sizeof *inbox);
		e = &inbox[ninbox++];
		e->id = atoll(f[0]);
		e->env = atoi(f[1]);
		e->sub = atoi(f[2]);
		e->sender = atoi(f[3]);
		e->nick = dupstr(unesc(f[4]));
		e->text = dupstr(unesc(f[5]));
		e->sc = atoll(f[6]);
		e->hc = atoll(f[7]);
		e->xp = atoll(f[8]);
		e->iq = atoll(f[9]);
		e->it = atoll(f[10]);
	}
	free(line);
	fclose(in);
}

static void envelope_write(FILE *f, envelope *e)
{
	fprintf(f, "%lld\t%d\t%d\t%d\t", e->id, e->env, e->sub, e->sender);
	put_esc(f, e->nick);
	fputc('\t', f);
	put_esc(f, e->text);
	fprintf(f, "\t%lld\t%lld\t%lld\t%lld\t%lld\n", e->sc, e->hc, e->xp, e->iq, e->it);
}

static void inbox_save(void)
{
	char p[PATHN];
	FILE *f = file_create(pth(p, "server/%d/inbox", me.id));
	int i;

	if (!f)
		return;
	fprintf(f, "# id\tenvelope type\tsubtype\tsender id\tsender nickname\ttext\tsoft\thard\txp\titem quantity\titem type\n");
	for (i = 0; i < ninbox; i++)
		envelope_write(f, &inbox[i]);
	fclose(f);
}

/* fetches the inbox; new envelopes are announced with 0x1a */
static void poll_inbox(void)
{
	ll top = announced;
	int i;

	if (me.id == -1)
		return;
	inbox_load();
	for (i = 0; i < ninbox; i++)
		if (inbox[i].id > top)
			top = inbox[i].id;
	if (top > announced) {
		announced = top;
		post(M_RECEIVED_ENVELOPE, OK);
	}
}

static void send_envelope(void *to, int env, int sub, const char *text, ll sc, ll hc, ll xp, ll iq, ll it)
{
	user *u = U(to);
	char p[PATHN];
	FILE *f;
	envelope e = { 0 };
	int ok = me.id != -1 && u->id > 0;

	if (ok) {
		mkdirs(pth(p, "server/%d/inbox", u->id));
		if ((ok = (f = fopen(p, "ab")) != NULL)) {
			e.id = now_ms() * 1000 + msg_seq++ % 1000;
			e.env = env; e.sub = sub; e.sender = me.id;
			e.nick = me.nick; e.text = (char *)(text ? text : "");
			e.sc = sc; e.hc = hc; e.xp = xp; e.iq = iq; e.it = it;
			envelope_write(f, &e);
			fclose(f);
		}
	}
	post(M_POST_ENVELOPE, ok ? OK : FAIL);
}

static void invites_load(void)
{
	char p[PATHN], *line, *f[3];
	size_t cap;
	FILE *in = lines_open(pth(p, "server/%d/invites", me.id), &line, &cap);

	ninvites = 0;
	if (!in)
		return;
	while (getline(&line, &cap, in) > 0) {
		if (split(line, f, 3) < 3)
			continue;
		invites = realloc(invites, (ninvites + 1) * sizeof *invites);
		invites[ninvites].sn = atoi(f[0]);
		snprintf(invites[ninvites].snid, sizeof invites->snid, "%s", unesc(f[1]));
		invites[ninvites++].rewarded = atoi(f[2]);
	}
	free(line);
	fclose(in);
}

static void invites_save(void)
{
	char p[PATHN];
	FILE *f = file_create(pth(p, "server/%d/invites", me.id));
	int i;

	if (!f)
		return;
	fprintf(f, "# social network type\tsocial network id\tincentive rewarded\n");
	for (i = 0; i < ninvites; i++) {
		fprintf(f, "%d\t", invites[i].sn);
		put_esc(f, invites[i].snid);
		fprintf(f, "\t%d\n", invites[i].rewarded);
	}
	fclose(f);
}

static int was_invited(int sn, const char *snid)
{
	int i;

	for (i = 0; i < ninvites; i++)
		if (invites[i].sn == sn && !strcmp(invites[i].snid, snid ? snid : ""))
			return 1;
	return 0;
}

static int invite_friend(int sn, const char *snid, int force)
{
	if (!offers_ready)
		return GOFFER_ERROR_UNINITIALIZED;
	if (sn < 0 || sn >= NSN || !logged[sn])
		return GOFFER_ERROR_INVALID_USER;
	if (!force && was_invited(sn, snid))
		return GOFFER_ERROR_FRIEND_PREVIOUSLY_INVITED;
	invites = realloc(invites, (ninvites + 1) * sizeof *invites);
	invites[ninvites].sn = sn;
	invites[ninvites].rewarded = 0;
	snprintf(invites[ninvites++].snid, sizeof invites->snid, "%s", snid ? snid : "");
	invites_save();
	post(M_SEND_INVITE, OK);
	return GOFFER_SUCCESS;
}

static void notes_save(void)
{
	char p[PATHN];
	FILE *f;
	int i;

	if (!nnotes) {
		remove(pth(p, "notifications"));
		return;
	}
	if (!(f = file_create(pth(p, "notifications"))))
		return;
	fprintf(f, "# fire time (unix seconds)\talert text\talert action\n");
	for (i = 0; i < nnotes; i++) {
		fprintf(f, "%lld\t", notes[i].at);
		put_esc(f, notes[i].text);
		fputc('\t', f);
		put_esc(f, notes[i].action);
		fputc('\n', f);
	}
	fclose(f);
}

static void note_add(ll at, const char *text, const char *action)
{
	notes = realloc(notes, (nnotes + 1) * sizeof *notes);
	notes[nnotes].at = at;
	notes[nnotes].text = dupstr(text);
	notes[nnotes++].action = dupstr(action);
}

static void notes_load(void)
{
	char p[PATHN], *line, *f[3];
	size_t cap;
	FILE *in = lines_open(pth(p, "notifications"), &line, &cap);

	for (; nnotes > 0; nnotes--) {
		free(notes[nnotes - 1].text);
		free(notes[nnotes - 1].action);
	}
	if (!in)
		return;
	while (getline(&line, &cap, in) > 0)
		if (split(line, f, 3) == 3)
			note_add(atoll(f[0]), unesc(f[1]), unesc(f[2]));
	free(line);
	fclose(in);
}

/* fires the due local notifications: 0x1e with value 2 (the game was not launched by it) */
static void notes_fire(void)
{
	ll now = time(NULL);
	int i, changed = 0;

	for (i = 0; i < nnotes; i++) {
		if (notes[i].at > now)
			continue;
		printf("ngserv: local notification fired: %s\n", notes[i].text);
		fflush(stdout);
		if (notifications_on)
			post(M_LOCAL_NOTIFICATION, FAIL)->text = dupstr(notes[i].text);
		free(notes[i].text);
		free(notes[i].action);
		notes[i--] = notes[--nnotes];
		changed = 1;
	}
	if (changed)
		notes_save();
}

/* the push notification that started the game: 0x1f with value 1 (the game was launched by it) */
static void push_load(void)
{
	char p[PATHN];
	int len;
	char *d = (char *)file_read(pth(p, "push"), &len);

	if (!d)
		return;
	remove(p);
	d[strcspn(d, "\r\n")] = 0;
	printf("ngserv: push notification received: %s\n", d);
	fflush(stdout);
	post(M_PUSH_NOTIFICATION, OK)->text = d;
}

/* ---------------------------------------------------------------- NGS */

void NGS_Init(int gameId)
{
	msg *m;
	int i;

	set_root();
	game_id = gameId;
	gettimeofday(&start_time, NULL);
	poll_period = POLL_PERIOD;
	notifications_on = 1;
	client_version[0] = server_url[0] = goffer_url[0] = handler_obj[0] = handler_method[0] = 0;
	while ((m = qhead)) {
		qhead = m->next;
		msg_free(m);
		free(m);
	}
	qtail = &qhead;
	msg_free(&cur);
	memset(&cur, 0, sizeof cur);
	for (i = 0; i < NSN; i++)
		logged[i] = 0;
	me.id = -1;
	me.nick[0] = 0;
	friend_list.n = random_list.n = 0;
	for (i = 0; i < nfriends; i++)
		friends[i]->seen = 0;
	inbox_free();
	announced = 0;
	acks = offers_ready = ninvites = nincentives = nqueued = locked = flow_running = 0;
	flow_sn = offer_index = -1;
	poll_ms = 0;
	set_cache_attrs((alist){ 0 });
	free(cache_types);
	cache_types = NULL;
	cache_ntypes = 0;
	cache_friend = NULL;
	ndownloads[0] = ndownloads[1] = downloads_off = 0;
	notes_load();
	push_load();
}

void NGS_Destory(void)
{
}

void NGS_SetClientVersion(const char *major, const char *minor, const char *micro)
{
	snprintf(client_version, sizeof client_version, "%s.%s.%s", major ? major : "", minor ? minor : "", micro ? micro : "");
}

char *NGS_GetClientVerson(void) { return dupstr(client_version); }
int NGS_GetGameID(void) { return game_id; }
void NGS_SetServerURL(const char *url) { snprintf(server_url, sizeof server_url, "%s", url ? url : ""); }
char *NGS_GetServerURL(void) { return dupstr(server_url); }
void *NGS_GetLocalUser(void) { return &me; }
void *NGS_GetProfileManager(void) { return &H_PROFILE; }
int NGS_GetNetworkConnectionState(void) { return 0; /* CONNECTED */ }
void NGS_Pause(void) { }
void NGS_Resume(void) { }
char *NGS_GetPluginLibraryVersoin(void) { return dupstr("ngserv stand-in 1.0"); }
char *NGS_GetGOfferURL(void) { return dupstr(goffer_url); }
void NGS_SetGOfferURL(const char *url) { snprintf(goffer_url, sizeof goffer_url, "%s", url ? url : ""); }
void NGS_SetMessagePollPeriod(unsigned period) { poll_period = period; }
unsigned NGS_GetMessagePollPeriod(void) { return poll_period; }

void NGS_SetCallBackHandler(const char *objectName, const char *methodName)
{
	snprintf(handler_obj, sizeof handler_obj, "%s", objectName ? objectName : "");
	snprintf(handler_method, sizeof handler_method, "%s", methodName ? methodName : "");
}

int NGSNotify_code(void) { return cur.code; }
int NGSNotify_snType(void) { return cur.sn; }
int NGSNotify_senderId(void) { return cur.sender; }
char *NGSNotify_message(void) { return dupstr(cur.text); }

/* what the service does when a reply is sent */
static void on_reply(msg *m)
{
	int i;

	switch (m->idx) {
	case M_LOGIN:
		set_logged(m->sn, 1);
		flow_sn = m->sn;
		load_friends();
		break;
	case M_LOGOUT:
		set_logged(m->sn, 0);
		flow_sn = m->sn;
		break;
	case M_FRIEND_LIST:
		load_friends();
		friend_list.n = 0;
		for (i = 0; i < nfriends; i++)
			if (friends[i]->seen && friends[i]->id > 0)
				ul_add(&friend_list, friends[i]);
		break;
	case M_OFFERS:
		offers_ready = 1;
		offer_index = 0;
		invites_load();
		break;
	case M_INCENTIVE:
		nincentives = 0;
		for (i = 0; i < ninvites; i++)
			if (!invites[i].rewarded) {
				incentives = realloc(incentives, (nincentives + 1) * sizeof *incentives);
				incentives[nincentives++] = i;
			}
		break;
	}
	if (m->idx >= M_LOAD_FROM_SERVER && m->idx <= M_PROFILE_FRIEND) {
		set_cache_attrs(m->attrs);
		m->attrs.a = NULL;
		free(cache_types);
		cache_types = m->types;
		cache_ntypes = m->ntypes;
		m->types = NULL;
		cache_friend = m->friend_;
	}
}

void NGS_Update(float deltaTime)
{
	char text[3];
	msg *m;

	poll_ms += deltaTime * 1000;
	if (poll_period > 0 && poll_ms >= poll_period && !flow_running) {
		poll_ms = 0;
		poll_inbox();
	}
	notes_fire();
	while (handler_obj[0] && (m = qhead)) {
		if (!(qhead = m->next))
			qtail = &qhead;
		if (m->idx == M_LOGIN_FLOW && !flow_running) {
			msg_free(m);
			free(m);
			continue;
		}
		msg_free(&cur);
		on_reply(m);
		cur = *m;
		cur.next = NULL;
		free(m);
		text[0] = (char)cur.idx;
		text[1] = (char)cur.val;
		text[2] = 0;
		UnitySendMessage(handler_obj, handler_method, text);
		break;
	}
}

/* ---------------------------------------------------------------- login flow */

void CNGSLoginFlow_SetRunning(int flag) { flow_running = flag; }
int CNGSLoginFlow_GetSnType(void) { return flow_sn; }
void CNGSLoginFlow_SetSnType(int snType) { flow_sn = snType; }

/* ---------------------------------------------------------------- attributes */

void *CNGSAttribute_New_uint8(const char *name, uint8_t v, int coll) { return attr_new(name, T_UINT8, coll, v); }
void *CNGSAttribute_New_uint16(const char *name, uint16_t v, int coll) { return attr_new(name, T_UINT16, coll, v); }
void *CNGSAttribute_New_uint32(const char *name, uint32_t v, int coll) { return attr_new(name, T_UINT32, coll, v); }
void *CNGSAttribute_New_uint64(const char *name, uint64_t v, int coll) { return attr_new(name, T_UINT64, coll, (ll)v); }
void *CNGSAttribute_New_int8(const char *name, int8_t v, int coll) { return attr_new(name, T_INT8, coll, v); }
void *CNGSAttribute_New_int16(const char *name, int16_t v, int coll) { return attr_new(name, T_INT16, coll, v); }
void *CNGSAttribute_New_int32(const char *name, int32_t v, int coll) { return attr_new(name, T_INT32, coll, v); }
void *CNGSAttribute_New_int64(const char *name, int64_t v, int coll) { return attr_new(name, T_INT64, coll, v); }

void *CNGSAttribute_New_str(const char *name, const char *value, int isBase64, int coll)
{
	attr *a = attr_new(name, isBase64 ? T_BASE64 : T_STRING, coll, 0);

	attr_set_text(a, value ? value : "");
	return a;
}

void *CNGSAttribute_New_encode(const char *name, const unsigned char *data, int len, int coll)
{
	attr *a = attr_new(name, T_BASE64, coll, 0);

	free(a->data);
	a->data = malloc(len > 0 ? len : 1);
	a->len = data && len > 0 ? len : 0;
	if (a->len)
		memcpy(a->data, data, len);
	return a;
}

/* attributes are shared between C# wrappers and caches, and deleted from finalizer threads */
void CNSAttribute_Delete(void *a) { (void)a; }
char *CNSAttribute_getName(attr *a) { return dupstr(a->name); }
int CNSAttribute_getDataType(attr *a) { return a->type; }
int CNSAttribute_getCollectionType(attr *a) { return a->coll; }
int8_t CNSAttribute_getVal_int8(attr *a) { return (int8_t)attr_num(a); }
int16_t CNSAttribute_getVal_int16(attr *a) { return (int16_t)attr_num(a); }
int32_t CNSAttribute_getVal_int32(attr *a) { return (int32_t)attr_num(a); }
int64_t CNSAttribute_getVal_int64(attr *a) { return attr_num(a); }
uint8_t CNSAttribute_getVal_uint8(attr *a) { return (uint8_t)attr_num(a); }
uint16_t CNSAttribute_getVal_uint16(attr *a) { return (uint16_t)attr_num(a); }
uint32_t CNSAttribute_getVal_uint32(attr *a) { return (uint32_t)attr_num(a); }
uint64_t CNSAttribute_getVal_uint64(attr *a) { return (uint64_t)attr_num(a); }
char *CNSAttribute_getVal_string(attr *a) { return attr_text(a); }

/* two calls: with NULL it returns the length, then fills the buffer */
int CNSAttribute_getVal_base64(attr *a, unsigned char *buf)
{
	if (a->type != T_BASE64 && a->type != T_STRING)
		return 0;
	if (buf && a->len > 0)
		memcpy(buf, a->data, a->len);
	return a->len;
}

/* ---------------------------------------------------------------- profile manager */

static void profile_server_reply(int idx, user *u, const int *types, int n)
{
	msg *m = post(idx, OK);
	alist all = { 0 };
	char p[PATHN];
	int i;

	attrs_read(pth(p, "server/%d/profile", u->id), &all);
	for (i = 0; i < all.n; i++)
		if (int_in(all.a[i]->coll, types, n))
			al_add(&m->attrs, all.a[i]);
	free(all.a);
	m->types = dup_ints(types, n);
	m->ntypes = n;
	m->friend_ = u;
}

static void profile_content_reply(int idx, user *u, const char *name)
{
	msg *m = post(idx, FAIL);
	char p[PATHN];

	m->text = dupstr(name);
	m->friend_ = u;
	if (u->id != -1 && attrs_read(pth(p, "server/%d/content/%s", u->id, name ? name : ""), &m->attrs))
		m->val = OK;
}

int CProfileManager_anonymousLocalDataDelete(void *pm)
{
	char p[PATHN], f[PATHN];
	DIR *d = opendir(pth(p, "-1"));
	struct dirent *e;

	if (d) {
		while ((e = readdir(d)))
			if (strcmp(e->d_name, ".") && strcmp(e->d_name, ".."))
				remove(pth(f, "-1/%s", e->d_name));
		closedir(d);
		rmdir(p);
	}
	return access(p, F_OK) != 0;
}

int CProfileManager_dataExistsForUser(void *pm, int clientId)
{
	char p[PATHN];
	struct stat st;

	return stat(pth(p, "%d", clientId), &st) == 0 && S_ISDIR(st.st_mode);
}

int CProfileManager_contentExistsWithinDir(void *pm, int clientId, const char *file)
{
	char p[PATHN];

	return access(pth(p, "%d/%s", clientId, file ? file : ""), F_OK) == 0;
}

int CProfileManager_loadFromFileSystem(void *pm, const char *file, int clientId)
{
	char p[PATHN];
	alist l = { 0 };

	if (!attrs_read(pth(p, "%d/%s", clientId, file ? file : ""), &l))
		return 0;
	set_cache_attrs(l);
	return 1;
}

int CProfileManager_loadFromServer(void *pm, int *types, int n)
{
	profile_server_reply(M_LOAD_FROM_SERVER, &me, types, n);
	return 1;
}

void CProfileManager_resolveLocalServerDataConflicts(void *pm, int *types, int n)
{
	profile_server_reply(M_RESOLVE_CONFLICTS, &me, types, n);
}

int CProfileManager_loadFriendDataFromServer(void *pm, void *remoteUser, int *types, int n)
{
	profile_server_reply(M_LOAD_FRIEND_DATA, U(remoteUser), types, n);
	return 1;
}

int CProfileManager_saveToFileSystem(void *pm, const char *file, attr **attrs, int n)
{
	char p[PATHN];

	return attrs_write(pth(p, "%d/%s", me.id, file ? file : ""), attrs, n);
}

/* replaces the stored attributes of the given collections (and of the same names) */
int CProfileManager_saveToServer(void *pm, int *types, int ntypes, attr **attrs, int n)
{
	alist all = { 0 }, keep = { 0 };
	char p[PATHN];
	msg *m;
	int i, j, same;

	attrs_read(pth(p, "server/%d/profile", me.id), &all);
	for (i = 0; i < all.n; i++) {
		for (j = same = 0; j < n && !same; j++)
			same = !strcmp(all.a[i]->name, attrs[j]->name);
		if (!same && !int_in(all.a[i]->coll, types, ntypes))
			al_add(&keep, all.a[i]);
	}
	for (j = 0; j < n; j++)
		al_add(&keep, attrs[j]);
	m = post(M_SAVE_TO_SERVER, attrs_write(p, keep.a, keep.n) ? OK : FAIL);
	m->types = dup_ints(types, ntypes);
	m->ntypes = ntypes;
	free(all.a);
	free(keep.a);
	return 1;
}

int CProfileManager_GetAttributesArrayCache(void *pm, void **out)
{
	if (out && cache_attrs.n > 0)
		memcpy(out, cache_attrs.a, cache_attrs.n * sizeof *out);
	return cache_attrs.n;
}

int CProfileManager_GetCollectionTypesCache(void *pm, int *out)
{
	if (out && cache_ntypes > 0)
		memcpy(out, cache_types, cache_ntypes * sizeof *out);
	return cache_ntypes;
}

void *CProfileManager_GetFriendCache(void *pm) { return cache_friend; }
void CProfileManager_EnableObfuscate(void *pm, int obfuscate) { }

/* uploads the device file as the content file uploadName */
int CProfileManager_uploadFileBackedData(void *pm, const char *uploadName, const char *file)
{
	char p[PATHN];
	int len, ok = 0;
	unsigned char *d;

	if (access(pth(p, "upload_refused"), F_OK) == 0)
		return 0;
	d = file_read(pth(p, "%d/%s", me.id, file ? file : ""), &len);
	if (d && me.id != -1)
		ok = file_write(pth(p, "server/%d/content/%s", me.id, uploadName ? uploadName : ""), d, len);
	free(d);
	post(M_PROFILE_UPLOADED, ok ? OK : FAIL)->text = dupstr(uploadName);
	return 1;
}

int CProfileManager_downloadFileBackedData(void *pm, const char *name)
{
	profile_content_reply(M_PROFILE_DOWNLOADED, &me, name);
	return 1;
}

int CProfileManager_downloadFileBackedDataFriend(void *pm, const char *name, void *friendPtr)
{
	profile_content_reply(M_PROFILE_FRIEND, U(friendPtr), name);
	return 1;
}

/* ---------------------------------------------------------------- content manager */

static msg *content_get(int idx, int clientId, const char *name)
{
	msg *m = post(idx, FAIL);
	char p[PATHN];

	m->text = dupstr(name);
	if (me.id != -1 && clientId > 0 && (m->data = file_read(pth(p, "server/%d/content/%s", clientId, m->text), &m->len)))
		m->val = OK;
	return m;
}

void CNGSContentManager_UploadContent(const char *name, const unsigned char *data, int len)
{
	char p[PATHN];
	int ok = me.id != -1 && file_write(pth(p, "server/%d/content/%s", me.id, name ? name : ""), data, len);

	post(M_CONTENT_UPLOADED, ok ? OK : FAIL)->text = dupstr(name);
}

void CNGSContentManager_GetContentSelf(const char *name) { content_get(M_CONTENT_SELF, me.id, name); }
void CNGSContentManager_GetContentFriend(int friendId, const char *name) { content_get(M_CONTENT_FRIEND, friendId, name)->sender = friendId; }

void CNGSContentManager_DeleteContent(const char *name)
{
	char p[PATHN];
	int ok = me.id != -1 && remove(pth(p, "server/%d/content/%s", me.id, name ? name : "")) == 0;

	post(M_CONTENT_DELETED, ok ? OK : FAIL)->text = dupstr(name);
}

int CNGSContentManager_GetResponseLength(void) { return cur.data ? cur.len : 0; }

void CNGSContentManager_GetResponseData(unsigned char *data)
{
	if (data && cur.data && cur.len > 0)
		memcpy(data, cur.data, cur.len);
}

int CNGSContentManager_getContentManagerStatus(void)
{
	if (pending("\x01"))
		return CMS_UPLOADING;
	if (pending("\x03\x04"))
		return CMS_DOWNLOADING;
	if (pending("\x02"))
		return CMS_DELETING;
	return locked ? CMS_LOCK : CMS_IDLE;
}

void CNGSContentManager_Lock(void) { locked = 1; }
void CNGSContentManager_Unlock(void) { locked = 0; }
char *CNGSContentManager_GetCurrentFileName(void) { return dupstr(cur.text); }

/* ---------------------------------------------------------------- server objects */

int CNGSServerObject_isValid(void *obj) { return obj != &me || me.id != -1; }
int CNGSServerObject_isReady(void *obj) { return 1; }
int CNGSServerObject_isBusyReading(void *obj) { return obj == &H_PROFILE && pending("\x21\x23\x24\x26\x27"); }
int CNGSServerObject_isBusyWriting(void *obj) { return obj == &H_PROFILE && pending("\x22\x25"); }
int CNGSServerObject_isBusy(void *obj) { return CNGSServerObject_isBusyReading(obj) || CNGSServerObject_isBusyWriting(obj); }
int CNGSServerObject_hasWritten(void *obj) { return 0; }
void *CNGSServerObject_WaitForNotify(void *obj) { return &H_FUNCTOR; }

/* the message queue reads its envelopes at once; the others hold nothing more to read */
int CNGSServerObject_SyncAllFromServer(void *obj, void *functor)
{
	if (obj == &H_QUEUE)
		poll_inbox();
	return 1;
}

void CNGSServerObject_SyncAllToServer(void *obj, void *functor)
{
	if (obj == &H_QUEUE)
		acks = 0;
}

void *CNGSNotifyForUnity_New(void) { return &H_FUNCTOR; }
void CNGSNotifyForUnity_SetCallBackHandler(void *notify, const char *obj, const char *method, const char *message) { }

/* ---------------------------------------------------------------- users */

int NGSUser_GetClientID(void *u) { return U(u)->id; }
char *NGSUser_GetNickName(void *u) { return dupstr(U(u)->nick); }
void NGSUser_SetNickName(void *u, const char *nick) { snprintf(U(u)->nick, sizeof me.nick, "%s", nick ? nick : ""); }
char *NGSUser_GetEmail(void *u) { return dupstr(""); }
int NGSUser_GetAvatarID(void *u) { return -1; }
int NGSUser_IsPopulated(void *u) { return *user_snid(U(u), SN_FACEBOOK, (char[32]){ 0 }) != 0; }
int NGSUser_IsLocalUser(void *u) { return u == &me; }
char *NGSUser_GetIDForSocialNetwork(void *u, int sn) { char b[32]; return dupstr(user_snid(U(u), sn, b)); }
char *NGSUser_GetAliasForSocialNetwork(void *u, int sn) { return dupstr(user_alias(U(u), sn)); }
void NGSUser_setFriendMsgTimestampOnServer(void *u, void *functor, int messageType) { }
void NGSUser_setFriendMsgTimestampLocally(void *u, int friendId, uint64_t timeStampMS) { }

void NGSUser_SendMessage(void *u, const char *text, uint32_t duration, int64_t messageType, int pushNotify, void *details)
{
	send_envelope(u, (int)messageType, SUB_TEXT, text, 0, 0, 0, 0, 0);
}

void NGSUser_SendGift(void *u, const char *description, int64_t itemId, int quantity, int64_t soft, int64_t hard,
	int64_t experience, uint64_t duration, int isReceiptRequired, int pushNotify, void *details)
{
	send_envelope(u, ENV_GIFT, SUB_GIFT, description, soft, hard, experience, quantity, itemId);
}

int NGSRemoteUser_GetSocialNetworkType(void *u) { return U(u)->sn; }
int NGSRemoteUser_GetIsFriendOfLocalUser(void *u) { return U(u)->id > 0; }
int NGSRemoteUser_IsFromSocialNetwork(void *u, int sn) { return U(u)->sn == sn; }
void NGSRemoteUser_SendFriendRequest(void *u) { }

/* ---------------------------------------------------------------- local user */

void NGSLocalUser_Login(void *u, int sn)
{
	post_sn(M_LOGIN, OK, sn)->code = 0;	/* NETWORK_ERROR_NONE */
	flow_event(EV_LOGIN);
}

void NGSLocalUser_Logout(void *u, int sn)
{
	post_sn(M_LOGOUT, OK, sn);
	flow_event(EV_LOGOUT);
}

void NGSLocalUser_DisassociateUser(void *u, int sn) { set_logged(sn, 0); }
void NGSLocalUser_RemoveUserAttribute(void *u, int sn) { set_logged(sn, 0); }

void NGSLocalUser_UpdateUserInfo(void *u)
{
	char p[PATHN];

	if (me.id != -1)
		file_write(pth(p, "server/%d/nickname", me.id), me.nick, (int)strlen(me.nick));
}

void NGSLocalUser_ResetCredentials(void *u, int deleteSaved)
{
	int i;

	for (i = 0; i < NSN; i++)
		set_logged(i, 0);
}

void NGSLocalUser_Reset(void *u) { NGSLocalUser_ResetCredentials(u, 0); }

void NGSLocalUser_CheckServerVersionCompatibility(void *u)
{
	char p[PATHN];

	if (access(pth(p, "version_invalid"), F_OK) == 0) {
		post(M_VERSION_INVALID, OK);
		flow_event(EV_VERSION_INVALID);
		return;
	}
	post(M_VERSION_SUCCESS, OK);
	flow_event(EV_VERSION_VALID);
}

int NGSLocalUser_isAuthenticated(void *u, int sn) { return sn >= 0 && sn < NSN && logged[sn]; }
void *NGSLocalUser_GetMessageQueue(void *u) { return &H_QUEUE; }
void *NGSLocalUser_GetSession(void *u) { return &H_SESSION; }
void *NGSLocalUser_getFriendList(void *u) { return &friend_list; }
void *NGSLocalUser_getAllFriendsList(void *u) { return &friend_list; }
void *NGSLocalUser_getRandomNonFriendList(void *u) { return &random_list; }

void NGSLocalUser_LoadFriendListFromServer(void *u, int sn)
{
	post_sn(M_FRIEND_LIST, OK, sn);
	flow_event(EV_FRIENDS_LIST_UPDATED);
}

void NGSLocalUser_UpdateRandomNonFriendListFromServer(void *u) { post(M_RANDOM_LIST, OK); }

/* ---------------------------------------------------------------- remote user lists */

void *CNGSRemoteUserList_getElementAt(ulist *l, int i) { return i >= 0 && i < l->n ? l->u[i] : NULL; }
void CNGSRemoteUserList_removeElementAt(ulist *l, int i) { ul_remove(l, i); }
void CNGSRemoteUserList_removeRemoteUser(ulist *l, int i) { ul_remove(l, i); }
int CNGSRemoteUserList_size(ulist *l) { return l->n; }
void CNGSRemoteUserList_addRemoteUser(ulist *l, user *u) { ul_add(l, u); }

void CNGSRemoteUserList_addRemoteUserIfNotAlreadyInList(ulist *l, user *u)
{
	int i;

	for (i = 0; i < l->n; i++)
		if (l->u[i] == u)
			return;
	ul_add(l, u);
}

void *CNGSRemoteUserList_findRemoteUserBySNID(ulist *l, int sn, const char *snid)
{
	int i;

	for (i = 0; i < l->n; i++)
		if (l->u[i]->sn == sn && !strcmp(l->u[i]->snid, snid ? snid : ""))
			return l->u[i];
	return NULL;
}

void *CNGSRemoteUserList_findRemoteUserByID(ulist *l, int clientId)
{
	int i;

	for (i = 0; i < l->n; i++)
		if (l->u[i]->id == clientId)
			return l->u[i];
	return NULL;
}

/* ---------------------------------------------------------------- message queue (inbox) */

static envelope *env_at(int i) { static envelope empty; return i >= 0 && i < ninbox ? &inbox[i] : &empty; }

int64_t CNGSMessageQ_GetEnvelopeTypeFromUnityMessage(void *q, int i) { return env_at(i)->env; }
int64_t CNGSMessageQ_GetMessageIdByIndex(void *q, int i) { return env_at(i)->id; }
int64_t CNGSMessageQ_GetSoftCurrencyQuantityFromUnityMessage(void *q, int i) { return env_at(i)->sc; }
int64_t CNGSMessageQ_GetHardCurrencyQuantityFromUnityMessage(void *q, int i) { return env_at(i)->hc; }
int64_t CNGSMessageQ_GetExperienceQuantityFromUnityMessage(void *q, int i) { return env_at(i)->xp; }
int64_t CNGSMessageQ_GetItemQuantityFromUnityMessage(void *q, int i) { return env_at(i)->iq; }
int64_t CNGSMessageQ_GetItemTypeFromUnityMessage(void *q, int i) { return env_at(i)->it; }
int64_t CNGSMessageQ_GetSenderIdFromUnityMessage(void *q, int i) { return env_at(i)->sender; }
int CNGSMessageQ_GetMessageSubTypeFromUnityMessage(void *q, int i) { return env_at(i)->sub; }
char *CNGSMessageQ_GetMessageTextFromUnityMessage(void *q, int i) { return dupstr(env_at(i)->text); }
char *CNGSMessageQ_GetSenderNicknameFromUnityMessage(void *q, int i) { return dupstr(env_at(i)->nick); }
int CNGSMessageQ_GetNumMessagesToProcess(void *q) { return ninbox; }
int CNGSMessageQ_GetNumMessagesToAck(void *q) { return acks; }

/* an acknowledged envelope leaves the inbox */
int CNGSMessageQ_MarkMessageForAck(void *q, int64_t msgId)
{
	int i;

	for (i = 0; i < ninbox; i++) {
		if (inbox[i].id != msgId)
			continue;
		free(inbox[i].nick);
		free(inbox[i].text);
		memmove(inbox + i, inbox + i + 1, (ninbox - i - 1) * sizeof *inbox);
		ninbox--;
		acks++;
		inbox_save();
		return 1;
	}
	return 0;
}

/* ---------------------------------------------------------------- session */

int CNGSSession_resetNetworkTime(void *s) { return 1; }
int CNGSSession_isValidNetworkTime(void *s) { return 1; }
int64_t CNGSSession_getNetworkCurrentTimeMS(void *s) { return now_ms(); }
int64_t CNGSSession_getNetworkCurrentTimeSeconds(void *s) { return now_ms() / 1000; }
int64_t CNGSSession_getNetworkUptimeMS(void *s) { return now_ms() - ((ll)start_time.tv_sec * 1000 + start_time.tv_usec / 1000); }
int64_t CNGSSession_getNetworkUptimeSeconds(void *s) { return CNGSSession_getNetworkUptimeMS(s) / 1000; }
void CNGSSession_clearNetworkTime(void *s) { }

/* ---------------------------------------------------------------- offers */

int CNGSOfferManager_isInitialized(void) { return offers_ready; }
int CNGSOfferManager_isBusy(void) { return pending("\x17\x18\x19"); }
int CNGSOfferManager_setOfferId(int offerId) { return offers_ready && offerId == OFFER_ID ? (offer_index = 0, 1) : 0; }
int CNGSOfferManager_setOfferIndex(int index) { return offers_ready && index == 0 ? (offer_index = 0, 1) : 0; }

int CNGSOfferManager_GetIncentive(void)
{
	if (!offers_ready)
		return 0;
	post(M_INCENTIVE, OK);
	return 1;
}

void CNGSOfferManager_initializeZenmetorOffers(void)
{
	post(M_OFFERS, OK)->code = GOFFER_SUCCESS;
	flow_event(EV_SUCCESS);
}

int CNGSOfferManager_sendInvite(int sn, const char *snid, const char *message, int force, const char *link, const char *linkName,
	const char *linkCaption, const char *linkDescription, const char *imageUrl, const char *privacy)
{
	return invite_friend(sn, snid, force);
}

int CNGSOfferManager_queueInvite(int sn, const char *snid, int force)
{
	if (!offers_ready)
		return GOFFER_ERROR_UNINITIALIZED;
	if (!force && was_invited(sn, snid))
		return GOFFER_ERROR_FRIEND_PREVIOUSLY_INVITED;
	if (nqueued >= QUEUED_INVITES_LIMIT)
		return 12;	/* GOFFER_ERROR_MAX_QUEUED_INVITATIONS_REACHED */
	queued = realloc(queued, (nqueued + 1) * sizeof *queued);
	queued[nqueued].sn = sn;
	queued[nqueued].rewarded = force;	/* here: forceInvite */
	snprintf(queued[nqueued++].snid, sizeof queued->snid, "%s", snid ? snid : "");
	return GOFFER_SUCCESS;
}

void CNGSOfferManager_unqueueInvite(int sn, const char *snid)
{
	int i;

	for (i = 0; i < nqueued; i++)
		if (queued[i].sn == sn && !strcmp(queued[i].snid, snid ? snid : ""))
			queued[i--] = queued[--nqueued];
}

void CNGSOfferManager_sendQueuedInvitations(const char *message, const char *link, const char *linkName, const char *linkCaption,
	const char *linkDescription, const char *imageUrl, const char *privacy)
{
	int i;

	if (!nqueued)
		post(M_SEND_INVITE, FAIL)->code = GOFFER_ERROR_NO_QUEUED_INVITES;
	for (i = 0; i < nqueued; i++)
		invite_friend(queued[i].sn, queued[i].snid, queued[i].rewarded);
	nqueued = 0;
}

int CNGSOfferManager_getQueuedInvitationsLimit(void) { return QUEUED_INVITES_LIMIT; }
int CNGSOfferManager_refreshPreviouslyInvitedFriends(void) { return GOFFER_SUCCESS; }
int CNGSOfferManager_wasPreviouslyInvited(int sn, const char *snid) { return was_invited(sn, snid); }
void CNGSOfferManager_resetOffers(void) { offers_ready = 0; offer_index = -1; nincentives = 0; }
int CNGSOfferManager_getOffersCount(void) { return offers_ready ? 1 : 0; }
char *CNGSOfferManager_getShortDescriptionOfOffer(void) { return dupstr(offer_index == 0 ? OFFER_SHORT : ""); }
char *CNGSOfferManager_getLongDescriptionOfOffer(void) { return dupstr(offer_index == 0 ? OFFER_LONG : ""); }
int CNGSOfferManager_getNumIncentivesInOffer(void) { return offer_index == 0 ? 2 : 0; }
int CNGSOfferManager_offerHasFriendInviteIncentive(void) { return offer_index == 0; }
int CNGSOfferManager_offerHasFriendInstallIncentive(void) { return offer_index == 0; }
int CNGSOfferManager_getFriendInviteIncentiveQuantityForOffer(void) { return offer_index == 0 ? INVITE_QUANTITY : 0; }
int CNGSOfferManager_getFriendInstallIncentiveQuantityForOffer(void) { return offer_index == 0 ? INSTALL_QUANTITY : 0; }
char *CNGSOfferManager_getFriendInviteIncentiveUnitForOffer(void) { return dupstr(offer_index == 0 ? INCENTIVE_UNIT : ""); }
char *CNGSOfferManager_getFriendInstallIncentiveUnitForOffer(void) { return dupstr(offer_index == 0 ? INCENTIVE_UNIT : ""); }

/* incentives: one FRIENDINVITE (category 1) reward per invitation not rewarded yet */
static int incentive_ok(int i) { return i >= 0 && i < nincentives && incentives[i] < ninvites; }
int CNGSOfferManager_getIncentivesCount(void) { return nincentives; }
int CNGSOfferManager_getIncentiveQuantity(int i) { return incentive_ok(i) ? INVITE_QUANTITY : 0; }
char *CNGSOfferManager_getIncentiveUnit(int i) { return dupstr(incentive_ok(i) ? INCENTIVE_UNIT : ""); }
char *CNGSOfferManager_getIncentiveOfferedGameName(int i) { return dupstr(""); }
int CNGSOfferManager_getIncentiveOfferCategory(int i) { return incentive_ok(i) ? 1 : 0; }
char *CNGSOfferManager_getIncentiveFriendIdentifier(int i) { return dupstr(incentive_ok(i) ? invites[incentives[i]].snid : "None"); }

void CNGSOfferManager_RewardAllIncentives(void)
{
	int i;

	for (i = 0; i < nincentives; i++)
		if (incentive_ok(i))
			invites[incentives[i]].rewarded = 1;
	nincentives = 0;
	invites_save();
}

/* ---------------------------------------------------------------- platform and social networks */

int NGSPlatform_isGameCenterAvailable(void) { return 0; }
void *NGSPlatform_getSocialInterface(int type)
{
	user *s = &socials[type >= -2 && type <= 6 ? type + 2 : 1];

	s->sn = type >= -2 && type <= 6 ? type : -1;
	return s;
}

void NGSPlatform_showGenericAlertPopup(const char *text)
{
	printf("ngserv: alert: %s\n", text ? text : "");
	fflush(stdout);
}

void NGSSocialInterface_setAppID(user *s, const char *key, const char *secret) { }
int NGSSocialInterface_getConnectionState(user *s) { return NGSLocalUser_isAuthenticated(&me, s->sn) ? 2 /* COMPLETE */ : 0 /* IDLE */; }
char *NGSSocialInterface_getPlayerID(user *s) { char b[32]; return dupstr(user_snid(&me, s->sn, b)); }
char *NGSSocialInterface_getPlayerAlias(user *s) { return dupstr(user_alias(&me, s->sn)); }
char *NGSSocialInterface_getPlayerEmail(user *s) { return dupstr(""); }
int NGSSocialInterface_getFriendsCount(user *s) { int n = 0; social_friend(s->sn, -1, &n); return n; }
char *NGSSocialInterface_getFriendIDAtIndex(user *s, int i) { user *f = social_friend(s->sn, i, NULL); return dupstr(f ? f->snid : ""); }
char *NGSSocialInterface_getFriendNameAtIndex(user *s, int i) { user *f = social_friend(s->sn, i, NULL); return dupstr(f ? f->nick : ""); }
void NGSSocialInterface_showLeaderboard(user *s) { }
void NGSSocialInterface_showAchievement(user *s) { }
void NGSSocialInterface_showFriendRequestScreen(user *s) { }
void NGSSocialInterface_reportAchievement(user *s, int percent, const char *id) { post(M_ACHIEVEMENT, OK); }
void NGSSocialInterface_reportScore(user *s, int score, const char *category) { post(M_SCORE, OK); }
void NGSSocialInterface_postMessage(user *s, void *message) { post_sn(M_POST_MESSAGE, OK, s->sn); }

void NGSSocialInterface_postMessage2(user *s, const char *message, void *target, const char *link, const char *linkText, const char *imageUrl)
{
	post_sn(M_POST_MESSAGE, OK, s->sn);
}

void NGSSocialInterface_postInvitation(user *s, const char *message, const char *friendId, const char *link, const char *linkName,
	const char *linkCaption, const char *linkDescription, const char *imageUrl, const char *privacy)
{
	post_sn(M_POST_MESSAGE, OK, s->sn);
}

int NGSSocialInterface_isMessageToAll(user *s) { return 0; }
/* the service holds no pictures: no request starts and no picture is ready */
int NGSSocialInterface_requestFriendPicWithID(user *s, const char *uid, const char *imgType) { return 0; }
int NGSSocialInterface_getFriendPicWithID(user *s, const char *uid, unsigned char *data) { return 0; }
void NGSSocialInterface_freeFriendPicWithID(user *s, const char *uid) { }
void NGSSocialInterface_freeAllFriendPics(user *s) { }

void *CNGSSocialMessage_New(int type) { return calloc(1, 1); }
void CNGSSocialMessage_Delete(void *m) { }
int CNGSSocialMessage_SetParam(void *m, const char *key, const char *value) { return 1; }

void *CNGSPushNotificationDetails_New(const char *alertMessage, const char *buttonText) { return calloc(1, 1); }
void CNGSPushNotificationDetails_Delete(void *p) { }
void CNGSPushNotificationDetails_SetButtonText(void *p, const char *buttonText) { }
void CNGSPushNotificationDetails_SetAlertMessage(void *p, const char *alertMessage) { }

/* ---------------------------------------------------------------- local notifications */

void LocalNotification_ScheduleNotification(int64_t secondsFromNow, const char *text, const char *action, const char *sound, const char *image)
{
	note_add((ll)time(NULL) + secondsFromNow, text, action);
	notes_save();
	printf("ngserv: local notification scheduled in %lld s: %s\n", (ll)secondsFromNow, text ? text : "");
	fflush(stdout);
}

void LocalNotification_CancelAllLocalNotifications(void)
{
	while (nnotes > 0) {
		nnotes--;
		free(notes[nnotes].text);
		free(notes[nnotes].action);
	}
	notes_save();
	printf("ngserv: local notifications cancelled\n");
	fflush(stdout);
}

void LocalNotification_DecreaseBadgeCountBy(int count) { }
void LocalNotification_ClearBadgeCount(void) { }
char *LocalNotification_GetPayLoad(void) { return dupstr(cur.idx == M_LOCAL_NOTIFICATION ? cur.text : ""); }
int LocalNotification_IsSupported(void) { return 1; }
void LocalNotification_ToggleEnable(int enable) { notifications_on = enable; }

/* ---------------------------------------------------------------- push notifications */

char *PushNotification_GetPayLoad(void) { return dupstr(cur.idx == M_PUSH_NOTIFICATION ? cur.text : ""); }

/* ---------------------------------------------------------------- system font (no text rendering) */

void *SystemFont_New(const char *fontName, int fontHeight, int antiAliasing) { return &H_FONT; }
void SystemFont_Delete(void *font) { }
int SystemFont_CreateTextTexture(void *font, const char *text, uint32_t fontColor, uint32_t bgColor) { return 0; }
void SystemFont_ReleaseTextTexture(void *font) { }
int SystemFont_GetTextTexture(void *font, unsigned char *data) { return 0; }

/* ---------------------------------------------------------------- direct download (from cdn/) and JSON overrides */

void CNGSDirectFileDownload_SetDownloadServerURL(const char *url) { }

void CNGSDirectFileDownload_AddToDownloadQueue(const char *name, const char *uri, uint32_t crc32, const char *jsonPath, int type, int method)
{
	download *d;

	if (downloads_off)
		return;
	downloads[1] = realloc(downloads[1], (ndownloads[1] + 1) * sizeof *d);
	d = &downloads[1][ndownloads[1]++];
	d->name = dupstr(name);
	d->uri = dupstr(uri);
	d->path = NULL;
	d->type = type;
}

/* the first queued request is fetched at once: completed with its cache path, or dropped when the
   download server holds no such file */
void CNGSDirectFileDownload_StartNextDownload(void)
{
	char p[PATHN];
	download d;
	unsigned char *data;
	int len, ok = 0;

	if (downloads_off || !ndownloads[1])
		return;
	d = downloads[1][0];
	memmove(downloads[1], downloads[1] + 1, --ndownloads[1] * sizeof d);
	if ((data = file_read(pth(p, "cdn/%s", d.uri), &len)))
		ok = file_write(pth(p, "cache/%s", d.name), data, len);
	free(data);
	if (!ok)
		return;
	d.path = dupstr(p);
	downloads[0] = realloc(downloads[0], (ndownloads[0] + 1) * sizeof d);
	downloads[0][ndownloads[0]++] = d;
}
void CNGSDirectFileDownload_DisableDownloads(void) { downloads_off = 1; }

static download *download_at(int list, int i)
{
	list &= 1;
	return i >= 0 && i < ndownloads[list] ? &downloads[list][i] : NULL;
}

int CNGSDirectFileDownload_GetRequestsCount(int list) { return ndownloads[list & 1]; }
void CNGSDirectFileDownload_ClearRequests(int list) { ndownloads[list & 1] = 0; }
char *CNGSDirectFileDownload_GetRequestName(int list, int i) { download *d = download_at(list, i); return dupstr(d ? d->name : ""); }
char *CNGSDirectFileDownload_GetRequestURI(int list, int i) { download *d = download_at(list, i); return dupstr(d ? d->uri : ""); }
int CNGSDirectFileDownload_GetRequestType(int list, int i) { download *d = download_at(list, i); return d ? d->type : 0; }
char *CNGSDirectFileDownload_GetRequestFileCachePath(int list, int i) { download *d = download_at(list, i); return dupstr(d && d->path ? d->path : ""); }

void CNGSJSONData_SetUpPath(const char *fileName, const char *dataName, const char *dataPath) { }
void CNGSJSONData_Load(void) { }
void CNGSJSONData_Free(void) { }
int CNGSJSONData_IsBusy(void) { return 0; }
void CNGSJSONData_SetDownloadServerURL(const char *url) { }
int CNGSJSONData_LoadFromServer(const char *carrier, const char *gameId, const char *platform, int force) { return 0; }
int CNGSJSONData_FindIntAttribute(const char *name, const char *attr) { return 0; }
int CNGSJSONData_FindStringAttribute(const char *name, const char *attr) { return 0; }
uint64_t CNGSJSONData_GetIntAttribute(void) { return 0; }
char *CNGSJSONData_GetStringAttribute(void) { return dupstr(""); }
