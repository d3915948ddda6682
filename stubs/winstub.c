/*
 * Stand-in for the Windows DLLs that NetNovel calls, for running under Mono on Linux.
 * Each exe's .config maps kernel32.dll, shell32.dll and PCTKUSR.DLL (the PC-Talker screen
 * reader) to this library. Mono passes strings as UTF-8; the INI files are kept in CP932
 * (Shift_JIS), as the ANSI calls keep them on a Japanese Windows.
 */
#include <iconv.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <sys/wait.h>

static char *convert(const char *from, const char *to, const char *in, size_t len)
{
	iconv_t cd = iconv_open(to, from);
	size_t outlen = len * 3 + 1, left = outlen;
	char *out = calloc(outlen, 1), *ip = (char *)in, *op = out;
	iconv(cd, &ip, &len, &op, &left);
	iconv_close(cd);
	*op = 0;
	return out;
}

static char *unix_path(const char *path)
{
	char *p = strdup(path), *c;
	for (c = p; *c; c++)
		if (*c == '\\')
			*c = '/';
	return p;
}

/* The whole file as UTF-8, or NULL when it can't be read. */
static char *read_ini(const char *path)
{
	char *p = unix_path(path), *data, *text;
	FILE *f = fopen(p, "rb");
	long n;
	free(p);
	if (!f)
		return NULL;
	fseek(f, 0, SEEK_END);
	n = ftell(f);
	rewind(f);
	data = malloc(n + 1);
	n = fread(data, 1, n, f);
	fclose(f);
	text = convert("CP932", "UTF-8", data, n);
	free(data);
	return text;
}

static char *trim(char *s)
{
	char *e;
	while (*s == ' ' || *s == '\t')
		s++;
	e = s + strlen(s);
	while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r'))
		*--e = 0;
	return s;
}

/* Splits line into "[section]" or "key=value"; returns 1 for a section, 2 for a key. */
static int parse_line(char *line, char **name, char **value)
{
	char *s = trim(line), *eq;
	if (*s == '[') {
		char *end = strchr(s, ']');
		if (!end)
			return 0;
		*end = 0;
		*name = trim(s + 1);
		return 1;
	}
	eq = strchr(s, '=');
	if (!eq)
		return 0;
	*eq = 0;
	*name = trim(s);
	*value = trim(eq + 1);
	return 2;
}

/* Copies at most size-1 bytes without cutting a character of the given encoding. */
static void copy_cut(char *dst, const char *src, int size, int sjis)
{
	int i = 0, n = strlen(src);
	while (i < n) {
		unsigned char c = src[i];
		int w = sjis ? ((c >= 0x81 && c <= 0x9f) || (c >= 0xe0 && c <= 0xfc) ? 2 : 1)
			     : (c < 0x80 ? 1 : c < 0xe0 ? 2 : c < 0xf0 ? 3 : 4);
		if (i + w > size - 1)
			break;
		i += w;
	}
	memcpy(dst, src, i);
	dst[i] = 0;
}

int GetPrivateProfileString(const char *app, const char *key, const char *def, char *ret, int size, const char *file)
{
	char *text = read_ini(file), *line, *save, *name, *value, *found = NULL, *sjis, *cut;
	int insec = 0, kind;
	size_t n;
	if (size <= 0)
		return 0;
	for (line = text ? strtok_r(text, "\n", &save) : NULL; line && !found; line = strtok_r(NULL, "\n", &save)) {
		kind = parse_line(line, &name, &value);
		if (kind == 1)
			insec = strcasecmp(name, app) == 0;
		else if (kind == 2 && insec && strcasecmp(name, key) == 0)
			found = value;
	}
	if (!found)
		found = strcpy(text = realloc(text, strlen(def ? def : "") + 1), def ? def : "");
	n = strlen(found);
	if (n >= 2 && (found[0] == '"' || found[0] == '\'') && found[n - 1] == found[0]) {
		found[n - 1] = 0;
		found++;
	}
	/* The buffer holds size-1 ANSI (CP932) bytes and the terminator. */
	sjis = convert("UTF-8", "CP932", found, strlen(found));
	cut = malloc(size);
	copy_cut(cut, sjis, size, 1);
	free(sjis);
	sjis = convert("CP932", "UTF-8", cut, strlen(cut));
	copy_cut(ret, sjis, size, 0);
	free(sjis);
	free(cut);
	free(text);
	return strlen(ret);
}

int WritePrivateProfileString(const char *app, const char *key, const char *val, const char *file)
{
	char *text = read_ini(file), *out, *line, *next, *name, *value, *copy, *p, *sjis;
	int insec = 0, seen = 0, done = 0, kind;
	size_t cap;
	FILE *f;
	if (!text)
		text = strdup("");
	cap = strlen(text) + strlen(app) + strlen(key) + strlen(val) + 16;
	out = calloc(cap, 1);
	for (line = text; *line; line = next) {
		next = strchr(line, '\n');
		next = next ? next + 1 : line + strlen(line);
		copy = strndup(line, next - line);
		kind = parse_line(copy, &name, &value);
		if (kind == 1) {
			if (insec && !done) {
				sprintf(out + strlen(out), "%s=%s\r\n", key, val);
				done = 1;
			}
			insec = strcasecmp(name, app) == 0;
			seen |= insec;
		}
		if (kind == 2 && insec && !done && strcasecmp(name, key) == 0) {
			sprintf(out + strlen(out), "%s=%s\r\n", key, val);
			done = 1;
		} else {
			strncat(out, line, next - line);
			if (next[-1] != '\n')
				strcat(out, "\r\n");
		}
		free(copy);
	}
	if (!done) {
		if (!seen)
			sprintf(out + strlen(out), "[%s]\r\n", app);
		sprintf(out + strlen(out), "%s=%s\r\n", key, val);
	}
	p = unix_path(file);
	f = fopen(p, "wb");
	free(p);
	if (f) {
		sjis = convert("UTF-8", "CP932", out, strlen(out));
		fwrite(sjis, 1, strlen(sjis), f);
		fclose(f);
		free(sjis);
	}
	free(out);
	free(text);
	return f != NULL;
}

static char *unquote(const char *s)
{
	char *p = unix_path(s ? s : "");
	size_t n = strlen(p);
	if (n >= 2 && p[0] == '"' && p[n - 1] == '"') {
		memmove(p, p + 1, n - 2);
		p[n - 2] = 0;
	}
	return p;
}

/* Starts the file with its parameters in the background, a .exe under mono. */
int ShellExecuteA(int hwnd, const char *verb, const char *file, const char *params, const char *dir, int show)
{
	char *path = unquote(file), *cmd;
	size_t n = strlen(path);
	int mono = n > 4 && strcasecmp(path + n - 4, ".exe") == 0;
	pid_t pid;
	if (access(path, F_OK) != 0) {
		free(path);
		return 2;
	}
	cmd = malloc(n + strlen(params ? params : "") + 16);
	sprintf(cmd, "%s\"%s\" %s", mono ? "mono " : "", path, params ? params : "");
	pid = fork();
	if (pid == 0) {
		if (fork() == 0) {
			setsid();
			execl("/bin/sh", "sh", "-c", cmd, (char *)NULL);
		}
		_exit(0);
	}
	waitpid(pid, NULL, 0);
	free(cmd);
	free(path);
	return 42;
}

void PCTKPRead(const char *text, unsigned int priority, int analyze)
{
	fprintf(stderr, "PCTKPRead: %s\n", text);
}

int PCTKGetVStatus(void)
{
	return 0;
}

void PCTKVReset(void)
{
}
