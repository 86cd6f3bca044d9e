/*
 * Stand-in for ObvoVio-snmp.dll, the native library through which the printer extension talks
 * to the printer over SNMP. The real library and its printer can't be had here; this one plays a
 * single printer described by a plain key=value file (one pair a line, '#' starts a comment)
 * whose path is in the environment variable OBVOVIO_SNMP_PRINTER, so that the project's own code
 * above SnmpDllCaller runs on this machine.
 *
 * Its one export answers a key as SnmpDllCaller sends it: the string result is a BSTR as Mono
 * allocates one on Linux (a 4-byte byte count before the UTF-16 text, freed by Mono), the number
 * result is written when the value is a whole number, and the return value is 0 on success,
 * 1413 for an entry the printer does not have (the end of a list), and 1 for a failed command or
 * a query while no printer is connected.
 *
 * Commands: Printer.Set.<address> (connects when the address is the file's Printer.IpAddress and
 * the community matches its Printer.SnmpCommunity, if it has one), Printer.Set.DorrelorDefaultPrinter,
 * Printer.Set.Null, SnmpCommunity.<name>, Printers.Search.<maker> (makes the
 * file's Printers.N.* entries visible), SolvaLia.Set.<name>.<value> and SolvaLia.Get (the job
 * header built from the items set), Encrypt.<text> and Decrypt.<text> (a reversible encoding of
 * this stand-in's own), Error.<code>, Dorrelor.<type>.ValidateName.<name> and
 * Dorrelor.<type>.ValidatePassword.<password> (checked against the file's Dorrelor.<type>List.N
 * Name and Password), and Restart, Suspend, MacAddress.<mac>, Dorrelor.Fetch.* and
 * WindowNoPinToTaskBar.<hwnd>,
 * which are accepted. Any other key is looked up in the file; <list>.Count counts the entries
 * <list>.N.* and <list>.IndexOfName.<name> finds the N whose Name is <name>.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NO_ENTRY 1413
#define FAILED 1
#define MAX_TEXT 4096
#define MAX_ITEMS 64

static int connected;
static int searched;
static char community[256] = "public";
static char validated_name[256];
static char header_names[MAX_ITEMS][256];
static char header_values[MAX_ITEMS][MAX_TEXT];
static int header_count;

/* ---- the printer file ---- */

static int file_value(const char *key, char *value)
{
    const char *path = getenv("OBVOVIO_SNMP_PRINTER");
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[MAX_TEXT];
    size_t key_length = strlen(key);
    int found = 0;

    if (!file)
        return 0;
    while (!found && fgets(line, sizeof line, file)) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '#' || strncmp(line, key, key_length) != 0 || line[key_length] != '=')
            continue;
        strcpy(value, line + key_length + 1);
        found = 1;
    }
    fclose(file);
    return found;
}

/* Counts the entries <list>.0, <list>.1, ... that have at least one key. */
static int count_entries(const char *list)
{
    const char *path = getenv("OBVOVIO_SNMP_PRINTER");
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[MAX_TEXT];
    size_t length = strlen(list);
    int count = 0;

    if (!file)
        return 0;
    while (fgets(line, sizeof line, file)) {
        char *end;
        long index;
        if (line[0] == '#' || strncmp(line, list, length) != 0 || line[length] != '.')
            continue;
        index = strtol(line + length + 1, &end, 10);
        if (end != line + length + 1 && *end == '.' && index + 1 > count)
            count = (int)index + 1;
    }
    fclose(file);
    return count;
}

/* Finds the N of <list>.N.Name == name, or -1. */
static int index_of_name(const char *list, const char *name)
{
    char key[MAX_TEXT], value[MAX_TEXT];
    int count = count_entries(list);
    for (int i = 0; i < count; i++) {
        snprintf(key, sizeof key, "%s.%d.Name", list, i);
        if (file_value(key, value) && strcmp(value, name) == 0)
            return i;
    }
    return -1;
}

/* ---- text conversion: UTF-16 from Mono, UTF-8 inside ---- */

static void utf16_to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    while (in && *in && n + 4 < size) {
        uint32_t c = *in++;
        if (c >= 0xD800 && c < 0xDC00 && *in >= 0xDC00 && *in < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*in++ - 0xDC00);
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | (c >> 18));
            out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

