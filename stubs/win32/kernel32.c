/*
 * Stand-in for the two kernel32 calls that HelpClass.DealINI makes (Mono on Linux has no kernel32):
 * GetPrivateProfileString and WritePrivateProfileString over a plain INI file, as Windows does for
 * them: [section] and key=value lines, sections and keys matched without case, blanks around names
 * and values dropped, one pair of quotes around a value dropped, the default when missing, and the
 * count of characters copied. Built into libkernel32.so beside UploadEL.exe.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

/* A section header's name, or NULL when the line is not one. */
static char *section_name(char *line)
{
    char *s = trim(line), *close;
    if (*s != '[' || !(close = strchr(s, ']'))) return NULL;
    *close = '\0';
    return trim(s + 1);
}

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    long size;
    char *text;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = malloc(size + 1);
    size = (long)fread(text, 1, size, f);
    text[size] = '\0';
    fclose(f);
    return text;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    char *text = read_file(path), *line, *save = NULL;
    const char *found = NULL;
    char value[4096];
    int in_section = 0, n;

    if (text && section && key) {
        for (line = strtok_r(text, "\r\n", &save); line && !found; line = strtok_r(NULL, "\r\n", &save)) {
            char copy[4096], *name, *eq;
            snprintf(copy, sizeof copy, "%s", line);
            if ((name = section_name(copy))) {
                in_section = strcasecmp(name, section) == 0;
                continue;
            }
            if (!in_section || !(eq = strchr(line, '='))) continue;
            *eq = '\0';
            if (strcasecmp(trim(line), key) != 0) continue;
            snprintf(value, sizeof value, "%s", trim(eq + 1));
            n = (int)strlen(value);
            if (n >= 2 && (value[0] == '"' || value[0] == '\'') && value[n - 1] == value[0]) {
                value[n - 1] = '\0';
                memmove(value, value + 1, n - 1);
            }
            found = value;
        }
    }
    if (!found) {
        snprintf(value, sizeof value, "%s", def ? def : "");
        found = trim(value);
    }
    n = 0;
    if (size > 0) {
        n = (int)strlen(found);
        if (n > size - 1) n = size - 1;
        memcpy(ret, found, n);
        ret[n] = '\0';
    }
    free(text);
    return n;
}

/* Sets key=val in section; a NULL val deletes the key and a NULL key deletes the section. */
long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char *text = read_file(path), *line, *save = NULL;
    FILE *out;
    int in_section = 0, done = 0;

    if (!section) { free(text); return 0; }
    out = fopen(path, "wb");
    if (!out) { free(text); return 0; }
    if (text) {
        for (line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save)) {
            char copy[4096], *name, *eq;
            snprintf(copy, sizeof copy, "%s", line);
            if ((name = section_name(copy))) {
                if (in_section && !done && key && val) { fprintf(out, "%s=%s\r\n", key, val); done = 1; }
                in_section = strcasecmp(name, section) == 0;
                if (in_section && !key) continue;
            } else if (in_section) {
                if (!key) continue;
                snprintf(copy, sizeof copy, "%s", line);
                if ((eq = strchr(copy, '=')) && (*eq = '\0', strcasecmp(trim(copy), key) == 0)) {
                    if (val && !done) fprintf(out, "%s=%s\r\n", key, val);
                    done = 1;
                    continue;
                }
            }
            fprintf(out, "%s\r\n", line);
        }
    }
    if (!done && key && val) {
        if (!in_section) fprintf(out, "[%s]\r\n", section);
        fprintf(out, "%s=%s\r\n", key, val);
    }
    fclose(out);
    free(text);
    return 1;
}
