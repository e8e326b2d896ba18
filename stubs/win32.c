/* Stand-in for the Windows API that the plug-in imports: user32's SendMessageA and kernel32's
   INI functions, built as libwin32.so for Mono. Not Windows. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

typedef int (*WndProc)(void *hwnd, unsigned msg, unsigned wParam, int lParam);
static WndProc studio;

void SetStudioWindowProc(WndProc proc)
{
    studio = proc;
}

int SendMessageA(void *hwnd, unsigned msg, unsigned wParam, int lParam)
{
    return studio ? studio(hwnd, msg, wParam, lParam) : 0;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

/* A section line sets *in; a key line of that section gives the key's value, else NULL. */
static char *parse(char *s, const char *app, const char *key, int *in)
{
    char *e;
    s = trim(s);
    if (*s == '[')
    {
        s[strcspn(s, "]")] = 0;
        *in = !strcasecmp(trim(s + 1), app);
    }
    else if (*in && (e = strchr(s, '=')))
    {
        *e = 0;
        if (!strcasecmp(trim(s), key))
            return trim(e + 1);
    }
    return NULL;
}

unsigned GetPrivateProfileStringA(const char *app, const char *key, const char *def, char *buf, unsigned size, const char *path)
{
    char line[1024], *v = NULL;
    int in = 0;
    size_t n;
    FILE *f = fopen(path, "r");
    while (f && !v && fgets(line, sizeof line, f))
        v = parse(line, app, key, &in);
    if (!v)
        v = (char *)(def ? def : "");
    n = strlen(v) < size ? strlen(v) : size - 1;
    memcpy(buf, v, n);
    buf[n] = 0;
    if (f)
        fclose(f);
    return n;
}

int WritePrivateProfileStringA(const char *app, const char *key, const char *value, const char *path)
{
    char line[1024], copy[1024], tmp[4096];
    int in = 0, was, found, done = 0;
    FILE *f = fopen(path, "r"), *o;
    snprintf(tmp, sizeof tmp, "%s.tmp", path);
    if (!(o = fopen(tmp, "w")))
        return 0;
    while (f && fgets(line, sizeof line, f))
    {
        was = in;
        found = parse(strcpy(copy, line), app, key, &in) != NULL;
        /* The key replaces its own line, or goes at the end of its section. */
        if (!done && (found || (was && !in)))
        {
            fprintf(o, "%s=%s\n", key, value);
            done = 1;
            if (found)
                continue;
        }
        fputs(line, o);
        if (line[strlen(line) - 1] != '\n')
            fputc('\n', o);
    }
    if (!done && !in)
        fprintf(o, "[%s]\n", app);
    if (!done)
        fprintf(o, "%s=%s\n", key, value);
    if (f)
        fclose(f);
    return !fclose(o) && !rename(tmp, path);
}