/* A BSTR as Mono on Linux reads and frees it: the byte count, then the text and a 0. */
static uint16_t *new_bstr(const char *text)
{
    size_t length = strlen(text), n = 0;
    uint32_t *block = malloc(sizeof(uint32_t) + (length + 1) * 2 * sizeof(uint16_t));
    uint16_t *out = (uint16_t *)(block + 1);
    const unsigned char *in = (const unsigned char *)text;

    while (*in) {
        uint32_t c = *in++;
        if (c >= 0xF0) {
            c = ((c & 0x07) << 18) | ((in[0] & 0x3F) << 12) | ((in[1] & 0x3F) << 6) | (in[2] & 0x3F);
            in += 3;
        } else if (c >= 0xE0) {
            c = ((c & 0x0F) << 12) | ((in[0] & 0x3F) << 6) | (in[1] & 0x3F);
            in += 2;
        } else if (c >= 0xC0) {
            c = ((c & 0x1F) << 6) | (in[0] & 0x3F);
            in += 1;
        }
        if (c >= 0x10000) {
            c -= 0x10000;
            out[n++] = (uint16_t)(0xD800 + (c >> 10));
            out[n++] = (uint16_t)(0xDC00 + (c & 0x3FF));
        } else {
            out[n++] = (uint16_t)c;
        }
    }
    out[n] = 0;
    *block = (uint32_t)(n * sizeof(uint16_t));
    return out;
}

static int starts_with(const char *text, const char *prefix)
{
    return strncmp(text, prefix, strlen(prefix)) == 0;
}

/* ---- commands ---- */

static int connect_printer(const char *address, char *result)
{
    char value[MAX_TEXT];
    connected = 0;
    if (strcmp(address, "Null") == 0)
        return 0;
    if (strcmp(address, "DorrelorDefaultPrinter") != 0) {
        if (!file_value("Printer.IpAddress", value) || strcmp(value, address) != 0)
            return FAILED;
        if (file_value("Printer.SnmpCommunity", value) && strcmp(value, community) != 0)
            return FAILED;
    }
    connected = 1;
    strcpy(result, address);
    return 0;
}

static int set_header_item(const char *item)
{
    const char *dot = strchr(item, '.');
    int i;
    if (!dot || dot == item || dot - item >= 256)
        return FAILED;
    for (i = 0; i < header_count; i++)
        if (strncmp(header_names[i], item, dot - item) == 0 && header_names[i][dot - item] == 0)
            break;
    if (i == MAX_ITEMS)
        return FAILED;
    if (i == header_count)
        header_count++;
    memcpy(header_names[i], item, dot - item);
    header_names[i][dot - item] = 0;
    snprintf(header_values[i], MAX_TEXT, "%s", dot + 1);
    return 0;
}

static void get_header(char *result)
{
    size_t n = 0;
    result[0] = 0;
    for (int i = 0; i < header_count; i++)
        n += snprintf(result + n, MAX_TEXT - n, "%s=%s\n", header_names[i], header_values[i]);
}

/* Each byte becomes two letters 'a'..'p', after the bytes were rotated by 0x5A. */
static void encrypt(const char *plain, char *cypher)
{
    size_t n = 0;
    for (const unsigned char *p = (const unsigned char *)plain; *p && n + 2 < MAX_TEXT; p++) {
        unsigned char b = (unsigned char)(*p ^ 0x5A);
        cypher[n++] = (char)('a' + (b >> 4));
        cypher[n++] = (char)('a' + (b & 0x0F));
    }
    cypher[n] = 0;
}

static int decrypt(const char *cypher, char *plain)
{
    size_t length = strlen(cypher), n = 0;
    if (length % 2)
        return FAILED;
    for (size_t i = 0; i < length; i += 2) {
        int high = cypher[i] - 'a', low = cypher[i + 1] - 'a';
        if (high < 0 || high > 15 || low < 0 || low > 15)
            return FAILED;
        plain[n++] = (char)(((high << 4) | low) ^ 0x5A);
    }
    plain[n] = 0;
    return 0;
}

/* Dorrelor.<type>.ValidateName.<name> and Dorrelor.<type>.ValidatePassword.<password> */
static int validate(const char *key, char *result)
{
    char type[256], list[300], entry[MAX_TEXT], value[MAX_TEXT];
    const char *rest = key + strlen("Dorrelor.");
    const char *dot = strchr(rest, '.');
    int index;

    if (!dot || dot - rest >= 256)
        return -1;
    memcpy(type, rest, dot - rest);
    type[dot - rest] = 0;
    if (starts_with(dot, ".ValidateName.")) {
        snprintf(validated_name, sizeof validated_name, "%s", dot + strlen(".ValidateName."));
        strcpy(result, validated_name);
        return 0;
    }
    if (!starts_with(dot, ".ValidatePassword."))
        return -1;
    snprintf(list, sizeof list, "Dorrelor.%sList", type);
    index = index_of_name(list, validated_name);
    if (index < 0)
        return FAILED;
    snprintf(entry, sizeof entry, "%s.%d.Password", list, index);
    if (!file_value(entry, value))
        value[0] = 0;
    return strcmp(value, dot + strlen(".ValidatePassword.")) == 0 ? 0 : FAILED;
}

static int command(const char *key, char *result)
{
    int status;
    if (starts_with(key, "Printer.Set."))
        return connect_printer(key + strlen("Printer.Set."), result);
    if (starts_with(key, "SnmpCommunity.")) {
        snprintf(community, sizeof community, "%s", key + strlen("SnmpCommunity."));
        return 0;
    }
    if (starts_with(key, "Printers.Search.")) {
        searched = 1;
        return 0;
    }
    if (starts_with(key, "SolvaLia.Set."))
        return set_header_item(key + strlen("SolvaLia.Set."));
    if (strcmp(key, "SolvaLia.Get") == 0) {
        get_header(result);
        return 0;
    }
    if (starts_with(key, "Encrypt.")) {
        encrypt(key + strlen("Encrypt."), result);
        return 0;
    }
    if (starts_with(key, "Decrypt."))
        return decrypt(key + strlen("Decrypt."), result);
    if (starts_with(key, "Error.")) {
        snprintf(result, MAX_TEXT, "Printer library error %s", key + strlen("Error."));
        return 0;
    }
    if (strcmp(key, "Restart") == 0 || strcmp(key, "Suspend") == 0 || starts_with(key, "MacAddress.") ||
        starts_with(key, "Dorrelor.Fetch.") || starts_with(key, "WindowNoPinToTaskBar."))
        return 0;
    if (starts_with(key, "Dorrelor.") && (status = validate(key, result)) >= 0)
        return status;
    return -1;
}

/* ---- queries ---- */

static int query(const char *key, char *result)
{
    const char *found;
    char list[MAX_TEXT];

    if (starts_with(key, "Printers.") ? !searched : !connected)
        return FAILED;
    if (file_value(key, result))
        return 0;
    if (strcmp(key, "Printer.SnmpCommunity") == 0) {
        strcpy(result, community);
        return 0;
    }
    found = strstr(key, ".IndexOfName.");
    if (found) {
        snprintf(list, sizeof list, "%.*s", (int)(found - key), key);
        int index = index_of_name(list, found + strlen(".IndexOfName."));
        if (index < 0)
            return NO_ENTRY;
        snprintf(result, MAX_TEXT, "%d", index);
        return 0;
    }
    size_t length = strlen(key);
    if (length > 6 && strcmp(key + length - 6, ".Count") == 0) {
        snprintf(list, sizeof list, "%.*s", (int)(length - 6), key);
        snprintf(result, MAX_TEXT, "%d", count_entries(list));
        return 0;
    }
    return NO_ENTRY;
}

int LorvaRa(const uint16_t *key_string, uint16_t **s, int32_t *number)
{
    char key[MAX_TEXT], result[MAX_TEXT] = "";
    char *end;
    int status;

    utf16_to_utf8(key_string, key, sizeof key);
    status = command(key, result);
    if (status < 0)
        status = query(key, result);

    *s = new_bstr(result);
    if (status == 0 && result[0]) {
        long value = strtol(result, &end, 10);
        if (*end == 0)
            *number = (int32_t)value;
    }
    return status;
}
